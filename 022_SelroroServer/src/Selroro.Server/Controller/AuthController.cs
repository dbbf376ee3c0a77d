/*
 * Handles the v3 request to send an SMS one-time password. It first checks that a non-deleted
 * customer with the given country code and phone number exists. It then applies a configured
 * message template if there is one, fills in the license id and the OTP range, and forwards the
 * request to the license auth service. Failures come back inside the returned Auth object, not as
 * HTTP errors.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Web.Http;
using Selroro.Interfaces;
using Selroro.License.Client.Service;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Cache;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Infrastructure;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/v3/auth")]
    public class Auth3Controller : AuthBaseController
    {
        private readonly LicenseAuthService _licenseAuthService = new LicenseAuthService();
        private readonly CustomerRepo _customerRepo = new CustomerRepo();

        [Route("otp/sms")]
        [HttpPost]
        public Selroro.Interfaces.Auth Select(Interfaces.Auth auth)
        {
            // An unknown number returns early with ACCOUNT_DOES_NOT_EXIST and never reaches the
            // license service.
            if (!_customerRepo.Exist(x => !x.is_delete && x.phone_country_code == auth.phone_country_code && x.phone_no == auth.phone_no))
            {
                auth.error = ErrorHelper.Select(Interfaces.ErrorCode.ACCOUNT_DOES_NOT_EXIST);
                return auth;
            }

            var configOverride = AppDb.config;

            // The override applies only when the trimmed message is non-empty and contains {otp};
            // otherwise the incoming template fields stay as sent.
            if (!string.IsNullOrEmpty(configOverride.balance_validation_msg?.Trim())
             && configOverride.balance_validation_msg.Contains("{otp}"))
            {
                auth.is_template_override = true;
                auth.template = configOverride.balance_validation_msg.Trim();
            }

            auth.license_id = AppState.SelectLicense(false).id;
            auth.otp_min = 0;
            auth.otp_max = 1000;

            return _licenseAuthService.Select(auth);
        }
    }
}
