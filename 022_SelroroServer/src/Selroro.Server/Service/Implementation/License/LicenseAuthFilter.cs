/*
 * Stops every action it decorates with an empty 401 response while the cached licence's id is 0;
 * otherwise the action runs as usual.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Selroro.Server.Service.Implementation.License;

public class LicenseAuthFilter : ActionFilterAttribute
{
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        if (Licensing.Read().id == 0)
        {
            context.Result = new ContentResult { StatusCode = 401 };
            return;
        }

        base.OnActionExecuting(context);
    }
}
