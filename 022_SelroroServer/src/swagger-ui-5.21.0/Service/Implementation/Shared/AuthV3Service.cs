/*
 * Handles POST api/v3/auth/otp/sms by first checking that a non-deleted customer has the given
 * phone number. If one exists, the request goes on to the license auth service. If not, the same
 * Auth object comes back with an account-missing error set.
 */
using System.Web.Http;
using System.Web.Http.Description;
using Selroro.License.Client.Service;
using Selroro.Server.Persistence.Implementation;
using Selroro.Interfaces;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/v3/auth")]
    public class AuthV3Controller : ApiController
    {   
        private readonly LicenseAuthService _licenseAuthService = new LicenseAuthService();

        private readonly CustomerRepo _customerRepo = new CustomerRepo();

        [HttpPost]
        [Route("otp/sms")]
        public Auth Select(Auth auth)
        {
            // Country code and number must both match one record, and deleted customers count as
            // absent.
            if (!_customerRepo.Exist(
                x => !x.is_delete
                && auth.phone_country_code == x.phone_country_code
                && auth.phone_no == x.phone_no
            ))
            {
                auth.error = ErrorHelper.Select(ErrorCode.ACCOUNT_DOES_NOT_EXIST);

                return auth;
            }
            
            // Only reached when a matching live customer exists.
            return _licenseAuthService.Select(auth);
        }        
    }
}
