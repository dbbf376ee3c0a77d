/*
 * Serves GET api/v3/delivery/category, hidden from the API explorer, by returning the category
 * list from a CategoryService that each controller instance creates for itself.
 */
using System;
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Utils;

namespace Selroro.Server.Controller.Delivery
{
    [RoutePrefix("api/v3/delivery/category")]
    [System.Web.Http.Description.ApiExplorerSettings(IgnoreApi = true)]
    public class DeliveryCategoryController : BaseController
    {
        private readonly CategoryService categoryService = new CategoryService();

        [Route("")]
        [HttpGet]
        public CategoryModels Read()
        {
            try
            {
                return categoryService.Read(false);
            }
            catch(Exception ex)
            {
                // Any exception is logged, and the client then receives null rather than an error
                // status.
                Log._logger.Error(ex);
                return null;
            }
        }
    }
}
