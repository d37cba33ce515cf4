namespace Assets.__garvoVoVNext.Token
{
    /// <summary>
    /// The token endpoint's answer: the tokens (AccessToken) when it issued them, else the error
    /// code (OAuth "error", or "network_error" / "invalid_response") and its description. The
    /// promises of TokenClient resolve and reject with it.
    /// </summary>
    public class TokenResponse
    {
        public TokenInfo AccessToken { get; set; }

        public int HttpStatusCode { get; set; }

        public string Error { get; set; }

        public string ErrorDescription { get; set; }

        public bool IsError
        {
            get { return AccessToken == null; }
        }
    }
}
