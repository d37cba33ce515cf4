/*
 * Runs the player's sign-in and keeps a bearer token for API calls, as a singleton MonoBehaviour.
 * RegisterOrLogin first runs the optional Asmodee account login, then reuses a token saved as JSON
 * in PPrefs or falls back to the login/register panel. AccessToken is the entry point for later
 * callers: it returns the cached token, renews it with the refresh token, or signs in again with
 * user name and password. The token lives in CurrentTokenInfo, whose setter also records the
 * latest player id. The user name is persisted but the password is kept in memory only. OnEnable
 * loads the saved token, while Start calls Init, which builds tokenClient; every network request
 * needs Init to have run.
 */
using System;

using UnityEngine;
using Promises;

using garvoVo.Logic.Base.Identity;
using garvoVo.Logic.Base.garvoVoApiCommands;
using Newtonsoft.Json;
using Assets.__garvoVoVNext.Token;

using garvoVo.BaseLogic;
using garvoVo.BaseLogic.garvoVoApiCommands;
using garvoVo.BaseLogic.garvoVoApiCommands_v2.Replys;
using I2.Loc;

using garvoVo.BaseLogic.garvoVoApiCommands_v2;
using AsmodeeDigital.AccountManagement.Samples.Views;
using _GarvoVoLibs;

namespace Assets.__garvoVoVNext.Identity.IdentityManager
{
    public class garvoVoIdentityManagervNext : zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>
    {

        /// <summary>
        /// Backing field for CurrentTokenInfo; assigning the property instead also writes the
        /// player id to PPrefs, while changing fields on this object persists nothing.
        /// </summary>
        TokenInfo _currentTokenInfo;

	    /// <summary>
	    /// Starts at MinValue so the first AccessToken call always counts as past the five-minute
	    /// check window.
	    /// </summary>
	    DateTime lastVersionCheck = DateTime.MinValue;
	    TimeSpan versionCheckTimeSpan = TimeSpan.FromMinutes(5);

        public bool DisableSteam;
        public bool UnitTestingMode;

        /// <summary>How long the matchmaking messages offer their close button (inspector setting).</summary>
        public QuitButtonSetting QuitButton = new QuitButtonSetting();

	    CheckVersionApiCommand verscommand;
        /// <summary>
        /// Null means signed out. Setting a token with a non-empty id stores that id under
        /// latesddNetUserInfo, but setting null leaves the stored id, so GetLatestddNetUser can
        /// still answer.
        /// </summary>
        public TokenInfo CurrentTokenInfo
        {
            get { return _currentTokenInfo; }
            set
            {
                _currentTokenInfo = value;
                SaveLatestddNetUserInfoToDisk();

                if (_currentTokenInfo != null)
                    Db.Log("Current garvoVoId: " + _currentTokenInfo.garvoVoId);
            }
        }

        /// <summary>
        /// PPrefs keys for the user name and the token JSON; Init appends randomIdForTesting to
        /// both in testing mode so each run starts with empty keys.
        /// </summary>
        string playerPrefsUserId = "vnext_credid";
        string playerPrefsToken = "vnext_credtoken";
        /// <summary>
        /// Created once per instance, so the testing-mode key suffix stays the same for the whole
        /// run.
        /// </summary>
        string randomIdForTesting = Guid.NewGuid().ToString();


        string UserPrincipalName { get; set; }
        /// <summary>
        /// Never written to PPrefs; after a restart only the user name is read back, so a
        /// credential login then has to ask for the password again.
        /// </summary>
        string Password { get; set; }

        public string MyUserName
        {
            get
            {
                return UserPrincipalName;
            }
        }

        /// <summary>
        /// Guid.Empty when no token is held.
        /// </summary>
        public Guid garvoVoId
        {
            get
            {
                return CurrentTokenInfo != null ? CurrentTokenInfo .garvoVoId : Guid.Empty;
            }
        }

	    /// <summary>
	    /// Only stored here and passed on to verscommand; the registration commands take their
	    /// prefix from ParameterHolder instead.
	    /// </summary>
	    public string GamePrefix { get;set;}

        private TokenClient tokenClient;

