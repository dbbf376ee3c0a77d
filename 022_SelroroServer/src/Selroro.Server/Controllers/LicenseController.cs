/*
 * Reads and submits license data through the static Licensing type. The GET wraps the stored
 * license in a signed model and reports its activation time as equal to its issue time.
 */
#region

using Microsoft.AspNetCore.Mvc;
using Selroro.License.Core.Model;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Service.Implementation.License;

#endregion

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class LicenseController : BaseController
{
    [HttpPost]
    [Route("api/license")]
    public LicenseRequest Post(LicenseRequest req)
    {
        return Licensing.Select(req);
    }

    [HttpGet]
    [Route("api/license")]
    public SignedLicenseModel get()
    {
        var license = Licensing.Read();
        var result = new SignedLicenseModel(license);
        result.datetime_activation = result.datetime_issue;
        return result;
    }
}
