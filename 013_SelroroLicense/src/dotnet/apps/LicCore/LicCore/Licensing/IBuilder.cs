using Selroro.License.Core.Signing;

namespace Selroro.License.Core.Licensing
{
    /// <summary>
    /// The Builder API to set the signer of a license file.
    /// </summary>
    public interface IBuilder_Signer
    {
        void WithSigner(fi signer);
    }

    /// <summary>
    /// The Builder API to load the content of a license file.
    /// </summary>
    public interface IBuilder_LoadContent
    {
    }

    /// <summary>
    /// The key generator API.
    /// </summary>
    public interface IKeyGenerator
    {
    }
}
