/*
 * Voucher itemized model linking an invoice line to its voucher, plus a voucher model and list
 * wrapper.
 */
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class VoucherItemizedModel : VoucherItemizedEntity
    {
        public VoucherModel voucher { get; set; }
        public VoucherItemizedModel()
        {
            voucher = new VoucherModel();
        }
        /// <summary>
        /// Copies the entity fields and shares the source's voucher reference; a null source
        /// throws, while the default constructor starts voucher as an empty model.
        /// </summary>
        public VoucherItemizedModel(VoucherItemizedModel m)
        {
            id = m.id;
            invoice_id = m.invoice_id;
            voucher_id = m.voucher_id;
            voucher = m.voucher;
            quantity = m.quantity;
            datetime_create = m.datetime_create;
            is_delete = m.is_delete;
        }
    }
    public class VoucherModel : VoucherEntity
    {
    }
    public class VoucherModels
    {
        public List<VoucherModel> voucher { get; set; }
    }
}