        /// <summary>
        /// Called from Start. Testing mode must be applied before
        /// ReadUserPrincipalNameFromPlayerPrefs so the name is read from the suffixed, just-deleted
        /// key and comes back null.
        /// </summary>
        public void Init()
        {
		    lastVersionCheck = DateTime.MinValue;
		    versionCheckTimeSpan = TimeSpan.FromMinutes(5);
            if (CreateAlwaysNewUserForTesting)
            {
                playerPrefsUserId += randomIdForTesting;
                playerPrefsToken += randomIdForTesting;
                PPrefs.DeleteKey(playerPrefsUserId);
                PPrefs.DeleteKey(playerPrefsToken);
                PPrefs.SetString("ProfileName", "Local Player");
            }

            ReadUserPrincipalNameFromPlayerPrefs();

            // Builds the token endpoint URL by joining ParameterHolder's BaseUrl and TokenEndpoint
            // strings as they are; AcquireAccessTokenByUserNameAndPassword and
            // AcquireAccessTokenByRefreshToken both fail with a null reference until this has run.
            tokenClient = new TokenClient(ParameterHolder.Instance.BaseUrl + ParameterHolder.Instance.TokenEndpoint, ParameterHolder.Instance.ClientId, ParameterHolder.Instance.ClientSecret);

        }
        private bool wrongVersion = false;


        /// <summary>
        /// Resolves with the Asmodee login's result when IsAsmodee is set and with null otherwise;
        /// RegisterOrLogin goes on to the garvoVo sign-in in both resolved cases and stops only on
        /// a rejection.
        /// </summary>
        public Promise<string> RegisterOrLogin_Asmodee()
        {
            var def = new Deferred<string>();

            if (ParameterHolder.instance.IsAsmodee)
            {
                AccountManagementView.Instance.Login()
                    .Done(s => def.Resolve(s))
                    .Fail(s => def.Reject(s));
            }
            else
            {
                def.Resolve(null);
            }
            return def.Promise();
        }

        /// <summary>
        /// PPrefs key for the last known player id; ClearPlayerPrefData does not delete it.
        /// </summary>
        const string latesddNetUserInfo = "latestddNetUserInfo";

        /// <summary>
        /// When set, Init isolates the PPrefs keys, OnEnable skips loading the saved token, and
        /// RegisterDeviceFromPC registers a throwaway account with no user input.
        /// </summary>
        public bool CreateAlwaysNewUserForTesting = false;

        #region Credentials


        /// <summary>
        /// Password grant with the scope "offline_access " plus the game API; asking for
        /// offline_access is what makes a refresh token available to
        /// AcquireAccessTokenByRefreshToken later. The new token goes through the property setter
        /// (player id) and then to PPrefs as JSON.
        /// </summary>
        Promise<string> AcquireAccessTokenByUserNameAndPassword()
        {
            var def = new Deferred<string>();

            Db.Log("UserPricipalName: " + UserPrincipalName);

            // Needs UserPrincipalName and Password set beforehand, by SaveCredentialsToPlayerPrefs
            // or by the panel callbacks.
            tokenClient.RequestResourceOwnerPasswordAsync(UserPrincipalName, Password, "offline_access " + ParameterHolder.Instance.GameApi).Done(
                (response) =>
                {
                    CurrentTokenInfo = response.AccessToken;
                    SaveAccessTokenToPlayerPrefs();
                    def.Resolve(CurrentTokenInfo.AccessToken);
                }).Fail((response) =>
                {
                    //if login fails in the login process, we have to assume that we are logged in with the wrong account.
                    //We need to clean up the playerprefs and start with a clean login.
                    ClearPlayerPrefData();

                    def.Reject(response.ErrorDescription);
                });
            return def.Promise();
        }

