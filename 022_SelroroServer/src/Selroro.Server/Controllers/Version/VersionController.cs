/*
 * On GET, returns the version model from the version service through BaseController, and takes no
 * input.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Version;
using Selroro.Server.Service.Model.Version;

namespace Selroro.Server.Controller
{
    public class VersionController : BaseController
    {
        private readonly VersionService _ser = new VersionService();

        public VersionModel Get()
        {
            return _ser.Read();
        }
    }
}
