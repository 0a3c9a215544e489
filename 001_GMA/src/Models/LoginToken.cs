/*
 * Internal holder for a token response: access and refresh tokens, type, scope, and integer
 * lifetime and creation values.
 */
namespace GMA.Models
{
    class LoginToken
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
        public string scope { get; set; }
        public int created_at { get; set; }
    }
}
