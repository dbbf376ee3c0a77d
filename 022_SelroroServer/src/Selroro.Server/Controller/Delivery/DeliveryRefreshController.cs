/*
 * Returns 1 to a GET; it derives from ApiController directly and has no route attributes, so it
 * depends on conventional routing by its name and the Get method prefix.
 */
using System;
using System.Net.Http;
using System.Web.Http.Description;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Utils;

namespace Selroro.Server.Controller.Delivery
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class DeliveryRefreshController : System.Web.Http.ApiController
    {
        public Object Get()
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                Log._logger.Error(e);
                return 0;
            }
        }
    }
}
