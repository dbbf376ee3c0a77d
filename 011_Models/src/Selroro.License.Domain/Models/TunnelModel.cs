/*
 * Holds an account name and password, adding both to the shared Response type.
 */
using Selroro.Domain.Shared;

namespace Selroro.License.Domain.Models
{
    public class TunnelCredentials : Response
    {
        public string auth_account { get; set; }
        public string auth_password { get; set; }

    }
}
