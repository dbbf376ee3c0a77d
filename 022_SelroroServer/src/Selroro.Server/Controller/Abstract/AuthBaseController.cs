/*
 * Base controller whose Options action answers CORS preflight requests with 1 and is hidden from
 * API descriptions.
 */
using System.Web.Http;
using System.Web.Http.Description;

namespace Selroro.Server.Controller.Abstract
{
    public class AuthBaseController : BaseController
    {
        //To support request preflight pass-through
        [ApiExplorerSettings(IgnoreApi = true)]
        public int Options()
        {
            return 1;
        }
    }
}
