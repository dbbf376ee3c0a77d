/*
 * Holds the fields of an OAuth-style token request: client id and secret, username and password,
 * refresh token, grant type and license id.
 */
using Selroro.Identity.Interfaces;

namespace Selroro.Identity.Models
{
    public class OAuthRequest : IOAuthRequest
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string RefreshToken { get; set; }
        public string GrantType { get; set; }
        public int LicenseId { get; set; }
    }
}
