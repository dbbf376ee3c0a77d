/*
 * Guards controller actions by device. The filter reads the selroro-device-id request header and
 * lets the action run only if the id is non-empty, known to the device service, passes the quota
 * check and passes the licensing audit for the request host. The checks run in that order and stop
 * at the first failure. A failure sets an empty 401 result, which stops the action, and puts that
 * step's error code in the response reason phrase. DeviceAuthAttribute wraps the filter in a
 * TypeFilterAttribute, so its DeviceService constructor argument comes from dependency injection.
 */
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Device;
using Selroro.Server.Service.Implementation.Security;

namespace Selroro.Server.Middleware;

public class DeviceAuth : ActionFilterAttribute
{
    private readonly DeviceService _deviceService;

    public DeviceAuth(DeviceService deviceService)
    {
        _deviceService = deviceService;
    }

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // A missing header gives an empty string, which falls through to the POS0010 branch at the
        // end.
        var deviceId = context.HttpContext.Request?.Headers["selroro-device-id"].ToString();
        var host = context.HttpContext.Request.Host.ToString();

        if (!string.IsNullOrEmpty(deviceId))
        {
            if (_deviceService.Exist(deviceId))
            {
                if (_deviceService.ExistByQuota(deviceId))
                {
                    // This runs only after both device-service checks have passed, so a device
                    // that fails the audit is always known and within quota.
                    if (Service.Implementation.License.Licensing.AuditDevice(deviceId, host))
                    {
                        
                        base.OnActionExecuting(context);
                    }
                    else
                    {
                        context.Result = new ContentResult { StatusCode = 401 };
                        // The error code is carried in the HTTP status line's reason phrase,
                        // because the ContentResult has no body.
                        context.HttpContext.Response.HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase =
                            ErrorCodes.POS0016.ToString();
                    }
                        
                }
                else
                {
                    context.Result = new ContentResult { StatusCode = 401 };
                    context.HttpContext.Response.HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase =
                        ErrorCodes.POS0011.ToString();
                }
                
            }
            else
            {
                context.Result = new ContentResult { StatusCode = 401 };
                context.HttpContext.Response.HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase =
                    ErrorCodes.POS0015.ToString();
            }
                
        }
        else
        {
            context.Result = new ContentResult { StatusCode = 401 };
            context.HttpContext.Response.HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase =
                ErrorCodes.POS0010.ToString();
        }
    }
}
public class DeviceAuthAttribute : TypeFilterAttribute
{
    public DeviceAuthAttribute() : base(typeof(DeviceAuth))
    {
            
    }
}
