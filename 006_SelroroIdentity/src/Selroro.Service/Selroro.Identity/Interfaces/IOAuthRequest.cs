/*
 * Client credentials and grant type carried by an OAuth token request.
 */
namespace Selroro.Identity.Interfaces
{
    public interface IOAuthRequest
    {
        string ClientId { get; set; }
        string ClientSecret { get; set; }
        string GrantType { get; set; }
    }
}
