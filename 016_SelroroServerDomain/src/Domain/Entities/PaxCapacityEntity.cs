/*
 * Maps pax_capacity, whose key column is pax_capacity_id. A row names a range from
 * min_pax_capacity to max_pax_capacity with a prefix; QueueEntity refers to it through
 * pax_capacity_id.
 */
using System;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Alias("pax_capacity")]
    public class PaxCapacityEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("pax_capacity_id")]
        public int id { get; set; }
        public int min_pax_capacity { get; set; }
        public int max_pax_capacity { get; set; }
        public string prefix { get; set; }
        public string name { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
