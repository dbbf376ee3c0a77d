using Selroro.License.Core.Signing;

namespace Selroro.License.Core.Licensing
{
    /// <summary>
    /// The Verifier API to set the signer that checks a license file.
    /// </summary>
    public interface IVerifier_Signer
    {
        void WithSigner(fi signer);
    }

    /// <summary>
    /// The Verifier API to load the license file.
    /// </summary>
    public interface IVerifier_Load
    {
        /// <returns>The content of the license file, or null when its signature does not match the signer.</returns>
        string Load(string path);
    }
}
