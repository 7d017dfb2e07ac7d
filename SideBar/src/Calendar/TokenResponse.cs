namespace Calendar
{
    /// <summary>
    /// The answer of an OAuth token endpoint; the names are the JSON's own.
    /// </summary>
    public class TokenResponse
    {
        public string access_token { get; set; }

        public string refresh_token { get; set; }
    }
}
