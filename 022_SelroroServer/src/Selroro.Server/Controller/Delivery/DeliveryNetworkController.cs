/*
 * Answers every GET on the delivery network route with the constant 1 and calls no service, so a
 * reply shows only that the route is reachable.
 */
using System;
using System.Net.Http;
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Utils;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [System.Web.Http.RoutePrefix("api/v3/delivery/network")]
    public class DeliveryNetworkController : BaseController
    {
        [System.Web.Http.Route]
        [System.Web.Http.HttpGet]
        public Object Network()
        {
            return 1;
        }
    }
}
