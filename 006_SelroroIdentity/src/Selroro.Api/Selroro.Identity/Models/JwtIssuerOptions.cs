using System;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;

namespace Selroro.Identity.Models
{
    public class JwtIssuerOptions
    {
        /// <summary>
        /// "issuer" (iss) claim - identifies principal that issued the JWT. The default value is `null`.
        /// </summary>
        public string Issuer { get; set; }

        /// <summary>
        /// "subject" (sub) claim - identifies the subject of the JWT. The default value is `null`.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// "audience" (aud) claim - the principal that is the intended audience of the JWT. The default value is `null`.
        /// </summary>
        public string Audience { get; set; }

        /// <summary>
        /// "expiration" (exp) claim - identifies expiration time of the token. The value is the datetime for which the JWT is issued plus AccessTokenValidFor.
        /// </summary>
        public DateTime Expiration => IssuedAt.Add(AccessTokenValidFor);

        /// <summary>
        /// "notBefore" (nbf) claim - Identifies the time before which the token MUST NOT be accepted for processing. The default value is the current datetime in UTC.
        /// </summary>
        public DateTime NotBefore => DateTime.UtcNow;

        /// <summary>
        /// "issuedAt" (iat) claim - identifies the time at which the JWT was issued. The default value is the current datetime in UTC.
        /// </summary>
        public DateTime IssuedAt => DateTime.UtcNow;

        /// <summary>
        /// "jwtId" (jti) claim - unique identifier; The identifier value MUST be assigned in a manner that ensures that there is a negligible probability that the same value will be accidentally assigned to a different data object; if the application uses multiple issuers, collisions MUST be prevented among values produced by different issuers as well. The "jti" claim can be used to prevent the JWT from being replayed. The default value is a  random GUID.
        /// </summary>
        public Func<Task<string>> JtiGenerator =>
          () => Task.FromResult(Guid.NewGuid().ToString());

        /// <summary>
        /// Use Private Key for Issue JWT
        /// </summary>
        public string RsaPrivateKey { get; set; }

        /// <summary>
        /// Use Public Key for Verify JWT
        /// </summary>
		public string RsaPublicKey { get; set;}

        /// <summary>
        /// Set the timespan the token will be valid for (default is 120 mins)
        /// </summary>
        public TimeSpan AccessTokenValidFor { get; set; } = TimeSpan.FromMinutes(120);

    }
}
