/*
 * Maps package_item, linking an item to a package through package_id. Its decimal quantity lets a
 * package line hold fractional amounts.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("package_item")]
    public class PackageItemEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int item_id {get;set;}
        public int package_id {get;set;}
        public decimal quantity { get; set; }
    }
}
