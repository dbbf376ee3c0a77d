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

            switch (req.request)
            {
                case RequestCode.REQ_OTP:
                    request_code = Enum.AuthRequestCode.OTPRequest;
                    break;
                case RequestCode.AUTH:
                    request_code = Enum.AuthRequestCode.OTPRequest;
                    break;
                case RequestCode.OTP:
                    request_code = Enum.AuthRequestCode.OTPVerify;
                    break;
            }
            shop_license_id = int.Parse(LicenseConfiguration.GetApiId());
        }
    }
}
