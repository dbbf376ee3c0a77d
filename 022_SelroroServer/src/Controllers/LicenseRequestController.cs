/*
 * Exposes license creation through Configurations.Helper: POST passes a request straight to
 * CreateLicense, and GET builds a signed license model from CreateLicense(false).
 */
using System.Web.Http;
using ServiceStack.Validation;
using Selroro.License.Core.Model;
using Selroro.Server.Configurations;
using Selroro.Server.Controller.Abstract;

namespace Selroro.Server.Controller
{
    public class LicenseController : BaseController
    {
        public LicenseRequest Post(LicenseRequest req)
        {
            return Configurations.Helper.CreateLicense(req);
        }

        public SignedLicenseModel get()
        {
            var license = Configurations.Helper.CreateLicense(false);
            var lic = new SignedLicenseModel(license);

            // The returned model has an empty api_key and an activation time equal to its issue
            // time.
            lic.api_key = string.Empty;
            lic.datetime_activation = lic.datetime_issue;
            return lic;
        }
    }
}
