/*
 * Describes a stored payment source in the "payment_source" table. JsonIgnore keeps owner and
 * provider-account details out of JSON, and Ignore keeps runtime-only input out of the table.
 */
using Newtonsoft.Json;
using Selroro.Domain.Shared;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Payment.Models
{
    [Alias("payment_source")]
    [Serializable()]
    public class PaymentSource : ModelBase
    {
        [AutoIncrement]
        [PrimaryKey]
        public int Id { get; set; }
        [Index]
        [JsonIgnore]
        public int UserId { get; set; }
        [JsonIgnore]
        public string DisplayName { get; set; }
        [Index]
        public string PaymentMethodCode { get; set; }
        [Index]
        [JsonIgnore]
        public string ProviderAccountId { get; set; }
        [Index]
        public string ProviderSourceId { get; set; }
        /// <summary>
        /// Carries the incoming token at runtime. It is never written to the table.
        /// </summary>
        [Ignore]
        public string Token { get; set; }
        [Ignore]
        [JsonIgnore]
        public string PhoneNumbner { get; set; }
        public long ExpMonth { get; set; }
        public long ExpYear { get; set; }
        public string Last4 { get; set; }
        /// <summary>
        /// ORM inserts and updates skip this column, so it changes only through
        /// PaymentSourceRepo.SetDefaultAsync.
        /// </summary>
        [IgnoreOnUpdate]
        [IgnoreOnInsert]
        public Boolean IsDefault { get; set; }
    }
}
