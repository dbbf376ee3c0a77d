using System;
using System.Security.Cryptography;
using Selroro.License.Core.Licensing;
using Selroro.License.Core.Model;

namespace Selroro.License.Core.Signing
{
	/// <summary>
	/// Extensions to ease the workflow of using RSA.
	/// </summary>
	public static class RsaExtensions
	{
		/// <summary>
		/// Takes and Base64 encoded private key of a key pair and sets a signer for license generation.
		/// </summary>
		/// <param name="signer">The signer configuration.</param>
		/// <param name="encoded_csb_blob_key">A Base64 encoded CSB private key of a RSA key pair.</param>
		/// <returns>The Builder API to load the content of the license file.</returns>
		public static IBuilder_LoadContent WithRsaPrivateKey(this IBuilder_Signer signer, string encoded_csb_blob_key)
			=> signer.set_signer_with_encoded_key(Convert.FromBase64String(encoded_csb_blob_key));

		/// <summary>
		/// Takes a private key (CSP Blob) and creates a RSA Signer.
		/// </summary>
		/// <param name="b">The builder.</param>
		/// <param name="csb_private_key_blob">The RSA CSB private key to use for license generation.</param>
		/// <returns>The builder.</returns>
		private static IBuilder_LoadContent set_signer_with_encoded_key(this IBuilder_Signer b, byte[] csb_private_key_blob)
		{
			var signer = new fi(csb_private_key_blob);
			b.WithSigner(signer);

			return b as IBuilder_LoadContent;
		}

		/// <summary>
		/// Takes and Base64 encoded public key of a key pair and sets a signer for license verification.
		/// </summary>
		/// <param name="signer">The signer configuration.</param>
		/// <param name="encoded_csb_blob_key">The Base64 encoded public key from the issuer.</param>
		/// <returns>The Verifier API to load the license file.</returns>
		public static IVerifier_Load WithRsaPublicKey(this IVerifier_Signer signer, string encoded_csb_blob_key)
			=> signer.set_verifier_signer_with_key(Convert.FromBase64String(encoded_csb_blob_key));

		/// <summary>
		/// Takes a public key (CSP Blob) and creates a RSA Signer.
		/// </summary>
		/// <param name="b">The builder.</param>
		/// <param name="csb_public_key_blob">The public key.</param>
		/// <returns>The builder.</returns>
		private static IVerifier_Load set_verifier_signer_with_key(this IVerifier_Signer b, byte[] csb_public_key_blob)
		{
			var signer = new fi(csb_public_key_blob);
			b.WithSigner(signer);

			return b as IVerifier_Load;
		}

		/// <summary>
		/// Generates a RSA key pair and returns it as Base64 encoded CSP blob.
		/// </summary>
		/// <param name="key_generator">The RSA Key Generator.</param>
		/// <param name="key_size">The key size. Must be between 384 (inclusive) and 16384 (inclusive).</param>
		/// <returns>A RSA key pair (a public and private key).</returns>
		public static KeyPair GenerateRsaKeyPair(this IKeyGenerator key_generator, int key_size)
		{
			using (var provider = new RSACryptoServiceProvider(key_size))
			{
				var public_key = Convert.ToBase64String(provider.ExportCspBlob(includePrivateParameters: false));
				var private_key = Convert.ToBase64String(provider.ExportCspBlob(includePrivateParameters: true));

				return new KeyPair(public_key, private_key);
			}
		}
	}
}
