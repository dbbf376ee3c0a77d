/*
 * Maps tag, whose key column is tag_id: a tag name paired with a model string and a creation time.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("tag")]
    public class TagEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("tag_id")]
        public int id { get; set; }
        public string name { get; set; }
        public string model { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
