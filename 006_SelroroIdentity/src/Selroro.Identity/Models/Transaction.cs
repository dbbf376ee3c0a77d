/*
 * Transaction row in the transactions table. Invoice and Config are dynamic and exist only in
 * memory. The text fields InvoiceJson and ConfigJson are stored, and JSON output omits them.
 */
using Selroro.Domain.Shared;
using ServiceStack.DataAnnotations;
using System;
using Newtonsoft.Json;

namespace Selroro.Identity.Models
{
    [Alias("transactions")]
    public class Transaction : ModelBase
    {
        [PrimaryKey, AutoIncrement] public int Id { get; set; }
        [Index] public int PrimaryLicenseId { get; set; }
        [Index] public int LicenseId { get; set; }
        [Index] public int InvoiceId { get; set; }
        [Index] public int UserId { get; set; }
        [Ignore] public dynamic Invoice { get; set; }
        public string Status { get; set; }
        [Ignore] public dynamic Config { get; set; }
        /// <summary>
        /// MaxText maps to the provider's largest text type; ConfigJson instead uses the literal
        /// column type MEDIUMTEXT.
        /// </summary>
        [StringLength(StringLengthAttribute.MaxText), JsonIgnore] public string InvoiceJson { get; set; }
        [CustomField("MEDIUMTEXT"), JsonIgnore] public string ConfigJson { get; set; }
        /// <summary>
        /// Defaults to the construction time in UTC unless set.
        /// </summary>
        public DateTime ClosedAt { get; set; } = DateTime.UtcNow;
        /// <summary>
        /// Each amount column has precision 65 and scale 2, so values keep two decimal places.
        /// </summary>
        [DecimalLength(65, 2)] public decimal AddCredit { get; set; }
        [DecimalLength(65, 2)] public decimal MinusCredit { get; set; }
        [DecimalLength(65, 2)] public decimal AddPoint { get; set; }
        [DecimalLength(65, 2)] public decimal MinusPoint { get; set; }
        [DecimalLength(65, 2)] public decimal GrandTotal { get; set; }
    }
}
