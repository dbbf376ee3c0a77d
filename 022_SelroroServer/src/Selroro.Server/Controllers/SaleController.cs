/*
 * Exposes one POST endpoint that reads sale master data. The request is passed to the sale
 * service's Initialize, and Read is then called on the result, so the request is applied before
 * anything is read.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Enum.Request.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Sale;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class SaleController : AuthBaseController
    {
        private readonly SaleService _saleService;
        public SaleController(SaleService saleService)
        {
            _saleService = saleService;
        }

        // Read
        [Route("api/Sale")]
        [HttpPost]
        public MasterDataModel Read(RequestBase req)
        {
            return _saleService.Initialize(req).Read();
        }
    }
}
