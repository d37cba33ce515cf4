// Stand-in for the sign-in service: the accounts (registered through the web API's RegisterAccountCommand) and
// their tokens. Its token endpoint (an OAuth 2 style form POST to BaseUrl + TokenEndpoint) signs in with
// grant_type=password (username = the account's e-mail, password, scope) and refreshes with
// grant_type=refresh_token, both checking client_id/client_secret; it answers access_token (a JWT signed HS256
// with the JWT package, claims sub and garvovo_id), expires_in, refresh_token (when the scope asks for
// offline_access, or on a refresh), refresh_token_expires_in and garvovo_id, or error/error_description. It refuses
// wrong credentials, unknown clients and unknown, used or expired refresh tokens (a refresh token is used once: the
// answer brings a new one). Tokens run on the wall clock.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
using garvoVo.BaseLogic.garvoVoApiCommands_v2;
using garvoVo.BaseLogic.garvoVoApiCommands_v2.Replys;
using garvoVo.Logic.Base.Identity;
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
    /// <summary>An account of the sign-in service.</summary>
    public sealed class ServerAccount
    {
        internal ServerAccount(Guid id, string email, string password, string displayName, string profilePicUrl, string gamePrefix)
        {
            Id = id;
            Email = email;
            Password = password;
            DisplayName = displayName;
            ProfilePicUrl = profilePicUrl;
            GamePrefix = gamePrefix;
            CreatedUtc = DateTime.UtcNow;
        }

        /// <summary>The account id (garvoVoId); also the player's id in every game.</summary>
        public Guid Id { get; }

        public string Email { get; }

        public string DisplayName { get; set; }

        public string ProfilePicUrl { get; set; }

        /// <summary>The game it was registered for.</summary>
        public string GamePrefix { get; }

        public DateTime CreatedUtc { get; }

        internal string Password { get; }
    }

    /// <summary>What the token endpoint answers on success.</summary>
    public sealed class TokenGrant
    {
        public Guid AccountId { get; set; }

        public string AccessToken { get; set; }

        public int ExpiresIn { get; set; }

        /// <summary>Null when the scope did not ask for offline_access.</summary>
        public string RefreshToken { get; set; }

        public int RefreshTokenExpiresIn { get; set; }

        public string Scope { get; set; }
    }

    /// <summary>A refusal of the sign-in service: an OAuth error code and its description.</summary>
    public sealed class SignInException : Exception
    {
        public SignInException(string error, string description, int status = 400) : base(description)
        {
            Error = error;
            Status = status;
        }

        public string Error { get; }

        public int Status { get; }
    }

    /// <summary>
    /// The sign-in service: registers accounts, signs them in and refreshes their tokens, and tells the game server
    /// whose an access token is. Thread-safe (the web server calls it from the thread pool).
    /// </summary>
    public sealed class SignInServiceStub
    {
        private readonly object sync = new object();
        private readonly Dictionary<Guid, ServerAccount> accounts = new Dictionary<Guid, ServerAccount>();
        private readonly Dictionary<string, ServerAccount> byEmail = new Dictionary<string, ServerAccount>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, IssuedToken> accessTokens = new Dictionary<string, IssuedToken>(StringComparer.Ordinal);
        private readonly Dictionary<string, IssuedToken> refreshTokens = new Dictionary<string, IssuedToken>(StringComparer.Ordinal);
        private readonly byte[] signingKey = RandomBytes(32);

        private sealed class IssuedToken
        {
            public Guid AccountId;
            public DateTime ExpiresUtc;
            public string Scope;
        }

        /// <summary>The token endpoint's path below the base URL (ParameterHolder.TokenEndpoint).</summary>
        public string TokenEndpoint { get; set; } = "connect/token";

        /// <summary>The client allowed to ask for tokens (ParameterHolder.ClientId); null: any client.</summary>
        public string ClientId { get; set; } = "sxp.client";

        /// <summary>Its secret (ParameterHolder.ClientSecret); null: not checked.</summary>
        public string ClientSecret { get; set; } = "sxp.secret";

        /// <summary>The scope of the game's API (ParameterHolder.GameApi); only told to clients, not required.</summary>
        public string GameApiScope { get; set; } = "sxp.api";

        public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromHours(1);

        public TimeSpan RefreshTokenLifetime { get; set; } = TimeSpan.FromDays(30);

        /// <summary>The accounts registered so far.</summary>
        public IList<ServerAccount> Accounts
        {
            get
            {
                lock (sync)
                    return accounts.Values.ToList();
            }
        }

        /// <summary>
        /// Registers an account. An e-mail already registered with the same password answers that account; with
        /// another password it is refused (SignInException "account_exists").
        /// </summary>
        public ServerAccount RegisterAccount(string email, string password, string gamePrefix = "sxp", string displayName = null)
        {
            if (string.IsNullOrWhiteSpace(email) || !email.Contains("@"))
                throw new SignInException("invalid_email", "An e-mail address is needed");
            if (string.IsNullOrEmpty(password))
                throw new SignInException("invalid_password", "A password is needed");
            ServerAccount account;
            lock (sync)
            {
                if (byEmail.TryGetValue(email.Trim(), out account))
                {
                    if (account.Password != password)
                        throw new SignInException("account_exists", "An account with this e-mail address exists");
                    return account;
                }
                var prefix = string.IsNullOrEmpty(gamePrefix) ? "sxp" : gamePrefix;
                account = new ServerAccount(Guid.NewGuid(), email.Trim(), password,
                    string.IsNullOrEmpty(displayName) ? email.Trim().Split('@')[0] : displayName,
                    (prefix + "_STD").ToLowerInvariant(), prefix);
                accounts[account.Id] = account;
                byEmail[account.Email] = account;
            }
            return account;
        }

        public ServerAccount FindAccount(Guid id)
        {
            lock (sync)
            {
                ServerAccount account;
                return accounts.TryGetValue(id, out account) ? account : null;
            }
        }

        public ServerAccount FindAccountByEmail(string email)
        {
            lock (sync)
            {
                ServerAccount account;
                return email != null && byEmail.TryGetValue(email.Trim(), out account) ? account : null;
            }
        }

        /// <summary>The password grant: refuses an unknown e-mail or a wrong password ("invalid_grant").</summary>
        public TokenGrant SignIn(string email, string password, string scope = "offline_access")
        {
            lock (sync)
            {
                ServerAccount account;
                if (string.IsNullOrEmpty(email) || !byEmail.TryGetValue(email.Trim(), out account) || account.Password != (password ?? string.Empty))
                    throw new SignInException("invalid_grant", "The user name or password is incorrect");
                bool offline = (scope ?? string.Empty).Split(' ').Contains("offline_access");
                return Issue(account.Id, scope ?? string.Empty, offline);
            }
        }

        /// <summary>The refresh grant: the refresh token is used up and a new one comes with the answer.</summary>
        public TokenGrant Refresh(string refreshToken)
        {
            lock (sync)
            {
                IssuedToken issued;
                if (string.IsNullOrEmpty(refreshToken) || !refreshTokens.TryGetValue(refreshToken, out issued))
                    throw new SignInException("invalid_grant", "Unknown refresh token");
                refreshTokens.Remove(refreshToken);
                if (issued.ExpiresUtc <= DateTime.UtcNow)
                    throw new SignInException("invalid_grant", "The refresh token has expired");
                if (!accounts.ContainsKey(issued.AccountId))
                    throw new SignInException("invalid_grant", "The account no longer exists");
                return Issue(issued.AccountId, issued.Scope, true);
            }
        }

        /// <summary>The account an access token belongs to; null for a token this service did not issue, or one that expired or was revoked.</summary>
        public ServerAccount ValidateAccessToken(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
                return null;
            lock (sync)
            {
                IssuedToken issued;
                if (!accessTokens.TryGetValue(accessToken, out issued))
                    return null;
                if (issued.ExpiresUtc <= DateTime.UtcNow)
                {
                    accessTokens.Remove(accessToken);
                    return null;
                }
                if (!SignatureValid(accessToken, issued.AccountId))
                    return null;
                ServerAccount account;
                return accounts.TryGetValue(issued.AccountId, out account) ? account : null;
            }
        }

        /// <summary>Puts the token endpoint and api/RegisterAccountCommand on the web server.</summary>
        public void AttachTo(LoopbackWebServer web)
        {
            web.Route(TokenEndpoint, HandleTokenRequest);
            web.Route("api/" + typeof(RegisterAccountCommand).Name, HandleRegisterAccount);
        }

        /// <summary>The token endpoint: a form POST with grant_type password or refresh_token.</summary>
        public WebResponse HandleTokenRequest(WebRequest request)
        {
            try
            {
                if (!string.Equals(request.Method, "POST", StringComparison.OrdinalIgnoreCase))
                    throw new SignInException("invalid_request", "The token endpoint takes POST only");
                var form = ParseForm(request.Body);
                string clientId = Field(form, "client_id"), clientSecret = Field(form, "client_secret");
                if (ClientId != null && clientId != ClientId || ClientSecret != null && clientSecret != ClientSecret)
                    throw new SignInException("invalid_client", "Unknown client or wrong client secret", 401);

                TokenGrant grant;
                switch (Field(form, "grant_type"))
                {
                    case "password":
                        grant = SignIn(Field(form, "username"), Field(form, "password"), Field(form, "scope"));
                        break;
                    case "refresh_token":
                        grant = Refresh(Field(form, "refresh_token"));
                        break;
                    case null:
                    case "":
                        throw new SignInException("invalid_request", "grant_type is missing");
                    default:
                        throw new SignInException("unsupported_grant_type", "Grant type not supported: " + Field(form, "grant_type"));
                }

                var json = new JObject
                {
                    ["access_token"] = grant.AccessToken,
                    ["token_type"] = "Bearer",
                    ["expires_in"] = grant.ExpiresIn,
                    ["scope"] = grant.Scope,
                    ["garvovo_id"] = grant.AccountId.ToString()
                };
                if (grant.RefreshToken != null)
                {
                    json["refresh_token"] = grant.RefreshToken;
                    json["refresh_token_expires_in"] = grant.RefreshTokenExpiresIn;
                }
                return new WebResponse(200, json.ToString(Newtonsoft.Json.Formatting.None));
            }
            catch (SignInException e)
            {
                var json = new JObject { ["error"] = e.Error, ["error_description"] = e.Message };
                return new WebResponse(e.Status, json.ToString(Newtonsoft.Json.Formatting.None));
            }
        }

        /// <summary>
        /// api/RegisterAccountCommand (no token): AlwaysNewUser makes a fresh account and answers its password;
        /// otherwise the e-mail and password given are registered. Refusals are validation errors (422).
        /// </summary>
        public WebResponse HandleRegisterAccount(WebRequest request)
        {
            RegisterAccountCommand command;
            try
            {
                command = ServerJson.Read<RegisterAccountCommand>(request.Body);
            }
            catch (Exception e)
            {
                return ApiError(400, "The command could not be read: " + e.Message);
            }
            if (command == null)
                return ApiError(400, "No command");

            var given = command.Account ?? new garvoVoAccountBase();
            try
            {
                ServerAccount account;
                string password;
                if (command.AlwaysNewUser)
                {
                    password = Convert.ToBase64String(RandomBytes(18)).Replace('+', 'x').Replace('/', 'y');
                    var email = !string.IsNullOrWhiteSpace(given.Email) && given.Email.Contains("@") && FindAccountByEmail(given.Email) == null
                        ? given.Email
                        : Guid.NewGuid().ToString("N") + "@players.example";
                    account = RegisterAccount(email, password, command.GamePrefix);
                }
                else
                {
                    password = given.Password;
                    account = RegisterAccount(given.Email, given.Password, command.GamePrefix);
                }
                var reply = new ApiReplyWrapper<RegisterAccountReply>
                {
                    Reply = new RegisterAccountReply { Account = new garvoVoAccountBase { Email = account.Email, Password = password } }
                };
                return new WebResponse(200, ServerJson.Write(reply));
            }
            catch (SignInException e)
            {
                return ApiError(422, e.Message);
            }
        }

        internal static WebResponse ApiError(int status, string error)
        {
            return new WebResponse(status, ServerJson.Write(new ApiReplyWrapper<object> { ErrorVNext = error }));
        }

        private TokenGrant Issue(Guid accountId, string scope, bool withRefreshToken)
        {
            var now = DateTime.UtcNow;
            var expires = now + AccessTokenLifetime;
            var payload = new Dictionary<string, object>
            {
                { "sub", accountId.ToString() },
                { "garvovo_id", accountId.ToString() },
                { "jti", Guid.NewGuid().ToString("N") },
                { "iat", ToUnix(now) },
                { "exp", ToUnix(expires) },
                { "scope", scope }
            };
            var encoder = new JwtEncoder(new HMACSHA256Algorithm(), new JsonNetSerializer(), new JwtBase64UrlEncoder());
            var accessToken = encoder.Encode(payload, signingKey);
            accessTokens[accessToken] = new IssuedToken { AccountId = accountId, ExpiresUtc = expires, Scope = scope };

            var grant = new TokenGrant
            {
                AccountId = accountId,
                AccessToken = accessToken,
                ExpiresIn = (int)AccessTokenLifetime.TotalSeconds,
                Scope = scope
            };
            if (withRefreshToken)
            {
                var refreshToken = Convert.ToBase64String(RandomBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                refreshTokens[refreshToken] = new IssuedToken { AccountId = accountId, ExpiresUtc = now + RefreshTokenLifetime, Scope = scope };
                grant.RefreshToken = refreshToken;
                grant.RefreshTokenExpiresIn = (int)RefreshTokenLifetime.TotalSeconds;
            }
            return grant;
        }

        private bool SignatureValid(string token, Guid accountId)
        {
            try
            {
                var serializer = new JsonNetSerializer();
                var decoder = new JwtDecoder(serializer, new JwtValidator(serializer, new UtcDateTimeProvider()), new JwtBase64UrlEncoder());
                var claims = decoder.DecodeToObject(token, signingKey, true);
                object id;
                return claims.TryGetValue("garvovo_id", out id) && string.Equals(Convert.ToString(id), accountId.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>(StringComparer.Ordinal);
            if (string.IsNullOrEmpty(body))
                return form;
            foreach (var pair in body.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int equals = pair.IndexOf('=');
                string name = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                form[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return form;
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : null;
        }

        private static long ToUnix(DateTime utc)
        {
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            RandomNumberGenerator.Fill(bytes);
            return bytes;
        }
    }
}
