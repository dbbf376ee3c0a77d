/*
 * Maps rows of the category table, carrying two separate ordering numbers, sequence and
 * sequence_printing, along with description text, an internality flag and an is_soup_base flag.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("category")]
    public class CategoryEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string name { get; set; }
        public string alias { get; set; }
        public string description { get; set; }
        public bool internality { get; set; }
        public int sequence { get; set; }
        public int sequence_printing { get; set; }
        public bool is_soup_base { get; set; }
    }
}
