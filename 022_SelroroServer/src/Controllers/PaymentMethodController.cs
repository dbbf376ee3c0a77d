/*
 * Manages payment methods under api/payment through one PaymentMethodService: list reads, disabled
 * methods, one method by id, update, delete and bulk save. Route ids arrive as strings and are
 * parsed here, and an unparseable id is answered without calling the service.
 */
using System.Web.Http;
using Selroro.Enum;
using Selroro.Error;
using Selroro.License.Core.Model.Enums;
using Selroro.Server.Configurations.Feature;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Helper;
using Selroro.Server.Middleware;
using Selroro.Server.Service.Implementation.Payment; 
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models; 

namespace Selroro.Server.Controller
{
     [RoutePrefix("api/payment")]
    public class PaymentMethodAuthController : AuthBaseController
    {
        private readonly PaymentMethodService _service = new PaymentMethodService();

        public PaymentMethodAuthController() 
        {
        }

        [Route("method/disabled")]
        [HttpGet]
        public PaymentMethodModels ReadDisabledMethods()
        {
            var ms= _service.ReadDisabled();
            return ms;
        }

        [HttpGet]
        [Route("method")]
        public PaymentMethodModels Read()
        {
            var ms= _service.Read(false);
            return ms;

        }

        [Route("method/{id}")]
        [HttpGet]
        public object Get(string id)
        {
            // A non-numeric id yields the integer 0 instead of a model, which the object return
            // type permits, so callers must handle both shapes.
            int intId = 0;
            if (int.TryParse(id, out intId))
                return _service.Read(intId);

            return 0;
        }

        [HttpPost]
        [Route("method")]
        public PaymentMethodModel UpdateOnly(PaymentMethodModel m)
        {
            return _service.Process(m);
        }

        [Route("method/{id}")]
        [HttpDelete]
        public PaymentMethodModel Delete(string id)
        {
            // On an unparseable id this empty model is returned with only its error set from
            // modifyItemIdIsRequired.
            var data = new PaymentMethodModel();
            int intId = 0;
            if (int.TryParse(id, out intId))
            {
                data = _service.Delete(intId, false);
                return data;
            }
            data.error = ErrorHelper.Select(ErrorCode.modifyItemIdIsRequired);
            return data;
        }

        [HttpPost]
        [Route("method/bulk")]
        public int Save(PaymentMethodModels ms)
        {
            // Saves the whole posted collection in one service call and returns its integer
            // result.
            return _service.Save(ms);
        }
    }
}