        /// <summary>
        /// Resolves once credentials are known but without fetching a token when the player logs in
        /// through the panel; the caller RegisterOrLogin_PCWP then gets the token through
        /// AccessToken. The create-user branch resolves with a token.
        /// </summary>
        Promise<string> RegisterDeviceFromPC()
        {
            var def = new Deferred<string>();

            if (CreateAlwaysNewUserForTesting == false)

            {
                LoginPanel.Instance.Init(
                    
                    (string email, string password) => //SaveAndAccessTokena
                    {
                        SaveCredentialsToPlayerPrefs(email, password);
                        // Resolves with no token: CurrentTokenInfo was cleared earlier, so the
                        // following AccessToken call takes the credential path using the values
                        // just saved.
                        def.Resolve();
                    },
                    () => //abort
                    {
                        def.Reject(ScriptLocalization.Get("Cancel"));
                    },
                    (string email, string password) => //Create new user
                    {
                        var command = new RegisterAccountCommand()
                        {
                            Account = new garvoVoAccountBase()
                            {
                                Email = email,
                                Password = password
                            },
                            GamePrefix = ParameterHolder.instance.Prefix
                        };

                        RegisterNewUserWithMailDoWork(command, def);
                    });
            }
            else
            {
                // Testing mode: a random e-mail and password and AlwaysNewUser make every run
                // register a fresh account without showing the panel.
                var command = new RegisterAccountCommand()
                {
                    Account = new garvoVoAccountBase()
                    {
                        Password = Guid.NewGuid().ToString(),
                        Email = Guid.NewGuid() + "@ixmetia.com"
                    },
                    AlwaysNewUser = true,
                    GamePrefix = ParameterHolder.instance.Prefix
                };


                RegisterNewUserWithMailDoWork(command, def);
            }
            return def.Promise();
        }

        /// <summary>
        /// Registers the account, stores the resulting credentials and then signs in with them, so
        /// def settles only after a token exists or a step fails.
        /// </summary>
        void RegisterNewUserWithMailDoWork(RegisterAccountCommand command, Deferred<string> def)
        {
            Api.Call<RegisterAccountReply, RegisterAccountCommand>(command)
                .Done((wrapper) =>
                {

                    // For AlwaysNewUser accounts the password is taken from the reply rather than
                    // the one sent; otherwise the locally entered password is kept.
                    var password = command.AlwaysNewUser ? wrapper.Reply.Account.Password : command.Account.Password;

                    SaveCredentialsToPlayerPrefs(wrapper.Reply.Account.Email, password);
                    AcquireAccessTokenByUserNameAndPassword()
                        .Done((s)=> def.Resolve(s))
                        .Fail((s) => def.Reject(s));
                })
                .Fail((wrapper) =>
                {
                    def.Reject(wrapper.ErrorVNext);
                });
        }
        #endregion
        #region public api

        /// <summary>
        /// True only if the expiry is more than five minutes away. Example: now 12:00 UTC and
        /// expiry 12:04 UTC gives 12:05 &lt; 12:04, false, so the token counts as expired.
        /// ToUniversalTime treats an unspecified DateTime kind as local time.
        /// </summary>
        bool CheckTokenTimeValid(DateTime tocheck)
        {
            return DateTime.UtcNow + TimeSpan.FromMinutes(5) < tocheck.ToUniversalTime();
        }

        /// <summary>
        /// Entry point for sign-in at start-up. The returned promise starts an LPManager login on
        /// success and shows a blocking message with the error on failure.
        /// </summary>
        public Promise<string> RegisterOrLogin()
        {
            Deferred<string> def = new Deferred<string>();


            RegisterOrLogin_Asmodee()
                .Done((asmoerror) =>
                {
                    // A missing token key clears the stored data and goes the register/login path.
                    if (PPrefs.HasKey(playerPrefsToken))
                    {
                        Db.Log("has accesstoken");
                        // If the JSON cannot be parsed, the catch clears the stored data and ti
                        // stays null, so AccessToken below goes straight to the credential login.
                        TokenInfo ti = null;
                        string s = PPrefs.GetString(playerPrefsToken);
                        try
                        {
                            ti = JsonConvert.DeserializeObject<TokenInfo>(s);
                        }
                        catch
                        {
                            ClearPlayerPrefData();
                        }
                        CurrentTokenInfo = ti;
                        AccessToken()
                            .Done((t) =>
                             {
                                 zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                                 Db.Log("RegisterOrLogin.AccessToken().Done");
                                 def.Resolve(CurrentTokenInfo.AccessToken);
                             })
                            .Fail((err) =>
                            {
                                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                                Db.Log("RegisterOrLogin.AccessToken().Fail : " + err);
                                def.Reject("Error: " + err);
                            });

                    }
                    else
                    {
                        Db.Log("No Key, register device");
                        // Clears leftover user name data so the registration path starts from
                        // empty PPrefs.
                        ClearPlayerPrefData();
                        RegisterOrLogin_PCWP(def);
                }
                })
                .Fail((s) =>
                {
                    def.Reject("Error: " + s);
                });

            var promise = def.Promise();
 
            promise.Done((s) => { Db.Log("RegisterOrLogin Success, Start SignalR"); zfMonoBehaviourSingleton<LPManager>.Instance.Login(); })
                .Fail((s) =>
                {
                    Db.Log("RegisterOrLogin Error: " + s);


                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(s, ScriptLocalization.Get("Ok"), () =>
                    {


                    }, 0f, true);
                });

            return promise;
        }

