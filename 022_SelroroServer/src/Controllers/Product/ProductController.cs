/*
 * Serves product attributes under api/product through one AttributeService: GET attributes returns
 * all, GET attributes/attribute/{id} returns one, and PUT attributes/attribute creates one.
 */
using System.Web.Http;
using Selroro.Error;
using Selroro.License.Core.Model.Enums;
using Selroro.Server.Configurations.Feature;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Helper;
using Selroro.Server.Middleware;
using Selroro.Server.Service.Error;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Service.Implementation.Product;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/product")]
    public class ProductController : AuthBaseController
    {
        #region Services Provider

        private readonly AttributeService _service=new AttributeService(); 

        #endregion

        public ProductController() 
        {
        }

        #region Attribute

        [HttpGet]
        [Route("attributes")]
        public AttributeModels GetAll()
        {
            return _service.Read();
        }

        [HttpGet]
        [Route("attributes/attribute/{id}")]
        public AttributeModel Read(string id)
        {
            // int.Parse throws for an id that is not an integer, so such a request fails instead
            // of reaching the service, unlike the TryParse handling in
            // PaymentMethodAuthController.
            AttributeModel model = _service.Read(int.Parse(id));
            return model;
        }

        [Route("attributes/attribute")]
        [HttpPut]
        public AttributeModel Create(AttributeModel m)
        {
            // Returns the model handed back by Create rather than the posted instance.
            AttributeModel model = _service.Create(m);
            return model;
        }

        
        #endregion
    }
}
