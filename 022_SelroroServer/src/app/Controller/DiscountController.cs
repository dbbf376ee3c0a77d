/*
 * Creates discounts through a PUT action found by Web API's name-prefix convention, since Put has
 * no route attributes. It returns the long that DiscountService.Create produces.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Discount;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    public class DiscountController : AuthBaseController
    {
        private readonly DiscountService _discountService = new DiscountService();

        public DiscountController()
        {
        }

        public long Put(DiscountModel m)
        {
            var response = _discountService.Create(m);
            return response;
        }
    }
}
