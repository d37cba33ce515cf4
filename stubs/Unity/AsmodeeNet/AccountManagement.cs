// Stand-in for the publisher's account SDK: the sign-in view, and the app object with its OAuth gate, analytics and
// scene transitions (CrossPromo.cs). No account service exists here: Login fails; LogOut is logged.
using System;
using UnityEngine;

namespace AsmodeeDigital.AccountManagement.Samples.Views
{
    public sealed class AccountManagementView
    {
        public static AccountManagementView Instance { get; } = new AccountManagementView();

        /// <summary>Asks the player to sign in; the returned request is already settled.</summary>
        public LoginRequest Login()
        {
            Debug.Log("AccountManagementView: Login");
            return new LoginRequest(false, "No sign-in service");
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

        public AnalyticsManager AnalyticsManager { get; } = new AnalyticsManager();

        public SceneTransitionManager SceneTransitionManager { get; } = new SceneTransitionManager();
    }

    public sealed class OAuthGate
    {
        public void LogOut()
        {
            Debug.Log("OAuthGate: LogOut");
        }
    }
}
