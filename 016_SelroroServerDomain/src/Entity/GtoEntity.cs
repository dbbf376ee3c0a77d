/*
 * Maps the GTO table, each row holding a datetime and an upload flag.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("GTO")]
    public class GtoEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public DateTime datetime { get; set; }
        public bool upload { get; set; }
    }
}
