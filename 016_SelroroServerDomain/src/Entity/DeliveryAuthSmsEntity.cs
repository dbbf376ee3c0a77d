/*
 * Maps three delivery-side tables. Rows of auth_sms pair a phone number with an otp and a creation
 * timestamp. Point giveaway rows are keyed by customer_id, and order rows hold a customer's order
 * as a json string with a DeliveryStatus.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    /// <summary>
    /// Does not derive from EntityBase, unlike the other entities here.
    /// </summary>
    [Alias("auth_sms")]
    public class DeliveryAuthSmsEntity
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string phone_no { get; set; }
        public string otp { get; set; }
        public long timestamp { get; set; }

        /// <summary>
        /// Written out because declaring the two-argument constructor removes C#'s implicit
        /// parameterless one.
        /// </summary>
        public DeliveryAuthSmsEntity()
        {

        }

        public DeliveryAuthSmsEntity(string phone_no, string otp)
        {
            this.phone_no = phone_no;
            this.otp = otp;
            // Ticks counts 100-nanosecond units of local time since year 1, so two timestamps 30
            // seconds apart differ by 300,000,000.
            this.timestamp = DateTime.Now.Ticks;
        }
    }
    [Alias("customer_point_giveaway")]
    public class DeliveryCustomerPointGiveawayEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement, Alias("customer_point_giveaway_id")]
        public int id { get; set; }
        public int customer_id { get; set; }
        public bool register { get; set; }
        public DateTime datetime_create { get; set; }
    }
    [Alias("order")]
    public class DeliveryOrderEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int customer_id { get; set; }
        public string push_notification_id { get; set; }
        public string json { get; set; }
        public Models.DeliveryStatus status { get; set; }
        public int delivery_id { get; set; }
        public bool sync_fail { get; set; }
        public DateTime datetime_create { get; set; }
        /// <summary>
        /// An int count, stored per order.
        /// </summary>
        public int point_rewarded { get; set; }
    }
}
