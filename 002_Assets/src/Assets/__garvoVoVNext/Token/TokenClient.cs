/*
 * NewRequest pairs a BestHTTP form POST with a Deferred whose completion callback is Finished.
 * Send then either fires the request or, when Address did not parse as an absolute URI, rejects at
 * once. Finished sorts the outcome into a transport failure, an answer that is unsuccessful or
 * lacks an access token, and success, where it stamps expiry times from the current UTC time. The
 * refresh flow passes the old refresh token along so it is kept when the answer has none. Each
 * request's deferred travels in its own closure rather than in client fields.
 */
using System;
using System.Text;
using _GarvoVoLibs;
using BestHTTP;
using Newtonsoft.Json.Linq;
using Promises;

namespace Assets.__garvoVoVNext.Token
{
    /// <summary>
    /// Asks the token endpoint for the player's tokens, OAuth 2 style: an HTTP POST of an
    /// application/x-www-form-urlencoded body with grant_type "password" (username, password,
    /// scope) or "refresh_token" (refresh_token), each with client_id and client_secret. The answer
    /// is JSON: access_token, expires_in (seconds), refresh_token, refresh_token_expires_in (seconds;
    /// RefreshTokenLifetime when missing) and the account id as garvovo_id (else the access token's
    /// "garvovo_id" or "sub" claim, when it is a JWT); or error and error_description. The promise
    /// resolves with the tokens and rejects with the error, both as a TokenResponse.
    /// </summary>
    public class TokenClient
    {
        public TokenClient(string address, string clientId, string clientSecret)
        {
            Address = address;
            ClientId = clientId;
            ClientSecret = clientSecret;
        }

        public string Address { get; private set; }

        public string ClientId { get; private set; }

        public string ClientSecret { get; private set; }

        /// <summary>How long a refresh token lasts when the endpoint does not say.</summary>
        public TimeSpan RefreshTokenLifetime { get; set; } = TimeSpan.FromDays(30);

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>
        /// A null user name or password is sent as an empty field; scope is added only when it is
        /// non-empty.
        /// </summary>
        public Promise<TokenResponse> RequestResourceOwnerPasswordAsync(string userName, string password, string scope = null)
        {
            var request = NewRequest("password", null);
            request.Item1.AddField("username", userName ?? string.Empty);
            request.Item1.AddField("password", password ?? string.Empty);
            if (!string.IsNullOrEmpty(scope))
                request.Item1.AddField("scope", scope);
            return Send(request.Item1, request.Item2);
        }

        public Promise<TokenResponse> RequestRefreshTokenAsync(string refreshToken)
        {
            // The same refresh token also goes to NewRequest as the one to keep if the answer
            // brings no new one.
            var request = NewRequest("refresh_token", refreshToken);
            request.Item1.AddField("refresh_token", refreshToken ?? string.Empty);
            return Send(request.Item1, request.Item2);
        }

        /// <summary>knownRefreshToken: the one to keep when the answer brings no new refresh token.</summary>
        private Tuple<HTTPRequest, Deferred<TokenResponse>> NewRequest(string grantType, string knownRefreshToken)
        {
            var def = new Deferred<TokenResponse>();
            Uri uri;
            // TryCreate leaves uri null when Address is empty or relative; Send checks for that
            // before sending anything.
            Uri.TryCreate(Address ?? string.Empty, UriKind.Absolute, out uri);
            // The callback closes over this request's own deferred and known refresh token, so
            // answers to concurrent requests never mix.
            var request = new HTTPRequest(uri, HTTPMethods.Post, (req, response) => Finished(req, response, def, knownRefreshToken));
            request.AddField("grant_type", grantType);
            if (!string.IsNullOrEmpty(ClientId))
                request.AddField("client_id", ClientId);
            if (!string.IsNullOrEmpty(ClientSecret))
                request.AddField("client_secret", ClientSecret);
            request.SetHeader("Accept", "application/json");
            // Timeout is read when the request is built, so changing it later affects only
            // requests built afterwards.
            request.Timeout = Timeout;
            return Tuple.Create(request, def);
        }

        private Promise<TokenResponse> Send(HTTPRequest request, Deferred<TokenResponse> def)
        {
            if (request.Uri == null)
            {
                // Example: a relative Address such as "token" ends here with invalid_request and
                // no network traffic.
                def.Reject(new TokenResponse { Error = "invalid_request", ErrorDescription = "No token endpoint address: '" + Address + "'" });
                return def.Promise();
            }
            request.Send();
            return def.Promise();
        }

