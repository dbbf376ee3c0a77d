/*
 * Gates OTP requests on whether the phone number already belongs to a customer, then forwards each
 * request that passes to the license authentication service. A match needs a non-deleted customer
 * with both the same country code and the same number. A failed check writes an error into the
 * request object itself and returns it without contacting the license service.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Interfaces;
using Selroro.License.Client.Request;
using Selroro.License.Client.Service;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Customer;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]

public class AuthController (LicenseAuthService licenseAuthService, CustomerRepo customerRepo): AuthBaseController
{
    private readonly LicenseAuthService _licenseAuthService = licenseAuthService;
    private readonly CustomerRepo _customerRepo = customerRepo;
    [Route("api/auth")]
    [HttpPost]
    public AuthRequest Process(AuthRequest req)
    {
        if(req.request == RequestCode.REQUEST_FOR_OTP)
        {
            // A login OTP needs an existing account, and soft-deleted customers (is_delete true)
            // do not count, so their numbers are treated as absent.
            var phoneExists = _customerRepo.Exist(x => !x.is_delete
                                                     && req.phone_country_code == x.phone_country_code
                                                     &&  req.phone_no == x.phone_no);
            
            if(!phoneExists)
            {
                req.error = ErrorHelper.Select(ErrorCode.ACCOUNT_DOES_NOT_EXIST);
                return req;
            }    
        }
        
         if(req.request == RequestCode.REQUEST_OTP_FOR_REGISTRATION)
        {
            // Registration is the reverse case: an existing non-deleted match blocks it with
            // ACCOUNT_EXIST.
            var phoneExists = _customerRepo.Exist(x => !x.is_delete
                                                     && req.phone_country_code == x.phone_country_code
                                                     &&  req.phone_no == x.phone_no);
            
            if(phoneExists)
            {
                req.error = ErrorHelper.Select(ErrorCode.ACCOUNT_EXIST);
                return req;
            }    
        }

        // Other request codes skip both checks.
        return _licenseAuthService.Process(req);

    }


}
