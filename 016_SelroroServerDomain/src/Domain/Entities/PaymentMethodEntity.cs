/*
 * Maps payment_method: display data, currency links, drawer and receipt switches, integration
 * fields and flags. datetime_create is fixed at insert.
 */
using System;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("payment_method")]
    public class PaymentMethodEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int sequence { get; set; }
        /// <summary>
        /// Links to PaymentCurrencyEntity by id, while currency_code keeps the code as text on the
        /// same row.
        /// </summary>
        public int payment_currency_id { get; set; }
        public string currency_code { get; set; }
        public string payment_method_code { get; set; }
        public string codename { get; set; }
        public string name_abbrev { get; set; }
        public string name { get; set; }
        public bool enable_drawer { get; set; }
        public bool enable_receipt { get; set; }
        public string image_url { get; set; }
        public bool is_cash { get; set; }
        public bool is_integrated { get; set; }
        public bool is_generated { get; set; }

        /// <summary>
        /// The schema default of 1 applies only to rows inserted without this column. An object
        /// built in code still starts with false.
        /// </summary>
        [Default(1)]
        public bool is_disabled { get; set; }
        public int type { get; set; }
        public string api_id { get; set; }
        public string api_key { get; set; }
        /// <summary>
        /// Written on insert only; later updates leave the stored creation time unchanged.
        /// </summary>
        [IgnoreOnUpdate]
        public DateTime datetime_create { get; set; }

        public long timestamp_update { get; set; }
        public bool is_sales_exclusive { get; set; }
    }
}
