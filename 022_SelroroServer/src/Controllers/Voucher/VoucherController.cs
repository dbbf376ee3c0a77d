/*
 * Authenticated GET endpoint on api/Voucher that returns the voucher collection straight from the
 * voucher service, with no parameters or filtering.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Voucher;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class VoucherController : AuthBaseController
{
    private readonly VoucherService _voucherService;

    public VoucherController(VoucherService voucherService)
    {
        _voucherService = voucherService;
    }
    
    [Route("api/Voucher")]
    [HttpGet]
    public VoucherModels Read()
        => _voucherService.Read();
}
