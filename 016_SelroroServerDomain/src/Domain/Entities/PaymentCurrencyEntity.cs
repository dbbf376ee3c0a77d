/*
 * Maps payment_currency, whose key column is payment_currency_id. A row holds a currency's symbol,
 * code, name, decimal places, rounding step and conversion rate.
 */
using System;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("payment_currency")]
    public class PaymentCurrencyEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("payment_currency_id")]
        public int id { get; set; }
        public string symbol { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public int decimal_place { get; set; }
        public decimal rounding { get; set; }
        public decimal conversion_rate { get; set; }
        public DateTime datetime { get; set; }
        /// <summary>
        /// A flag per row, so uniqueness of the default currency is not enforced by this class.
        /// </summary>
        public bool is_default { get; set; }
    }
}
