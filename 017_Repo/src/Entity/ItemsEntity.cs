/*
 * Maps a row of the items table. Column names come from the property names unchanged, so renaming
 * a property changes the column OrmLite reads and writes.
 */
using ServiceStack.DataAnnotations;
using System;

namespace Migrator.Entity
{
    [Alias("items")]
    public class ItemsEntity
    {
        public string codename { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string barcode { get; set; }
        public string type { get; set; }
        public string printer_id { get; set; }
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int category_id { get; set; }
        public int unit { get; set; }
        public int stock { get; set; }
        public int tax_rate { get; set; }
        public int is_print { get; set; }
        public int is_delete { get; set; }
        public decimal price { get; set; }
        public decimal cost { get; set; }
        /// <summary>
        /// discountable is the only Boolean column here; the other flags, is_print and is_delete,
        /// are stored as ints.
        /// </summary>
        public Boolean discountable { get; set; }
    }
}
