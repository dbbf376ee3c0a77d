/*
 * Returns the shop details read by the shop service through a single GET endpoint. Unlike most
 * controllers here, it derives from BaseController rather than AuthBaseController.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Shop;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ShopController : BaseController
    {
        private readonly ShopService _shopService;
        public ShopController(ShopService shopService) {
            _shopService = shopService;
        }


        [Route("api/Shop")]
        [HttpGet]
        public ShopModel Get() {
            return _shopService.Read();
        }
    }
}
