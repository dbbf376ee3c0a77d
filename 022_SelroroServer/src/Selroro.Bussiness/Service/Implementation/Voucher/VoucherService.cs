/*
 * Reads vouchers from the voucher repository as models and attaches them to itemized voucher rows.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Voucher
{
    public class VoucherService
    {
        readonly VoucherRepo _voucherRepo;

        public VoucherService(VoucherRepo voucherRepo)
        {
            _voucherRepo = voucherRepo;
        }

        public VoucherModels Read()
        {
            var m = new VoucherModels();
            // The list read leaves out soft-deleted vouchers.
            m.voucher = _voucherRepo.Select(x => !x.is_delete).Select(Reader).ToList();

            return m;
        }

        public VoucherModel Read(int id)
        {
            // Unlike the list read, this one does not filter on is_delete, so a deleted voucher is
            // still found by id; it returns null when the id is absent.
            var e = _voucherRepo.Select(x => x.id == id).FirstOrDefault();
            if (e == null) return null;

            return Reader(e);
        }

        VoucherModel Reader(VoucherEntity e)
        {
            var m = new VoucherModel();
            m.InitInhertedProperties(e);

            return m;
        }

        /// <summary>
        /// Assign the voucher to each itemized voucher of an invoice.
        /// </summary>
        /// <param name="list_m"></param>
        public void Assign(List<VoucherItemizedModel> list_m)
        {
            // Each row costs one repository query by voucher_id, and a row whose voucher is
            // missing gets null.
            foreach (VoucherItemizedModel m in list_m)
                m.voucher = Read(m.voucher_id);
        }
    }
}
