/*
 * Accepts a discount model by PUT and returns the long produced by the discount service's Create,
 * with no validation here. The action is hidden from API explorer listings.
 */
using Selroro.Server.Controllers.Abstract;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Discount;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class DiscountController : AuthBaseController
    {
        private readonly DiscountService _discountService;
        public DiscountController(DiscountService discountService)
        {
            _discountService = discountService;
        }

        [Route("api/discount")]
        [HttpPut]
        public long Discount(DiscountModel m)
        {
            return _discountService.Create(m);
        }
    }
}