        private void Finished(HTTPRequest request, HTTPResponse response, Deferred<TokenResponse> def, string knownRefreshToken)
        {
            // A timed-out, aborted or failed connection ends in a state other than Finished; the
            // exception message, or else the state name, becomes the description.
            if (request.State != HTTPRequestStates.Finished || response == null)
            {
                var reason = request.Exception != null ? request.Exception.Message : request.State.ToString();
                Db.LogError("Token endpoint " + Address + " not reached: " + reason);
                def.Reject(new TokenResponse { Error = "network_error", ErrorDescription = reason });
                return;
            }

            JObject json = null;
            try
            {
                // An empty body or one that is not valid JSON leaves json null, which the next
                // check treats as a refusal.
                if (!string.IsNullOrEmpty(response.DataAsText))
                    json = JObject.Parse(response.DataAsText);
            }
            catch (Exception)
            {
                json = null;
            }

            var accessToken = json == null ? null : (string)json["access_token"];
            // A success status with no access_token still counts as a refusal.
            if (!response.IsSuccess || string.IsNullOrEmpty(accessToken))
            {
                // Example: a 400 answer with {"error":"invalid_grant"} and no description rejects
                // with Error "invalid_grant" and a description of "400 " followed by the response
                // message.
                var failure = new TokenResponse
                {
                    HttpStatusCode = response.StatusCode,
                    Error = json != null && json["error"] != null ? (string)json["error"] : "invalid_response",
                    ErrorDescription = json != null && json["error_description"] != null
                        ? (string)json["error_description"]
                        : response.StatusCode + " " + response.Message
                };
                Db.LogError("Token endpoint refused: " + failure.Error + " " + failure.ErrorDescription);
                def.Reject(failure);
                return;
            }

            // One timestamp serves both expiries. Example: expires_in 3600 gives now plus one
            // hour, and a missing or unreadable expires_in also falls back to 3600 seconds.
            var now = DateTime.UtcNow;
            var refreshToken = (string)json["refresh_token"];
            // A refresh_token_expires_in that is present but unreadable gives 0 seconds, so it
            // expires at once; an absent one uses RefreshTokenLifetime, 30 days by default.
            var info = new TokenInfo
            {
                AccessToken = accessToken,
                ExpiresOn = now.AddSeconds(Seconds(json["expires_in"], 3600)),
                RefreshToken = string.IsNullOrEmpty(refreshToken) ? knownRefreshToken : refreshToken,
                RefreshTokenExpiresOn = json["refresh_token_expires_in"] != null
                    ? now.AddSeconds(Seconds(json["refresh_token_expires_in"], 0))
                    : now + RefreshTokenLifetime,
                garvoVoId = AccountId(json, accessToken)
            };
            def.Resolve(new TokenResponse { AccessToken = info, HttpStatusCode = response.StatusCode });
        }

        private static double Seconds(JToken token, double fallback)
        {
            // A JSON null is treated like a missing field.
            if (token == null || token.Type == JTokenType.Null)
                return fallback;
            double seconds;
            // The token's text is parsed with invariant culture, so numbers and numeric strings
            // both work. Example: "3600" gives 3600 and "1.5e3" gives 1500.
            return double.TryParse(token.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) ? seconds : fallback;
        }

        /// <summary>The account id from the answer, or from the access token's claims.</summary>
        private static Guid AccountId(JObject json, string accessToken)
        {
            Guid id;
            // A garvovo_id field in the answer takes precedence over anything inside the token.
            if (Guid.TryParse((string)json["garvovo_id"] ?? string.Empty, out id))
                return id;

            // Only a token of three dot-separated parts is read as a JWT; an opaque token yields
            // Guid.Empty.
            var parts = accessToken.Split('.');
            if (parts.Length != 3)
                return Guid.Empty;
            try
            {
                // The payload is base64url: '-' and '_' are mapped back and the '=' padding is
                // restored. Example: a length of 22 gets 2 '=' to reach 24, and a multiple of 4
                // gets none.
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
                // The garvovo_id claim is tried before sub.
                if (Guid.TryParse((string)claims["garvovo_id"] ?? string.Empty, out id))
                    return id;
                if (Guid.TryParse((string)claims["sub"] ?? string.Empty, out id))
                    return id;
            }
            catch (Exception e)
            {
                // Bad base64 or JSON is only logged; the id falls back to Guid.Empty and the
                // tokens still resolve.
                Db.LogWarning("Access token claims not readable: " + e.Message);
            }
            return Guid.Empty;
        }
    }
}
