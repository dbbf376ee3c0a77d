/*
 * Logs in a delivery customer on GET after the DeliveryBasicAuth filter has run. The Authorization
 * parameter is Base64-decoded into a token and a number joined by a pipe, and the token's content
 * chooses the DeliveryCustomerService lookup. Any failure is logged and returned as an
 * Error-status response.
 */
using System;
using System.Text;
using System.Web.Http;
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Middleware;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Service.Implementation.Delivery;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Utils;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [RoutePrefix("api/v3/delivery/login")]
    public class LoginController : BaseController
    {
        private readonly DeliveryCustomerService _customerService = new DeliveryCustomerService();

        public LoginController()
        {
        }

        [DeliveryBasicAuth]
        [Route("")]
        [HttpGet]
        public CustomerResponseModel Login()
        {
            try
            {
                string device_id = null;
                // A missing Authorization header throws here, and the catch below turns that into
                // an Error response.
                device_id = Request.Headers.Authorization.Parameter;

                var decoded_device_id = Encoding.UTF8.GetString(Convert.FromBase64String(device_id));
                // The value is split at the first pipe, so "abc|42" gives token "abc" and number
                // "42". With no pipe, IndexOf returns -1, Substring throws, and the catch returns
                // Error.
                string token = decoded_device_id.Substring(0, decoded_device_id.IndexOf("|"));
                var number = decoded_device_id.Substring(decoded_device_id.IndexOf("|") + 1);
                var response = new CustomerResponseModel(CustomerResponseStatus.Suceess);

                // The checks run in order, so a token holding both "@" and "1" takes the WeChat
                // lookup. Only the last branch looks up by the token itself.
                if (token.Contains("@"))
                {
                    response.payload = _customerService.ReadByWechatId(number);
                }
                else if (token.Contains("1"))
                {
                    response.payload = _customerService.ReadByFacebookId(number);
                }
                else                
                {
                    response.payload = _customerService.Read(token);
                }
                
                return response;
            }
            catch (Exception e)
            {
                Log._logger.Error(e);
                return new CustomerResponseModel(CustomerResponseStatus.Error);
            }
        }
    }
}
