/*
 * Persistence and API model for a merchant in the merchants table, holding location, contact,
 * server URL and opening-hours fields.
 */
using Selroro.Domain.Shared;
using ServiceStack.DataAnnotations;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Selroro.Identity.Models
{
    [Alias("merchants")]
    public class Merchant : ModelBase
    {
        /// <summary>
        /// Initializes Config and Errors so that neither is null on a new merchant.
        /// </summary>
        public Merchant() : base() { Config = new Dictionary<string, string>(); Errors = new List<string>(); }

        [AutoIncrement, PrimaryKey] public int Id { get; set; }
        [Index] public int LicenseId { get; set; }
        public int PrimaryLicenseId { get; set; }
        public string Guid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PictureUrl { get; set; }
        public bool IsJointMerchant { get; set; }
        /// <summary>
        /// Stored in the table but left out of JSON output.
        /// </summary>
        [JsonIgnore] public int JointMerchantId { get; set; }
        public string StripeClientId { get; set; }
        public string CloudServerUrl { get; set; }
        public string OnPremiseServerUrl { get; set; }
        /// <summary>
        /// Distance and DistanceValue are [Ignore], so they live only in memory; DistanceValue is
        /// also kept out of JSON.
        /// </summary>
        [Ignore] public string Distance { get; set; }
        [Ignore, JsonIgnore] public int DistanceValue { get; set; }
        public string Lat { get; set; }
        /// <summary>
        /// Longitude value; the Address constructor that takes a Merchant copies it into Lng.
        /// </summary>
        public string Lnt { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Postcode { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public bool IsOpen { get; set; }
        public string OpenTime { get; set; }
        public string CloseTime { get; set; }
        public Dictionary<string,string> Config { get; set; }
    }


}
