/*
 * Maps the customer table and the tables that record a customer's point movements, purchases and
 * spends. Purchase history and spend history rows carry customer_id and invoice_id, and each has
 * an itemized table holding item_id and quantity. Spend history also carries customer_purchase_id.
 * Point transactions can point at an invoice or at a coupon_purchase_itemized row, and most link
 * columns carry Index so that lookups by customer, invoice or item can use a database index.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("customer")]
    public class CustomerEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int customer_group_id { get; set; }
        public string customer_group_name { get; set; }
        public string ref_id { get; set; }
        public string wechat_id { get; set; }
        public string wechat_pic_url { get; set; }
        public string facebook_id { get; set; }
        public string facebook_pic_url { get; set; }
        public string stripe_customer_id { get; set; }
        public string push_notification_id { get; set; }
        public string dob { get; set; }
        public string password { get; set; }
        [Index]
        public string name { get; set; }
        public string ic { get; set; }
        public int type { get; set; }
        [Index]
        public string phone_country_code { get; set; }
        [Index]
        public string phone_no { get; set; }
        public string email { get; set; }
        public string address { get; set; }
        public string postcode { get; set; }
        /// <summary>
        /// Excluded from both the INSERT and the UPDATE generated from this class, so saving a
        /// CustomerEntity never writes point or balance; the values it holds are only what was read
        /// from the table.
        /// </summary>
        [IgnoreOnUpdate, IgnoreOnInsert]
        public int point { get; set; }
        [IgnoreOnUpdate, IgnoreOnInsert]
        public decimal balance { get; set; }
        /// <summary>
        /// Written at insert, then kept unchanged by every generated update.
        /// </summary>
        [IgnoreOnUpdate]
        public DateTime issue_date { get; set; }
        /// <summary>
        /// Default(1) is the schema default for the column; a new C# object still starts with
        /// false.
        /// </summary>
        [Default(1)]
        public bool is_subscribed { get; set; }
        public bool is_expiry { get; set; }
        public string note { get; set; }
        public string lang_preferred { get; set; }
        public decimal transaction_total { get; set; }
        public int transaction_time { get; set; }
    }

    [Alias("customer_point_transaction")]
    public class CustomerPointTransactionEntity : EntityBase
    {
        /// <summary>
        /// Stored in the customer_point_transaction_id column.
        /// </summary>
        [PrimaryKey, AutoIncrement, Alias("customer_point_transaction_id")]
        public int id { get; set; }
        [Index]
        public int invoice_id { get; set; }
        [Index]
        public int coupon_purchase_itemized_id { get; set; }
        [Index]
        public int customer_id { get; set; }
        /// <summary>
        /// TransactionType comes from the Types namespace, unlike the Interfaces types used
        /// elsewhere in this file.
        /// </summary>
        public Types.TransactionType type { get; set; }
        /// <summary>
        /// Held as a decimal, while CustomerEntity.point is an int.
        /// </summary>
        public decimal point { get; set; }
        public long timestamp_update { get; set; }
        [IgnoreOnUpdate]
        public DateTime datetime_create { get; set; }
    }

    [Alias("customer_purchase_history")]
    public class CustomerPurchaseHistoryEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        [Index]
        public int customer_id { get; set; }
        [Index]
        public int invoice_id { get; set; }
        public DateTime datetime { get; set; }
    }

    /// <summary>
    /// The table name comes from the alias customer_purchase_itemized, not from the class name.
    /// </summary>
    [Alias("customer_purchase_itemized")]
    public class CustomerPurchaseHistoryItemizedEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        [Index]
        public int customer_purchase_id { get; set; }
        [Index]
        public int item_id { get; set; }
        public decimal quantity { get; set; }
    }

    [Alias("customer_spend_history")]
    public class CustomerSpendHistoryEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        [Index]
        public int customer_purchase_id { get; set; }
        [Index]
        public int customer_id { get; set; }
        [Index]
        public int invoice_id { get; set; }
        public DateTime datetime { get; set; }
    }

    [Alias("customer_spend_itemized")]
    public class CustomerSpendIHistoryItemizedEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        /// <summary>
        /// This is the only link column in these history tables that has no index.
        /// </summary>
        public int customer_spend_id { get; set; }
        [Index]
        public int item_id { get; set; }
        public decimal quantity { get; set; }
    }
}
