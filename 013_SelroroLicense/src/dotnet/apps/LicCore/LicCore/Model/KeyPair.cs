namespace Selroro.License.Core.Model
{
    /// <summary>
    /// A RSA key pair, each key a Base64 encoded CSP blob.
    /// </summary>
    public class KeyPair
    {
        public KeyPair(string public_key, string private_key)
        {
            this.public_key = public_key;
            this.private_key = private_key;
        }

        public string public_key { get; }

        public string private_key { get; }
    }
}
