/*
 * Contract for issuing a JWT from a claims identity and checking a token string, with the
 * resulting principal passed back through an out parameter.
 */
using System.Security.Claims;

namespace Selroro.Identity.Interfaces
{
    public interface IJwtHandler
    {
        JwtToken CreateToken(ClaimsIdentity claims);
        bool ValidateToken(string token, out ClaimsPrincipal claims);
    }
}