        /// <summary>
        /// Shows a cancellable "Registering new Account" block; cancelling rejects def, and a later
        /// result from the panel or the network then settles an already-rejected deferred.
        /// </summary>
        void RegisterOrLogin_PCWP(Deferred<string> def)
        {
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(ScriptLocalization.Get("Registering new Account"), ScriptLocalization.Get("Cancel"), () => { zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock(); def.Reject("Cancel"); });

            RegisterDeviceFromPC().Done((s) =>
            {
                Db.Log("RegisterOrLogin, PC/WP.Done()=>");
                AccessToken().Done((r) => { Db.Log("AccessToken().Done(() =>, PC/WP"); zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock(); def.Resolve(r); })
                    .Fail((r1) => { zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock(); Db.Log("AccessToken().Fail(() =>, PC/WP: " + r1); def.Reject(r1); });
            }).Fail((s1) =>
            {
                Db.Log("AccessToken().Fail(() =>, PC/WP: " + s1);
                def.Reject(s1);
            });

        }


        /// <summary>
        /// True when either the access token or the refresh token still has more than five minutes
        /// left, because a live refresh token is enough for AccessToken to renew without asking the
        /// player.
        /// </summary>
        public bool CheckAccessTokenValid()
        {
            if (CurrentTokenInfo != null)
            {
                Db.Log(
                    "CurrentUTC: " + DateTime.UtcNow + Environment.NewLine +
                    "Accesstoken valid until: " + CurrentTokenInfo.ExpiresOn.ToUniversalTime() + Environment.NewLine +
                    "Refresh valid until: " + CurrentTokenInfo.RefreshTokenExpiresOn.ToUniversalTime());

                Db.Log("AccessToken not null");
                if (CheckTokenTimeValid(CurrentTokenInfo.ExpiresOn) || CheckTokenTimeValid(CurrentTokenInfo.RefreshTokenExpiresOn))
                {
                    return true;
               
                }
            }
            Db.Log("Accesstoken not valid.");
            return false;

        }

        /// <summary>
        /// Stricter check on the access token alone with a 30-second margin, comparing ExpiresOn
        /// without converting it to UTC.
        /// </summary>
        public bool CheckCurrentBearerTokenValid()
        {
            if (CurrentTokenInfo != null)
            {
                return DateTime.UtcNow + TimeSpan.FromSeconds(30) < CurrentTokenInfo.ExpiresOn;
            }
            return false;
        }

