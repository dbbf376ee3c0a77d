using Microsoft.Extensions.Options;

namespace Selroro.Server.Options;

public class IdentityOptions
{

    public string? ServerUrl { get; set; }
    
}
