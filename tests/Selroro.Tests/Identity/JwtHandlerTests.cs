/*
 * Issues and validates JWTs with JwtHandler and SsJwtHandler, built from JwtIssuerOptions. Options
 * creates a new 2048-bit RSA key pair on each call, so two calls give unrelated keys. Handler
 * wraps those options with a new MemoryCache. The tests check that claims and jti survive a round
 * trip, that tokens signed with another key or naming another issuer are refused, and that an
 * SsJwtHandler token validates with JwtHandler on the same options.
 */
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Selroro.Identity;
using Selroro.Identity.Models;
using Xunit;

namespace Selroro.Tests.Identity
{
    /// <summary>Job L2: issue and validate JWTs with the RSA keys of JwtIssuerOptions.</summary>
    public class JwtHandlerTests
    {
        private static JwtIssuerOptions Options()
        {
            // Both keys are stored as base64: the private key in PKCS#1 RSAPrivateKey form and the
            // public key as SubjectPublicKeyInfo.
            var rsa = RSA.Create(2048);
            return new JwtIssuerOptions
            {
                Issuer = "selroro",
                RsaPrivateKey = Convert.ToBase64String(rsa.ExportRSAPrivateKey()),
                RsaPublicKey = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo())
            };
        }

        /// <summary>
        /// The fully qualified name is needed because this class's Options method hides the Options
        /// class.
        /// </summary>
        private static JwtHandler Handler(JwtIssuerOptions options) =>
            new JwtHandler(Microsoft.Extensions.Options.Options.Create(options), new MemoryCache(new MemoryCacheOptions()));

        [Fact]
        public void Issued_token_validates_and_carries_its_claims()
        {
            var handler = Handler(Options());
            var token = handler.CreateToken(new ClaimsIdentity(new[] { new Claim("license_id", "42") }));

            Assert.True(handler.ValidateToken(token.AccessToken, out var principal));
            Assert.Equal("42", principal.FindFirst("license_id").Value);
            // The jti claim in the validated token equals the JwtId the handler reported when it
            // issued the token.
            Assert.Equal(token.JwtId, principal.FindFirst("jti").Value);
        }

        [Fact]
        public void Token_signed_with_another_key_or_issuer_is_refused()
        {
            var options = Options();
            // This token is signed with a separate random key pair.
            var other = Handler(Options()).CreateToken(new ClaimsIdentity());
            // Same keys, different issuer: the issuer is the only difference, so the refusal below
            // comes from the issuer check.
            var sameKeyOtherIssuer = new JwtIssuerOptions
            {
                Issuer = "someone-else", RsaPrivateKey = options.RsaPrivateKey, RsaPublicKey = options.RsaPublicKey
            };
            var wrongIssuer = Handler(sameKeyOtherIssuer).CreateToken(new ClaimsIdentity());

            Assert.False(Handler(options).ValidateToken(other.AccessToken, out var claims));
            // A failed validation leaves the out principal null.
            Assert.Null(claims);
            Assert.False(Handler(options).ValidateToken(wrongIssuer.AccessToken, out _));
        }

        [Fact]
        public void SsJwtHandler_token_validates_with_the_same_keys()
        {
            var options = Options();
            // SsJwtHandler takes the cache first and the options second, the reverse of
            // JwtHandler.
            var ss = new SsJwtHandler(new MemoryCache(new MemoryCacheOptions()), Microsoft.Extensions.Options.Options.Create(options));
            var token = ss.CreateToken(new ClaimsIdentity(new[] { new Claim("sub", "7") }));

            Assert.True(ss.ValidateToken(token.AccessToken, out var principal));
            Assert.True(Handler(options).ValidateToken(token.AccessToken, out _));
        }
    }
}
