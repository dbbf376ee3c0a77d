/*
 * Reshapes an AuthRequest into the JSON body for the server's auth path, nesting the phone fields
 * under customer and adding the shop license id.
 */
using Selroro.Interfaces;
using Selroro.License.Client.Enum;
using Selroro.License.Client.Infrastructure.Public;
using Selroro.License.Client.Model;
using System;

namespace Selroro.License.Client.Request
{
    public class AuthRequestMapper
    {
        public AuthCustomerModel customer { get; set; }
        public string otp { get; set; }
        public AuthRequestCode request_code { get; set; }
        public int shop_license_id { get; set; }

        public AuthRequestMapper(AuthRequest req)
        {
            customer = new AuthCustomerModel();
            customer.phone_country_code = req.phone_country_code;
            customer.phone_no = req.phone_no;
            otp = req.otp;

            // Plain and registration OTP requests both map to OTPRequest, and any other code
            // leaves request_code at 0.
            switch (req.request)
            {
                case RequestCode.REQUEST_FOR_OTP:
                    request_code = Enum.AuthRequestCode.OTPRequest;
                    break;
                case RequestCode.REQUEST_OTP_FOR_REGISTRATION:
                    request_code = Enum.AuthRequestCode.OTPRequest;
                    break;
                case RequestCode.REQUEST_FOR_OTP_VERIFICATION:
                    request_code = Enum.AuthRequestCode.OTPVerify;
                    break;
            }
            // int.Parse throws when the configured API id is null or not a whole number, and the
            // exception leaves the constructor uncaught.
            shop_license_id = int.Parse(LicenseConfiguration.GetApiId());
        }
    }
}
