/*
 * Request bodies for the delivery app's customer login, password and registration. Each carries
 * the customer, and the login and password requests also carry a one-time password. A password
 * request can be converted to an auth request; it keeps its customer and otp and takes the step
 * given.
 */
using Selroro.Server.Service.Model.Customer;

namespace Selroro.Server.Domain.Enum.Request
{
    public enum DeliveryAuthRequest
    {
        /// <summary>
        /// The two steps: request an OTP, then verify it.
        /// </summary>
        OTPRequest,
        OTPVerify
    }

    public enum DeliveryPasswordRequest
    {
        OTPRequest,
        OTPVerify
    }

    public class DeliveryAuthRequestModel
    {
        public CustomerModel customer { get; set; }
        public DeliveryAuthRequest request { get; set; }
        public string otp { get; set; }

        public DeliveryAuthRequestModel()
        {
        }

        /// <summary>
        /// Carries over the customer and otp; the password request's own step is dropped, and the
        /// request argument is used instead.
        /// </summary>
        public DeliveryAuthRequestModel(DeliveryPasswordRequestModel req, DeliveryAuthRequest request)
        {
            this.customer = req.customer;
            this.otp = req.otp;
            this.request = request;
        }
    }

    public class DeliveryPasswordRequestModel
    {
        public CustomerModel customer { get; set; }
        public DeliveryPasswordRequest request { get; set; }
        public string otp { get; set; }
    }

    public class DeliveryRegisterRequestModel
    {
        public CustomerModel customer { get; set; }
    }
}
