/*
 * Maps rows of customer_address. Several rows can share one indexed customer_id, with is_default
 * as a flag on each. Coordinates lat and lng are stored as strings rather than numbers.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("customer_address")]
    public class CustomerAddressEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        [Index]
        public int customer_id { get; set; }
        public string name { get; set; }
        public string phone_no { get; set; }
        public string address_1 { get; set; }
        public string address_2 { get; set; }
        public string lat { get; set; }
        public string lng { get; set; }
        public string postcode { get; set; }
        public string delivery_instruction { get; set; }
        public bool is_default { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
