/*
 * Issues and checks RS256-signed JSON Web Tokens with keys from JwtIssuerOptions. CreateToken
 * decodes the Base64 PKCS#1 private key and stamps jti and iat claims onto the caller's identity.
 * It returns the serialized token together with its id. ValidateToken first looks in the shared
 * IMemoryCache, keyed by the raw token string. On a miss it checks signature, issuer and lifetime
 * with the Base64 SubjectPublicKeyInfo public key and caches the resulting principal until the
 * token's exp time.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Selroro.Identity.Models;
using Selroro.Identity.Interfaces;
using System.Security.Cryptography;

namespace Selroro.Identity
{

/// <summary>
/// Pairs a token's jti value with its compact serialized form.
/// </summary>
public class JwtToken
{
    public string JwtId { get; set; }
    public string AccessToken { get; set; }
}

    public class JwtHandler : IJwtHandler
    {
        private readonly JwtIssuerOptions _jwtOptions;
        private readonly IMemoryCache _cache;
        /// <summary>
        /// The options value is read once here, so later option changes are not seen by this
        /// instance.
        /// </summary>
        public JwtHandler(IOptions<JwtIssuerOptions> setting, IMemoryCache cache)
        {
            _jwtOptions = setting.Value;
            _cache = cache;
        }

        public JwtToken CreateToken(ClaimsIdentity claims)
        {
	        byte[] key = _jwtOptions.RsaPrivateKey.ToByteArray();
	        using (RSA rsa = RSA.Create())
	        {
		        rsa.ImportRSAPrivateKey(key, out _);
		        // Signature-provider caching is turned off because rsa is disposed when the using
		        // block ends, and a cached provider would keep pointing at that disposed key.
		        var signingCredentials = new SigningCredentials(new RsaSecurityKey(rsa), SecurityAlgorithms.RsaSha256)
		                                 {
			                                 CryptoProviderFactory = new CryptoProviderFactory { CacheSignatureProviders = false }
		                                 };
			        // These claims go onto the caller's ClaimsIdentity itself, so creating two
			        // tokens from one identity leaves two jti and two iat claims on it.
			        claims.AddClaims(new[]
			                         {
				                         new Claim("jti", Guid.NewGuid().ToString()),
				                         new Claim("iat", ToUnixEpochDate(_jwtOptions.IssuedAt).ToString(), ClaimValueTypes.Integer64)
			                         });

		        var jwt = new JwtSecurityTokenHandler();
		        // NotBefore and Expires each read DateTime.UtcNow on their own. With the default
		        // 120-minute validity, a token made at 10:00 UTC expires at 12:00 UTC.
		        var token = jwt.CreateToken(new SecurityTokenDescriptor
		                                    {
			                                    Subject = claims,
			                                    Issuer = _jwtOptions.Issuer,
													NotBefore = _jwtOptions.NotBefore,
													Expires = _jwtOptions.Expiration,
			                                    SigningCredentials = signingCredentials
		                                    });
		        
		        return new JwtToken
		                  {
			                  JwtId = token.Id,
			                  AccessToken = jwt.WriteToken(token)
		                  };
	        }

        }

        private bool TryGetToken(string token, out ClaimsPrincipal claimsPrincipal)
        {
            if (!_cache.TryGetValue<ClaimsPrincipal>(token, out var cachedPricipal))
            {
		        claimsPrincipal = null;
                return false;
            }
            claimsPrincipal = cachedPricipal;
            return true;
        }

        private void SetToken(string token, ClaimsPrincipal claims, long unixTimeSeconds)
        {
            // The entry's absolute expiry is the token's exp, so a cached principal is dropped
            // when the token itself expires.
            _cache.Set(token, claims, DateTimeOffset.FromUnixTimeSeconds(unixTimeSeconds));
        }

        public bool ValidateToken(string token, out ClaimsPrincipal claims)
        {
            // A cache hit is returned as valid without another signature or lifetime check; the
            // entry's expiry bounds how long that holds.
            if (TryGetToken(token, out var tmpClaims))
            {
                claims = tmpClaims;
                return true;
            }

	        byte[] key = _jwtOptions.RsaPublicKey.ToByteArray();
	        using (RSA rsa = RSA.Create())
	        {
		        rsa.ImportSubjectPublicKeyInfo(key, out _);

		        // Audience is not checked, so any token from this issuer with a valid signature
		        // and lifetime passes, whatever its aud claim says.
		        var validationParameters = new TokenValidationParameters
		                                   {
			                                   ValidateIssuer = true,
			                                   ValidateLifetime = true,
			                                   ValidateAudience = false,
                                               ValidateIssuerSigningKey = true,
			                                   ValidIssuer = _jwtOptions.Issuer,
			                                   IssuerSigningKey = new RsaSecurityKey(rsa) { CryptoProviderFactory = new CryptoProviderFactory { CacheSignatureProviders = false } }
		                                   };
		        try
		        {
			        var jwt = new JwtSecurityTokenHandler();
			        claims = jwt.ValidateToken(token, validationParameters, out var jwtSecurityToken);
			        // exp is in Unix seconds, and SetToken turns it into the cache entry's
			        // absolute expiry.
			        var unixs = long.Parse(claims.FindFirst("exp").Value);
			        SetToken(token, claims, unixs);
		        }
                catch
                {
                    // Any failure, such as a bad signature, wrong issuer, or expired or malformed
                    // token, gives false and a null principal, with no reason passed on.
                    claims = null;
                    return false;
                }

                return true;
	        }
        }
        /// <summary>
        /// Converts to UTC, then rounds to whole seconds since the Unix epoch; 1.6 seconds after
        /// the epoch gives 2.
        /// </summary>
        private static long ToUnixEpochDate(DateTime date)
            => (long)Math.Round((date.ToUniversalTime() -
                                  new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero))
                .TotalSeconds);
    }
}
