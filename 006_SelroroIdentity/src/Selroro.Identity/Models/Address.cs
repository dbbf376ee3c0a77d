/*
 * Address entity in the addresses table, serialized with snake_case names through DataContract.
 * One constructor builds an address from a merchant's location and contact fields.
 */
using Selroro.Domain.Shared;
using ServiceStack.DataAnnotations;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Selroro.Identity.Models
{
    [Serializable]
    [DataContract()]
    [Alias("addresses")]
    public class Address : ModelBase
    {
        public Address() : base() { }
        /// <summary>
        /// Maps Lnt to Lng, ContactName to Name and ContactNumber to PhoneNumber; Id, UserId, Note,
        /// Salute and IsDefault keep their defaults.
        /// </summary>
        public Address(Merchant merchant) {
            Address1 = merchant.Address1;
            Address2 = merchant.Address2;
            Lat = merchant.Lat;
            Lng = merchant.Lnt;
            Postcode = merchant.Postcode;
            Name = merchant.ContactName;
            PhoneNumber = merchant.ContactNumber;
        }
        [PrimaryKey, AutoIncrement, DataMember(Name = "id")] public int Id { get; set; }
        [DataMember(Name = "user_id"), Index] public int UserId { get; set; }
        [DataMember(Name = "address1")] public string Address1 { get; set; }
        [DataMember(Name = "address2")] public string Address2 { get; set; }
        [DataMember(Name = "postcode")] public string Postcode { get; set; }
        [DataMember(Name = "lat")] public string Lat { get; set; }
        [DataMember(Name = "lng")] public string Lng { get; set; }
        [DataMember(Name = "note")] public string Note { get; set; }
        /// <summary>
        /// OrmLite leaves this column out of inserts and updates, so saving an Address never
        /// changes the stored default flag.
        /// </summary>
        [DataMember(Name = "is_default"), IgnoreOnInsert, IgnoreOnUpdate] public bool IsDefault { get; set; }
        [DataMember(Name = "name")] public string Name { get; set; }
        [DataMember(Name = "salute")] public string Salute { get; set; }
        /// <summary>
        /// Carries both a DataMember name and a Newtonsoft JsonProperty, with the same snake_case
        /// name.
        /// </summary>
        [DataMember(Name = "phone_number")]
        [JsonProperty("phone_number")] public string PhoneNumber { get; set; }
    }
}
