/*
 * Loads, repairs and saves the itemized voucher lines attached to invoices. The two Assign methods
 * fill invoice.voucher only for invoices with use_voucher set, and each line is turned into a
 * model that also carries its voucher, read through the voucher service. Repair turns use_voucher
 * off when an invoice has no lines, and otherwise stamps each line with the invoice id before
 * handing the list to the voucher service. Create writes each line as a new record under the
 * invoice.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Voucher
{
    using Invoice = Selroro.Server.Domain.Entities.Invoice;
    public partial class VoucherItemizedService
    {
        readonly VoucherItemizedRepo _voucherItemizedRepo;
        readonly VoucherService _voucherService;
        readonly VoucherRepo _voucherRepo;

        public VoucherItemizedService(VoucherItemizedRepo voucherItemizedRepo, VoucherService voucherService, VoucherRepo voucherRepo)
        {
            _voucherItemizedRepo = voucherItemizedRepo;
            _voucherService = voucherService;
            _voucherRepo = voucherRepo;
        }
        public void Assign(Invoice invoice)
        {
            if (!invoice.use_voucher)
                return;

            invoice.voucher = Read(invoice);
        }
        public void Assign(List<Invoice> inv_lst)
        {
            if (inv_lst == null || inv_lst.Any(x => x.use_voucher) == false)
                return;

            // Lines for the whole list are fetched in one read and then matched to invoices by
            // invoice_id. An invoice with no matching line keeps whatever voucher value it already
            // had.
            var list_e = Read(inv_lst);
            foreach (Invoice inv in inv_lst.Where(x => x.use_voucher))
                if (list_e.Any(x => x.invoice_id == inv.id))
                    inv.voucher = list_e.Where(x => x.invoice_id == inv.id).ToList();
        }
        List<VoucherItemizedModel> Read(Invoice invoice)
        {
            List<VoucherItemizedEntity> lv_e = _voucherItemizedRepo.Select(x => x.invoice_id == invoice.id);
            var m = Reader(lv_e);

            return m;
        }
        VoucherItemizedModel Reader(VoucherItemizedEntity e)
        {
            VoucherItemizedModel m = new VoucherItemizedModel();
            m.InitInhertedProperties(e);
            // Each line makes its own voucher lookup by voucher_id, so an invoice with three lines
            // makes three calls.
            m.voucher = _voucherService.Read(m.voucher_id);
            return m;
        }
        List<VoucherItemizedModel> Reader(List<VoucherItemizedEntity> list_e)
        {
            List<VoucherItemizedModel> list_m = new List<VoucherItemizedModel>();
            // A null result from the repo gives an empty list, not null.
            if (list_e == null) return list_m;
            foreach (VoucherItemizedEntity e in list_e)
                list_m.Add(Reader(e));

            return list_m;
        }

        public void Repair(Invoice invoice)
        {
            if (!invoice.use_voucher) return;

            // An invoice flagged for vouchers but carrying none is switched off, so later steps
            // can rely on the flag.
            if (invoice.voucher == null || invoice.voucher.Count < 1)
            {
                invoice.use_voucher = false;
                return;
            }

            foreach (VoucherItemizedModel m in invoice.voucher)
                m.invoice_id = invoice.id;

            _voucherService.Assign(invoice.voucher);
        }
        public int Create(Invoice invoice)
        {
            if (!invoice.use_voucher)
                return 0;

            if (invoice.voucher == null) return 0;

            foreach (VoucherItemizedModel m in invoice.voucher)
            {
                // The id is cleared before Create, so each line is written as a new row, even if
                // the model came from an earlier read.
                m.id = 0;
                m.invoice_id = invoice.id;
                _voucherItemizedRepo.Create(m);
            }
            // Returns 1 once the lines are written and 0 when nothing was attempted. An empty list
            // still returns 1.
            return 1;

        }
     }
}
