/*
 * Returns a delivery customer's orders and triggers order syncing. Read decodes the Authorization
 * parameter the same way as the login endpoint and resolves the customer through one of three
 * DeliveryCustomerService lookups. It then hands that customer to DeliveryOrderService.Read. Sync
 * only delegates to the order service.
 */
using System;
using System.Text;
using System.Web.Http;
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Service.Implementation.Delivery;
using Selroro.Server.Service.Model.Customer;
using Selroro.Server.Domain.Enum.Status;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [RoutePrefix("api/v3/delivery/order")]
    public class OrderController : BaseController
    {
        private readonly DeliveryOrderService _orderService = new DeliveryOrderService();
        private readonly DeliveryCustomerService _customerService = new DeliveryCustomerService();

        public OrderController()
        {
        }

        [HttpGet]
        [Route("")]
        public CustomerResponseModel Read()
        {
            string device_id = null;
            device_id = Request.Headers.Authorization.Parameter;

            string decoded_device_id = Encoding.UTF8.GetString(Convert.FromBase64String(device_id));
            // There is no try/catch here, so a missing header, bad Base64 or a value without a
            // pipe throws out of the action to the framework.
            var token = decoded_device_id.Substring(0, decoded_device_id.IndexOf("|"));
            var number = decoded_device_id.Substring(decoded_device_id.IndexOf("|") + 1);
            // One of the three branches below always replaces this instance, and that branch's
            // result goes straight to the order service.
            CustomerModel customer = new CustomerModel();
            if (token.Contains("@"))
            {
                customer = _customerService.ReadByWechatId(number);
            }
            else if (token.Contains("1"))
            {
                customer = _customerService.ReadByFacebookId(number);
            }
            else
            {
                customer = _customerService.Read(token);
            }

            var response = new CustomerResponseModel(CustomerResponseStatus.Suceess);
            response.payload = _orderService.Read(customer);
            return response;
        }

        [HttpGet]
        [Route("sync")]
        public int Sync()
        {
            _orderService.Sync();
            // Returns 1 whenever Sync finishes without throwing; nothing from the service is
            // inspected.
            return 1;
        }
    }
}
