/*
 * Base class deriving from ApiController, with no members of its own.
 */
using System.Web.Http;

namespace Selroro.Server.Controller.Abstract
{
    public class BaseController : ApiController
    {
    }
}
