/*
 * Serves the item list to delivery clients on a GET to the delivery item route by calling the item
 * service's Read with false.
 */
using System;
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Product.Item;
using Selroro.Server.Domain.Models;
using Selroro.Server.Utils;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [System.Web.Http.RoutePrefix("api/v3/delivery/item")]
    public class DeliveryItemController : BaseController
    {
        private readonly ItemService _itemService = new ItemService();

        [System.Web.Http.Route]
        [System.Web.Http.HttpGet]
        public ItemModels Get()
        {
            try
            {
                return _itemService.Read(false);
            }
            catch (Exception e)
            {
                // Failures are logged and answered with null, so the client receives an empty body
                // instead of an error.
                Log._logger.Error(e);
                return null;
            }
        }
    }
}
