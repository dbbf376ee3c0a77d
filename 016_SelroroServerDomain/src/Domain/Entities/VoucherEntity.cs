/*
 * Maps voucher, whose key column is voucher_id: a discount amount and a creation time, referenced
 * by VoucherItemizedEntity through voucher_id.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("voucher")]
    public class VoucherEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("voucher_id")]
        public int id { get; set; }
        public decimal discount_amount { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
