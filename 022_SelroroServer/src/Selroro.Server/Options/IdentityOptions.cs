using Microsoft.Extensions.Options;

namespace Selroro.Server.Options;

public class IdentityOptions
{

    public string? ServerUrl { get; set; }

    // The identity server's RSA public key (base64 SubjectPublicKeyInfo) that signs the tokens the server accepts.
    public string? PublicKey { get; set; }
    
}
