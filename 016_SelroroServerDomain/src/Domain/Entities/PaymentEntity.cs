/*
 * Maps the payment table: one tender against an invoice, with tender and change amounts in two
 * forms each. The payment method is stored only by id.
 */
using System;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Alias("payment")]
    public class PaymentEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        /// <summary>
        /// Indexed for lookups by invoice. The index is not unique, so one invoice can have several
        /// payment rows.
        /// </summary>
        [Index]
        public int invoice_id { get; set; }
        public decimal tender_amount { get; set; }
        public decimal tender_amount_alt { get; set; }
        public decimal change_amount { get; set; }
        public decimal change_amount_alt { get; set; }
        public int payment_method_id { get; set; }

        /// <summary>
        /// Not a column: OrmLite never saves or loads it, and it stays null unless code fills it.
        /// </summary>
        [Ignore]
        public string payment_method_code { get; set; }

        public string note { get; set; }
        public string custom { get; set; }

        /// <summary>
        /// created_at is written only by inserts and updated_at only by updates. On a new row,
        /// updated_at is left to the table's own default.
        /// </summary>
        [IgnoreOnUpdate]
        public DateTime created_at { get; set; }
        [IgnoreOnInsert]
        public DateTime updated_at { get; set; }
    }
}
