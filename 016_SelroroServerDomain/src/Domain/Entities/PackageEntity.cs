/*
 * Maps the package table, tying a package to an item_id with its own price. PackageItemEntity rows
 * point back to it through package_id.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("package")]
    public class PackageEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int item_id {get;set;}
        public decimal price { get; set; }
    }
}