        /// <summary>
        /// Order of attempts: cached token if valid for over five minutes, else refresh token, else
        /// user credentials. Any failure logs out of LPManager and shows a login-error block; each
        /// success starts an LPManager login.
        /// </summary>
        public Promise<string> AccessToken()
        {
            Db.Log("AccessToken()");
            var deferred = new Deferred<string>();

            if (wrongVersion)
            {
                deferred.Reject("You need to update your client to play online");
                return deferred.Promise();
            }

            if (CurrentTokenInfo != null)
            {
                Db.Log(
                    "CurrentUTC: " + DateTime.UtcNow + Environment.NewLine +
                    "Accesstoken valid until: " + CurrentTokenInfo.ExpiresOn.ToUniversalTime() + Environment.NewLine +
                    "Refresh valid until: " + CurrentTokenInfo.RefreshTokenExpiresOn.ToUniversalTime());
                if (CheckTokenTimeValid(CurrentTokenInfo.ExpiresOn))
                {
                    deferred.Resolve(CurrentTokenInfo.AccessToken);
                }
                else
                {
                    // A failed refresh is not final: it falls back to the credential login, which
                    // may open the login panel.
                    AcquireAccessTokenByRefreshToken().Done(s => deferred.Resolve(s)).Fail(s =>
                    {
                        AquireAccessTokenByUserCredentialsDoWork()
                            .Done(s1 => deferred.Resolve(s1))
                            .Fail(s1 => deferred.Reject(s1));
                    });
                }
            }
            else
            {
                AquireAccessTokenByUserCredentialsDoWork().Done(s1 => deferred.Resolve(s1)).Fail(s1 => deferred.Reject(s1));
            }

	        Promise<string> singleTokenRequest = deferred.Promise();

		    singleTokenRequest.Fail((r)=> {


			    zfMonoBehaviourSingleton< LPManager >.Instance.Logout();

			    zfMonoBehaviourSingleton< LoadingBlockerManager >.Instance.ShowBlock( ScriptLocalization.Get( "NotificationLoginError" ), ScriptLocalization.Get( "Ok" ), () => {

			    } );
		    } );

		    // Each successful call also starts an LPManager login (SRManager.Connect answers with the
		    // connection open or under way); that login's failure logs this manager out.
		    singleTokenRequest.Done(()=> {
			     zfMonoBehaviourSingleton<LPManager>.Instance.Login().Done(s => { /*ok*/ }).Fail(s => { zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.Logout(); zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock("Connection error: " + s, "OK", () => { zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock(); }, 0f, true); });
		    });

		    // Uses local DateTime.Now, unlike the UTC token checks; with the five-minute span this
		    // block runs at most once per five minutes.
		    if (DateTime.Now - lastVersionCheck > versionCheckTimeSpan) {


			    lastVersionCheck = DateTime.Now;
			    singleTokenRequest.Done(() => {
			    });
		    }

            // Callers get the same promise that carries the failure and success handlers above.
            return deferred.Promise();
        }
        #endregion

        /// <summary>
        /// Signs in with the stored credentials, or asks for them first.
        /// </summary>
        Promise<string> AquireAccessTokenByUserCredentialsDoWork()
        {
            // Settles only through the panel callbacks, the cancel button or the password-grant
            // chain inside the _PCWP method.
            var def = new Deferred<string>();
            AquireAccessTokenByUserCredentialsDoWork_PCWP(def);
            return def.Promise();
        }

        void AquireAccessTokenByUserCredentialsDoWork_PCWP(Deferred<string> def)
        {
            Db.Log("AcquireAccessToken, WP start");
            // Shows a blocking "Login" message whose cancel button rejects with "User Cancel"; 7f
            // is passed as the block's float argument.
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(ScriptLocalization.Get("Login"), "Cancel", () =>
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                def.Reject("User Cancel");
            },7f);

            // After a restart Password is null even though the user name came from PPrefs, so the
            // panel is shown here.
            if (string.IsNullOrEmpty(UserPrincipalName) || string.IsNullOrEmpty(Password))
            {
                LoginPanel.Instance.Init(
		                (email, password) => //SaveAndAccessTokena
		                {
			                SaveCredentialsToPlayerPrefs(email, password);
			                // Calls itself again with the credentials now set, so the second pass
			                // takes the password-grant branch.
			                AquireAccessTokenByUserCredentialsDoWork().Done(reply => def.Resolve(reply)).Fail(reply => def.Reject(reply));
		                },
		                () => //abort
		                {
			                // Cancelling the panel logs out fully, which clears the stored token
			                // and user name.
			                Logout();
			                def.Reject("Cancel");
		                }
		);
            }
            else
            {
                AcquireAccessTokenByUserNameAndPassword().Done(r =>
                {
                    Db.Log("AcquireAccessTokenByUserNameAndPassword, WP done");
                    // Runs AccessToken again after a fresh password grant; the new token passes
                    // the five-minute check, so it resolves at once and also starts the LPManager
                    // login.
                    AccessToken().Done(s =>
                        {
                            Db.Log("AcquireAccessTokenByUserNameAndPassword.AccessToken, WP done");
                            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                            def.Resolve(s);
                        })
                        .Fail(s =>
                        {
                            Db.Log("AcquireAccessTokenByUserNameAndPassword.AccessToken, WP Fail");
                            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                            def.Reject("AcquireAccessTokenByUserNameAndPassword.AccessToken, WP Fail. Inner Error:" + s);

                        });

                }).Fail(error =>
                {
                    Db.Log("AcquireAccessTokenByUserNameAndPassword, WP fail");
                    def.Reject(error);
                });
            }
        }

