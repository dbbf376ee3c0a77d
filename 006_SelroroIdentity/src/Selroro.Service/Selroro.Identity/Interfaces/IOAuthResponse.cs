/*
 * Shape of an OAuth token reply: access token, its type and a refresh token.
 */
namespace Selroro.Identity.Interfaces
{
    public interface IOAuthResponse
    {
        string AccessToken { get; set; }
        string TokenType { get; set; }
        string RefreshToken { get; set; }
    }
}
