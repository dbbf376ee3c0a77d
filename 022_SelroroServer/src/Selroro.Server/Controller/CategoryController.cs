/*
 * Category endpoints under api/Category, each delegating to CategoryService: read, bulk save,
 * calibrate, refresh, update and delete.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Category")]
    public class CategoryController : AuthBaseController
    {
        private readonly CategoryService _service = new CategoryService();

        [Route("")]
        [HttpGet]
        public object Read()
        {
            return _service.Read(false);
        }

        [HttpPost]
        [Route("Bulk")]
        public CategoryModels Bulk(CategoryModels ms)
        {
            return _service.SaveAll(ms, true);
        }

        [HttpGet]
        [Route("Calibrate")]
        public int Calibrate()
        {
            _service.Calibrate(false);
            return 1;
        }
        
        [Route("Refresh")]
        [HttpGet]
        public int Refresh()
        {
            // The result of Get is discarded; the 1 only signals that the call finished.
            _service.Get(true, true);
            return 1;
        }

        /// <summary>
        /// Here POST updates and PUT creates; both return the category id on success or 0 when the
        /// service reports failure.
        /// </summary>
        [Route("")]
        [HttpPost]
        public int Update(CategoryModel category)
        {
            if (!_service.Update(category)) return 0;
            return category.id;
        }

        [Route("")]
        [HttpPut]
        public int Create(CategoryModel category)
        {
            if (!_service.Create(category)) return 0;
            return category.id;
        }

        [Route("{id}")]
        [HttpDelete]
        public long Delete(string id)
        {
            // int.Parse throws on a non-numeric id, so such a route value fails the request
            // instead of returning 0.
            return _service.Delete(int.Parse(id)) ? 1 : 0;
        }
    }
}