        #region PlayerPrefs
        /// <summary>
        /// Only the user name goes to PPrefs; the password stays in memory.
        /// </summary>
        private void SaveCredentialsToPlayerPrefs(string id, string pw)
        {
            PPrefs.SetString(playerPrefsUserId, id);
            Password = pw;
            UserPrincipalName = id;
        }
        private void ReadUserPrincipalNameFromPlayerPrefs()
        {
            // Null when the key is absent, so MyUserName is null for a player who never logged in.
            UserPrincipalName = PPrefs.GetString(playerPrefsUserId, null);
        }

        /// <summary>
        /// Writes the whole token, refresh token included, as JSON under playerPrefsToken; nothing
        /// is written while no token is held.
        /// </summary>
        void SaveAccessTokenToPlayerPrefs()
        {
            if (CurrentTokenInfo != null)
            {
                PPrefs.SetString(playerPrefsToken, JsonConvert.SerializeObject(CurrentTokenInfo));

                Debug.Log("Save Accesstoken to playerprefs");
            }
        }

        /// <summary>
        /// Deletes only the token key; the stored user name stays for the next start.
        /// </summary>
        public void RemoveAllCredentialsFromPlayerPrefs()
        {
            CurrentTokenInfo = null;
            UserPrincipalName = Password = null;
            PPrefs.DeleteKey(playerPrefsToken);
        }

