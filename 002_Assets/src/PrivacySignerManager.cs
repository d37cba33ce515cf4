/*
 * Presents a consent dialog that shows only the requested EULA, privacy and terms-of-use toggles
 * and unlocks its accept button once each shown toggle is checked. Init must run before each
 * showing because it resets all toggles and the button. ToggleChange recomputes the button state.
 * Accepting sends the choices to the social service and rejecting logs the player out; both end
 * with the Exit transition.
 */
using UnityEngine;
using UnityEngine.UI;

using garvoVo.BaseLogic.garvoVoMessaging.Signals.PrivacyPolicy;
using garvoVo.Logic.SXP.Model;
using Assets.__garvoVoVNext.Identity.IdentityManager;

/// <summary>
/// Manages the shows of new privacy policies
/// </summary>
public class PrivacySignerManager : zfMonoBehaviourSingleton<PrivacySignerManager>
{
    [SerializeField]
    private Text Title;

    [SerializeField]
    private Text Content;

    [SerializeField]
    private Text EulaButtonText;

    [SerializeField]
    private Text PrivacyButtonText;

    [SerializeField]
    private Text TermsOfUseButtonText;

    [SerializeField]
    private Button AcceptButton;

    [SerializeField]
    private Toggle EulaToggle;

    [SerializeField]
    private Toggle PrivacyToggle;

    [SerializeField]
    private Toggle TermsOfUseToggle;

    [SerializeField]
    private zfUGUITweener Tweener;

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <param name="showeula">if set to <c>true</c> [showeula].</param>
    /// <param name="showprivacy">if set to <c>true</c> [showprivacy].</param>
    /// <param name="showterms">if set to <c>true</c> [showterms].</param>
    public void Init(bool showeula, bool showprivacy, bool showterms)
    {
        this.Title.text = I2.Loc.ScriptLocalization.Get("privacysigner_title");
        this.Content.text = I2.Loc.ScriptLocalization.Get("privacysigner_content");
        this.EulaButtonText.text = I2.Loc.ScriptLocalization.Get("privacysigner_eulabutton");
        this.PrivacyButtonText.text = I2.Loc.ScriptLocalization.Get("privacysigner_privacybutton");
        this.TermsOfUseButtonText.text = I2.Loc.ScriptLocalization.Get("privacysigner_termsofusebutton");
        this.EulaToggle.gameObject.SetActive(showeula);
        this.PrivacyToggle.gameObject.SetActive(showprivacy);
        this.TermsOfUseToggle.gameObject.SetActive(showterms);
        // All toggles start unchecked, hidden ones included, so AcceptClicked reports any hidden
        // document as not accepted.
        this.EulaToggle.isOn = false;
        this.PrivacyToggle.isOn = false;
        this.TermsOfUseToggle.isOn = false;
        this.AcceptButton.interactable = false;
        this.Tweener.StartTransition("Enter", null);
    }

    /// <summary>
    /// Called when [toggle change].
    /// </summary>
    public void ToggleChange()
    {
        // A toggle that is not active in the hierarchy counts as satisfied. For example,
        // Init(true, false, false) with the EULA toggle checked enables the button, while
        // Init(true, true, false) also needs the privacy toggle. Because activeInHierarchy depends
        // on parent objects too, every toggle counts as satisfied while the dialog itself is
        // inactive.
        this.AcceptButton.interactable = ((this.EulaToggle.gameObject.activeInHierarchy && this.EulaToggle.isOn) || !this.EulaToggle.gameObject.activeInHierarchy)
                                            && ((this.PrivacyToggle.gameObject.activeInHierarchy && this.PrivacyToggle.isOn) || !this.PrivacyToggle.gameObject.activeInHierarchy)
                                                && ((this.TermsOfUseToggle.gameObject.activeInHierarchy && this.TermsOfUseToggle.isOn) || !this.TermsOfUseToggle.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// Called when [eula button clicked].
    /// </summary>
    public void EulaButtonClicked()
    {
        zfMonoBehaviourSingleton<OptionsManager>.Instance.EulaButtonClicked();
    }

    /// <summary>
    /// Called when [privacy button clicked].
    /// </summary>
    public void PrivacyButtonClicked()
    {
        zfMonoBehaviourSingleton<OptionsManager>.Instance.PrivacyButtonClicked();
    }

    /// <summary>
    /// Called when [terms of use button clicked].
    /// </summary>
    public void TermsOfUseButtonClicked()
    {
        zfMonoBehaviourSingleton<OptionsManager>.Instance.TermsOfUseButtonClicked();
    }

    /// <summary>
    /// Called when [accept clicked].
    /// </summary>
    public void AcceptClicked()
    {
        // The signal carries each toggle's current isOn value. The dialog exits without waiting
        // for the call's result.
        Assets._GarvoVoLibs.Net.Net.Social.SignPrivacyPolicy(new SignPrivacyPolicySignal { AcceptEula = this.EulaToggle.isOn, AcceptPrivacyPolicy = this.PrivacyToggle.isOn, AcceptTermsOfUse = this.TermsOfUseToggle.isOn });
        this.Tweener.StartTransition("Exit", null);
    }

    /// <summary>
    /// Called when [reject clicked].
    /// </summary>
    public void RejectClicked()
    {
        // The menu manager's play action runs before the logout, and the Exit transition follows
        // both.
        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.PlayClicked();
        zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.Logout();
        this.Tweener.StartTransition("Exit", null);
    }
}
