/*
 * Keeps the caller's three callbacks in fields from Init until a click. The button listeners are
 * wired once and lead into Submit or CancelClicked. Both of those clear every callback and hide
 * the shown object before they invoke the chosen callback, so that callback can open the panel
 * again with a new Init and its fresh actions survive.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.__garvoVoVNext.Identity
{
    /// <summary>
    /// The e-mail sign-in panel: an e-mail and a password field, Login, Cancel and (when the caller
    /// offers it) Register. Login and Register hand the entered e-mail and password to the caller's
    /// action once both are filled in (the e-mail with an "@"), Cancel calls the abort action; each
    /// closes the panel first. A new Init replaces the actions of the one before.
    /// </summary>
    public class LoginPanel : zfMonoBehaviourSingleton<LoginPanel>
    {
        [Tooltip("The panel shown while signing in; this object when unset.")]
        public GameObject Panel;
        public InputField EmailInput;
        public InputField PasswordInput;
        public Button LoginButton;
        public Button RegisterButton;
        public Button CancelButton;
        [Tooltip("Where the panel says what is missing.")]
        public Text ErrorText;

        private Action<string, string> loginAction;
        private Action<string, string> registerAction;
        private Action abortAction;
        private bool listenersAdded;

        /// <summary>
        /// Replaces all three callbacks. With onRegister null the Register button is hidden and
        /// only Login and Cancel are offered. The password is cleared on each call; the e-mail text
        /// is kept.
        /// </summary>
        public void Init(Action<string, string> onLogin, Action onAbort, Action<string, string> onRegister = null)
        {
            loginAction = onLogin;
            abortAction = onAbort;
            registerAction = onRegister;
            // Listeners are added on the first call only, so repeated Init calls never stack click
            // handlers.
            AddListeners();

            if (PasswordInput != null)
                PasswordInput.text = string.Empty;
            ShowError(string.Empty);
            if (RegisterButton != null)
                RegisterButton.gameObject.SetActive(onRegister != null);
            Shown.SetActive(true);
        }

        public void LoginClicked()
        {
            Submit(loginAction);
        }

        public void RegisterClicked()
        {
            Submit(registerAction);
        }

        public void CancelClicked()
        {
            // The abort action is copied before Close nulls the field, so it can still run after
            // the panel is hidden.
            var abort = abortAction;
            Close();
            if (abort != null)
                abort();
        }

        private void Submit(Action<string, string> action)
        {
            // After Close, or when no register action was given, the action is null, so a late or
            // repeated click does nothing.
            if (action == null)
                return;
            var email = EmailInput != null ? EmailInput.text.Trim() : string.Empty;
            var password = PasswordInput != null ? PasswordInput.text : string.Empty;
            // The e-mail is trimmed and the password is not. Example: " a@b " passes as "a@b",
            // while "ab" or an empty password shows the message and leaves the panel open with its
            // callbacks kept.
            if (email.Length == 0 || !email.Contains("@") || password.Length == 0)
            {
                ShowError(ScriptLocalization.Get("Please enter your e-mail address and password"));
                return;
            }
            Close();
            action(email, password);
        }

        private void Close()
        {
            loginAction = null;
            registerAction = null;
            abortAction = null;
            Shown.SetActive(false);
        }

        private void ShowError(string text)
        {
            if (ErrorText != null)
                ErrorText.text = text;
        }

        private void AddListeners()
        {
            if (listenersAdded)
                return;
            listenersAdded = true;
            if (LoginButton != null)
                LoginButton.onClick.AddListener(LoginClicked);
            if (RegisterButton != null)
                RegisterButton.onClick.AddListener(RegisterClicked);
            if (CancelButton != null)
                CancelButton.onClick.AddListener(CancelClicked);
        }

        private GameObject Shown
        {
            get { return Panel != null ? Panel : gameObject; }
        }
    }
}