        /// <summary>
        /// Marks both tokens expired in memory only, so the next AccessToken call goes to the
        /// credential login. The saved JSON keeps its old dates until the next save.
        /// </summary>
        public void RemoveRefreshAndAccessTokenFromPlayerPrefs()
        {
            if (CurrentTokenInfo != null)
            {
                CurrentTokenInfo.ExpiresOn = DateTime.MinValue;
                CurrentTokenInfo.RefreshTokenExpiresOn = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Marks only the access token expired in memory, so the next AccessToken call tries the
        /// refresh token first.
        /// </summary>
        public void RemoveAccessTokenFromPlayerPrefs()
        {
            if (CurrentTokenInfo != null)
            {
                CurrentTokenInfo.ExpiresOn = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Assigning null through the property skips the player-id write, so latesddNetUserInfo
        /// survives this clear.
        /// </summary>
        public void ClearPlayerPrefData()
        {
            PPrefs.DeleteKey(playerPrefsUserId);
            PPrefs.DeleteKey(playerPrefsToken);
            CurrentTokenInfo = null;
            Db.Log("Playerprefs cleared");
        }
        [ContextMenu("Clear PlayerPrefs")]
        public void ClearAllPlayerPrefs()
        {
            PPrefs.DeleteAll();
        }
        #endregion

        /// <summary>
        /// Start runs after OnEnable, so the saved token may already be loaded when Init builds
        /// tokenClient.
        /// </summary>
        void Start()
        {
            Init();
        }

        void OnEnable()
        {

            if (CreateAlwaysNewUserForTesting == false)
            {
                if (PPrefs.HasKey(playerPrefsToken))
                {
                    string s = PPrefs.GetString(playerPrefsToken);
                    try
                    {
                        // A token that cannot be parsed clears both stored keys instead of being
                        // kept.
                        CurrentTokenInfo = JsonConvert.DeserializeObject<TokenInfo>(s);
                    }
                    catch
                    {
                        ClearPlayerPrefData();
                    }
                }
            }
        }

        void OnDisable()
        {
        }

        #region refreshToken
        /// <summary>
        /// Only called from AccessToken when CurrentTokenInfo is not null, since it reads the
        /// refresh token from it. A successful refresh replaces the token and saves it just as a
        /// password grant does.
        /// </summary>
        Promise<string> AcquireAccessTokenByRefreshToken()
        {

            var refreshTokenPromise = new Deferred<string>();

            tokenClient.RequestRefreshTokenAsync(CurrentTokenInfo.RefreshToken).Done(response =>
            {
                CurrentTokenInfo = response.AccessToken;
                SaveAccessTokenToPlayerPrefs();

                refreshTokenPromise.Resolve(CurrentTokenInfo.AccessToken);
            }).Fail(response => { refreshTokenPromise.Reject(response.ErrorDescription); });

            return refreshTokenPromise;
        }
        #endregion

        void SaveLatestddNetUserInfoToDisk()
        {
            if (CurrentTokenInfo != null && CurrentTokenInfo.garvoVoId != Guid.Empty)
            {
                PPrefs.SetString(latesddNetUserInfo, CurrentTokenInfo.garvoVoId.ToString());
            }
        }

        /// <summary>
        /// Prefers the live token's id and falls back to the stored one; with neither it parses the
        /// Guid.Empty string and returns Guid.Empty.
        /// </summary>
        public Guid GetLatestddNetUser()
        {
            if (CurrentTokenInfo != null && CurrentTokenInfo.garvoVoId != Guid.Empty)
            {
                return CurrentTokenInfo.garvoVoId;
            }

            return new Guid(PPrefs.GetString(latesddNetUserInfo, Guid.Empty.ToString()));
        }

        /// <summary>
        /// Ends the LPManager session first, then wipes the in-memory and stored credentials,
        /// resets AccountInformationHolder's Id and logs out of SRManager.
        /// </summary>
        public void Logout()
        {
            zfMonoBehaviourSingleton<LPManager>.Instance.Logout();

            CurrentTokenInfo = null;
            UserPrincipalName = null;
            Password = null;
            ClearPlayerPrefData();
            zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id = System.Guid.Empty;
            SRManager._.Logout();
        }

        #region Debug
        /// <summary>
        /// Inspector helpers for testing token handling; each one reads the saved token JSON,
        /// changes a single field, reassigns it through CurrentTokenInfo and saves it again, so a
        /// saved token must exist.
        /// </summary>
        [ContextMenu("SavePlayerPrefs")]
        public void SavePlayerPrefs()
        {
            SaveAccessTokenToPlayerPrefs();
        }

        [ContextMenu("MakeAccessTokenExpired")]
        public void MakeAccessTokenExpired()
        {
            string s = PPrefs.GetString(playerPrefsToken);
            var ti = JsonConvert.DeserializeObject<TokenInfo>(s);
            ti.ExpiresOn = DateTime.MinValue;
            CurrentTokenInfo = ti;
            SaveAccessTokenToPlayerPrefs();
        }

        [ContextMenu("MakeRefreshTokenExpired")]
        public void MakeRefreshTokenExpired()
        {
            string s = PPrefs.GetString(playerPrefsToken);
            var ti = JsonConvert.DeserializeObject<TokenInfo>(s);
            ti.RefreshTokenExpiresOn = DateTime.MinValue;
            CurrentTokenInfo = ti;
            SaveAccessTokenToPlayerPrefs();
        }

        [ContextMenu("MakeAccessTokenInvalid")]
        public void MakeAccessTokenInvalid()
        {
            string s = PPrefs.GetString(playerPrefsToken);
            var ti = JsonConvert.DeserializeObject<TokenInfo>(s);
            ti.AccessToken = "tada";
            CurrentTokenInfo = ti;
            SaveAccessTokenToPlayerPrefs();
        }

        [ContextMenu("MakeRefreshTokenInvalid")]
        public void MakeRefreshTokenInvalid()
        {
            string s = PPrefs.GetString(playerPrefsToken);
            var ti = JsonConvert.DeserializeObject<TokenInfo>(s);
            ti.RefreshToken = Guid.NewGuid().ToString("n");
            CurrentTokenInfo = ti;
            SaveAccessTokenToPlayerPrefs();
        }



        /// <summary>
        /// Clearing the name or password in memory forces the next credential login to show the
        /// login panel.
        /// </summary>
        [ContextMenu("MakeEmailInvalid")]
        public void MakeEmailInvalid()
        {
            UserPrincipalName = null;
        }
        [ContextMenu("MakePWInvalid")]
        public void MakePWInvalid()
        {
            Password = null;
        }
        #endregion

        /// <summary>
        /// Changes the id on the current token, which must not be null; the change is not written
        /// to PPrefs because the setter is bypassed.
        /// </summary>
        public void SetDebugId(System.Guid currentPlayer)
        {
            CurrentTokenInfo.garvoVoId = currentPlayer;
        }

	    /// <summary>
	    /// Also updates the version command's GameUID when a verscommand instance exists.
	    /// </summary>
	    public void SetGamePrefix(string pfx)
	    {
		    GamePrefix = pfx;
		    if (verscommand != null) {
			    verscommand.GameUID = pfx;
		    }
	    }

    }
}
