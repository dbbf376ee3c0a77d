/*
 * Maps the table table. Each row sits in a section and has row, col, sizex and sizey placement
 * values, a TableStatus, and the invoice_id it currently holds.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Models;
using ServiceStack.DataAnnotations;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Entities
{
    [Alias("table")]
    public class TableEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int invoice_id { get; set; }
        public int section_id { get; set; }
        public string name { get; set; }
        public TableStatus status { get; set; }
        public int sizex { get; set; }
        public int sizey { get; set; }
        public int row { get; set; }
        public int col { get; set; }
        /// <summary>
        /// Three independent flags; nothing here stops more than one from being true at once.
        /// </summary>
        public bool is_take_out { get; set; }
        public bool is_preorder { get; set; }
        public bool is_sales_exclusive { get; set; }
        public string printer_id_order { get; set; }
        /// <summary>
        /// soup_base_type uses the same SoupBaseType enum as ItemEntity.soup_base_type.
        /// </summary>
        public int soup_base_quota { get; set; }
        public SoupBaseType soup_base_type { get; set; }
    }
}
