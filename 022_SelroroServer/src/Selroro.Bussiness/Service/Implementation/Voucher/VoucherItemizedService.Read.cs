/*
 * Loads the itemized voucher rows of the invoices in a list, in one repository query, and converts
 * them with Reader.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Voucher
{
    using Invoice = Selroro.Server.Domain.Entities.Invoice;
    public partial class VoucherItemizedService
    {
        List<VoucherItemizedModel> Read(List<Invoice> inv_lst)
        {
            // Only invoices flagged use_voucher contribute ids to the filter.
            var ids = inv_lst.Where(x => x.use_voucher).Select(x => x.id).ToList();
            List<VoucherItemizedEntity> lv_e = _voucherItemizedRepo.Select(x => ids.Contains(x.invoice_id));

            return Reader(lv_e);
        }
    }
}
