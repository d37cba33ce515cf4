using System;

namespace Assets.__garvoVoVNext.Token
{
    /// <summary>
    /// The tokens of the signed-in player as the token endpoint issued them: the access token and
    /// when it expires, the refresh token and when that expires (UTC), and the player's account id.
    /// Kept in PlayerPrefs as JSON.
    /// </summary>
    [Serializable]
    public class TokenInfo
    {
        public string AccessToken { get; set; }

        public DateTime ExpiresOn { get; set; }

        public string RefreshToken { get; set; }

        public DateTime RefreshTokenExpiresOn { get; set; }

        public Guid garvoVoId { get; set; }
    }
}
