/*
 * Describes a charge stored in the "charge" table, built from a payment source and an invoice.
 * Columns marked Ignore, namely ProviderSourceId, IsSucceeded and Errors, travel with the object
 * at runtime but are never persisted.
 */
using Newtonsoft.Json;
using Selroro.Domain.Shared;
using Selroro.Persistence.Shared;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Selroro.Payment.Models
{
    [Alias("charge")]
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    public class Charge : ModelBase
    {
        public Charge()
        { }
        
        /// <summary>
        /// Reads grand_total from the dynamic invoice at runtime, so a missing key or a value that
        /// cannot convert fails here. Currency is fixed to SGD, and UserId is copied from source
        /// rather than taken from the userId argument.
        /// </summary>
        public Charge(PaymentSource source, dynamic invoice, string orderRef, int userId)
        {
            Amount = (decimal)invoice["grand_total"];
            Currency = "SGD";
            Description = orderRef;
            ProviderAccountId = source.ProviderAccountId;
            ProviderSourceId = source.ProviderSourceId;
            UserId = source.UserId;
        }

        [AutoIncrement]
        [PrimaryKey]
        public int Id { get; set; }
        [Index]
        public int UserId { get; set; }
        [Index]
        public int TransactionId { get; set; }
        [Index]
        public string ProviderChargeId { get; set; }
        [Index]
        public string ProviderAccountId { get; set; }
        [Index]
        public int PaymentSourceId { get; set; }
        /// <summary>
        /// Copied from the payment source for use when charging. It is not stored in the table.
        /// </summary>
        [Ignore]
        public string ProviderSourceId { get; set; }
        public string Currency { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Stored with precision 65 and scale 2. ApplicationFeeAmount has no such attribute and
        /// uses the default decimal mapping.
        /// </summary>
        [DecimalLength(65, 2)]
        public decimal Amount { get; set; }
        public decimal ApplicationFeeAmount { get; set; }
        [Ignore]
        public bool IsSucceeded { get; set; }
        #region RUNTIME
        [Ignore]
        public List<string> Errors { get; set; }
        #endregion
    }
}
