/*
 * Settings holding a key, an issuer and an expiry in days.
 */
namespace Selroro.Identity.Models
{
    public class AuthOption
    {
        public string key { get; set; }
        public string Issuer { get; set; }
        public int expireDays { get; set; }
    }
}
