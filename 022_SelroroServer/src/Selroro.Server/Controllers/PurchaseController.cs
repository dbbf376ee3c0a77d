/*
 * Serves a customer's itemized purchase history over HTTP. The route supplies the customer id, and
 * the purchase history service returns the available itemized records for it. The action wraps
 * those records in a list response whose CountAll equals the number of records returned.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Domain.Shared;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Customer;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class PurchaseController : AuthBaseController
    {
        private readonly CustomerPurchaseHistoryService _customerPurchaseHistoryService;
        public PurchaseController(CustomerPurchaseHistoryService customerPurchaseHistoryService)
        {
            _customerPurchaseHistoryService = customerPurchaseHistoryService;
        }


        [Route("api/customers/{customerId:int}/purchases")]
        [HttpGet]
        public IActionResult GetPurchaseHistory([FromRoute] int customerId)
        {
            var response = new ObjectsResponse<CustomerPurchaseHistoryItemizedModel>();

            response.data = _customerPurchaseHistoryService.GetAvailableItemizedByCustomerId(customerId);
            // CountAll comes from the returned list itself, so it counts only the rows in this
            // response, for example 3 records give CountAll 3.
            response.CountAll = response.data.Count;

            return new OkObjectResult(response);
        }

    }
}
