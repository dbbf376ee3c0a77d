/*
 * Runs the code step of a delivery customer's password flow. It first refuses phone numbers with
 * no account. It then rewraps the request as a DeliveryAuthRequestModel and passes it to
 * DeliveryAuthService.Process. After a successful code check, it reads the customer record and
 * returns it as the payload; other request kinds get Failure.
 */
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Enum.Status;

namespace Selroro.Server.Service.Implementation.Delivery
{
    public class DeliveryCustomerPasswordService
    {
        private readonly DeliveryAuthService DeliveryAuthService = new DeliveryAuthService();
        private readonly DeliveryCustomerService CustomerServie = new DeliveryCustomerService();
        public DeliveryCustomerPasswordService()
        {

        }

        public  CustomerResponseModel Process(DeliveryPasswordRequestModel req)
        {
            if(!this.CustomerServie.Exist(req.customer.phone_no))
            {
                return new CustomerResponseModel(CustomerResponseStatus.AccountNotExist);
            }

            if (req.request == DeliveryPasswordRequest.OTPRequest )
            {
                var update_otp = new DeliveryAuthRequestModel(req, DeliveryAuthRequest.OTPRequest);
                return this.DeliveryAuthService.Process(update_otp);

            }

            if (req.request == DeliveryPasswordRequest.OTPVerify )
            {
                var update_otp = new DeliveryAuthRequestModel(req, DeliveryAuthRequest.OTPVerify);
                var r = this.DeliveryAuthService.Process(update_otp);
                // Only a Success from the code check loads the customer; OTPExpired, OTPInvalid or
                // Failure responses are passed back unchanged.
                if(r.status == CustomerResponseStatus.Suceess)
                {
                    var r2 = new CustomerResponseModel(CustomerResponseStatus.Suceess);
                    var customer = this.CustomerServie.Read(req.customer.phone_no,false);
                    r2.payload = customer;
                    return r2;
                }
                else
                {
                    return r;
                }

            }


            return new CustomerResponseModel(CustomerResponseStatus.Failure);
        }

    }



}
