using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Middleware;
using Selroro.Server.Service.Implementation.Device;

namespace Selroro.Server.Attribute;

/// <summary>The request authentication Startup registers: the DeviceAuth filter under the name the controllers use.</summary>
public class AuthenticationFilter : DeviceAuth
{
    public AuthenticationFilter(DeviceService deviceService) : base(deviceService)
    {
    }
}

public class AuthenticationAttribute : ServiceFilterAttribute
{
    public AuthenticationAttribute() : base(typeof(AuthenticationFilter))
    {
    }
}
