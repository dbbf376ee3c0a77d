/*
 * Maps voucher_itemized, whose key column is voucher_itemized_id: a voucher applied to an invoice
 * with a decimal quantity and a creation time. One invoice can hold several such rows.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("voucher_itemized")]
    public class VoucherItemizedEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("voucher_itemized_id")]
        public int id { get; set; }
        public int invoice_id { get; set; }
        public int voucher_id { get; set; }
        public decimal quantity { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
