/*
 * Maps a payment method to the "payment" table and to snake_case JSON names. It does not derive
 * from ModelBase, unlike Charge and PaymentSource. Every field, including ApiId and ApiKey, is
 * serialized.
 */
using Newtonsoft.Json;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Payment.Models
{
    /// <summary>
    /// The table name differs from the class name, so queries must use "payment".
    /// </summary>
    [Alias("payment")]
    public class PaymentMethod
    {
        [AutoIncrement]
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }
        /// <summary>
        /// PaymentMethodCode is the key that PaymentFactory passes to each provider's
        /// IsPaymentSupported.
        /// </summary>
        [JsonProperty("currency_code")]
        public string CurrencyCode { get; set; }
        [JsonProperty("payment_method_code")]
        public string PaymentMethodCode { get; set; }
        [JsonProperty("codename")]
        public string Codename { get; set; }
        [JsonProperty("name_abbrev")]
        public string NameAbbrev { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("enable_drawer")]
        public bool EnableDrawer { get; set; }
        [JsonProperty("enable_receipt")]
        public bool EnableReceipt { get; set; }
        [JsonProperty("image_url")]
        public string ImageUrl { get; set; }
        [JsonProperty("is_cash")]
        public bool IsCash { get; set; }
        [JsonProperty("is_integrated")]
        public bool IsIntegrated { get; set; }
        [JsonProperty("is_disabled")]
        public bool IsDisabled { get; set; }
        [JsonProperty("type")]
        public int Type { get; set; }
        [JsonProperty("api_id")]
        public string ApiId { get; set; }
        [JsonProperty("api_key")]
        public string ApiKey { get; set; }
        /// <summary>
        /// Timestamps are kept as plain strings, and nothing here parses or fills them.
        /// </summary>
        [JsonProperty("timestamp_create")]
        public string TimestampCreate { get; set; }
        [JsonProperty("timestamp_update")]
        public string TimestampUpdate { get; set; }
        [JsonProperty("is_delete")]
        public bool IsDelete { get; set; }
    }
}
