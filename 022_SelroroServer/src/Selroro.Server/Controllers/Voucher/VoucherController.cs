/*
 * On GET api/Voucher, returns the voucher list from the voucher service, through the
 * AuthBaseController base, and takes no parameters.
 */
using System.Web.Http;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Voucher;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Voucher")]
    public class VoucherController : AuthBaseController
    {
        private readonly VoucherService _ser = new VoucherService();

        [HttpGet]
        [Route("")]
        public VoucherModels Read()
        {
            return _ser.Read();
        }
    }
}
