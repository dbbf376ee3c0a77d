/*
 * On GET, returns the shop model read from a shop service. It goes through BaseController rather
 * than AuthBaseController.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Shop;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    public class ShopController : BaseController
    {
        private readonly ShopService _ser = new ShopService();

        public ShopModel Get()
        {
            return _ser.Read();
        }
    }
}
