/*
 * Each Verify call imports the stored CSP key into a new RSA provider, disposed afterwards. It
 * checks a PKCS#1 v1.5 signature over the SHA-256 of the data and returns true only on a match.
 */
using System.Security.Cryptography;

namespace Selroro.License.Core.Signing
{
    /// <summary>
    /// A RSA signer over a key given as CSP blob.
    /// </summary>
    public class fi
    {
        private readonly byte[] _csp_blob;

        public fi(byte[] csp_blob)
        {
            _csp_blob = csp_blob;
        }

        public bool Verify(byte[] data, byte[] signature)
        {
            using (var provider = new RSACryptoServiceProvider())
            {
                provider.ImportCspBlob(_csp_blob);
                return provider.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
    }
}
