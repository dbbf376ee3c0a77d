using System;
using System.IO;
using System.Text;
using Selroro.License.Core.Signing;

namespace Selroro.License.Core.Licensing
{
    /// <summary>
    /// Loads a license file: a Base64 line of content followed by a Base64 line of its signature.
    /// </summary>
    public class LicenseVerifier : IVerifier_Signer, IVerifier_Load
    {
        private fi _signer;

        public void WithSigner(fi signer)
        {
            _signer = signer;
        }

        public string Load(string path)
        {
            var lines = File.ReadAllLines(path);
            var content = Convert.FromBase64String(lines[0]);
            var signature = Convert.FromBase64String(lines[1]);

            return _signer.Verify(content, signature) ? Encoding.UTF8.GetString(content) : null;
        }
    }
}
