/*
 * Maps the printer table: a printer bound to a terminal, with its PrinterType, names, ZPL flag,
 * template file, backup printer id and the sections it serves.
 */
using System;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Entities
{
    [Alias("printer")]
    public class PrinterEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        /// <summary>
        /// Indexed so the printers of one terminal can be looked up by terminal_id.
        /// </summary>
        [Index]
        public int terminal_id { get; set; }
        public PrinterType type { get; set; }
        public string name { get; set; }
        public string printer_name { get; set; }
        /// <summary>
        /// Starts empty, and OrmLite keeps the whole list serialized in one column rather than in a
        /// join table.
        /// </summary>
        public List<int> section_ids { get; set; } = new List<int>();
        public bool is_zpl { get; set; }
        public string template_filename { get; set; }
        public int backup_printer_id { get; set; }
    }
}
