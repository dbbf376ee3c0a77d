/*
 * Customer group row mapped to table customer_group, keyed by column customer_group_id. It holds
 * extra rebate and point rates and a minimum spending, all defaulting to zero.
 */
using ServiceStack.DataAnnotations;
using System;
using System.Transactions;
using Selroro.Server.Domain.Abstract;

namespace Selroro.Server.Domain.Models
{
    [Alias("customer_group")]
    public class CustomerGroup : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("customer_group_id")]
        public int id { get; set; }
        public string name { get; set; }
        public decimal additional_rebate_rate { get; set; } = 0;
        public decimal additional_point_rate { get; set; } = 0;
        public decimal min_spending { get; set; } = 0;
        public DateTime datetime_create { get; set; }
        public DateTime datetime_update { get; set; }
        public long timestamp_update { get; set; }

        /// <summary>
        /// Stamps creation and update with the same local time, so a fresh group has equal
        /// timestamps; timestamp_update is left at 0.
        /// </summary>
        public CustomerGroup() {
            datetime_create = datetime_update = DateTime.Now;
        }
    }
}
