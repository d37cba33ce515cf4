// Stand-in for the publisher's account SDK: the sign-in view and the OAuth gate. No account service
// exists here: Login answers through the settable SignIn function (none set: it fails); LogOut is recorded and logged.
using System;
using UnityEngine;

namespace AsmodeeDigital.AccountManagement.Samples.Views
{
    public sealed class AccountManagementView
    {
        public static AccountManagementView Instance { get; } = new AccountManagementView();

        /// <summary>Answers a Login with an access token (or throws to refuse it); null means there is no sign-in service.</summary>
        public Func<string> SignIn { get; set; }

        public int LoginCount { get; private set; }

        /// <summary>Asks the player to sign in; the returned request is already settled.</summary>
        public LoginRequest Login()
        {
            LoginCount++;
            Debug.Log("AccountManagementView: Login");
            if (SignIn == null) return new LoginRequest(false, "No sign-in service");
            try { return new LoginRequest(true, SignIn()); }
            catch (Exception e) { return new LoginRequest(false, e.Message); }
        }
    }

    /// <summary>The settled outcome of Login: Done gets the access token, Fail the error text.</summary>
    public sealed class LoginRequest
    {
        readonly bool succeeded;
        readonly string result;

        internal LoginRequest(bool succeeded, string result)
        {
            this.succeeded = succeeded;
            this.result = result;
        }

        public LoginRequest Done(Action<string> callback)
        {
            if (succeeded) callback(result);
            return this;
        }

        public LoginRequest Fail(Action<string> callback)
        {
            if (!succeeded) callback(result);
            return this;
        }
    }
}

namespace AsmodeeNet.Foundation
{
    public sealed class CoreApplication
    {
        public static CoreApplication Instance { get; } = new CoreApplication();

        public OAuthGate OAuthGate { get; } = new OAuthGate();
    }

    public sealed class OAuthGate
    {
        public int LogOutCount { get; private set; }

        public void LogOut()
        {
            LogOutCount++;
            Debug.Log("OAuthGate: LogOut");
        }
    }
}
