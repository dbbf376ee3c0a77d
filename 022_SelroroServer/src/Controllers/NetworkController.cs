/*
 * GET returns the constant 1 without calling any service.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;

namespace Selroro.Server.Controller
{
    public class NetworkController : BaseController
    {
        public int Get()
        {
            return 1;
        }
    }
}
