/*
 * Adds floor-plan values to the table row that OrmLite keeps out of its columns because they are
 * marked [Ignore]: position and size (x, y, cols, rows), guest counts, and the open invoice's
 * user, time, total, reference and printers, plus the reservation.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    /// <summary>A table with what the floor plan shows of its open invoice and reservation.</summary>
    public class TableModel : TableEntity
    {
        [Ignore]
        public int x { get; set; }
        [Ignore]
        public int y { get; set; }
        [Ignore]
        public int cols { get; set; }
        [Ignore]
        public int rows { get; set; }
        [Ignore]
        public int pax { get; set; }
        [Ignore]
        public int child_pax { get; set; }
        [Ignore]
        public int user_id { get; set; }
        [Ignore]
        public int time { get; set; }
        [Ignore]
        public decimal total { get; set; }
        [Ignore]
        public string invoice_ref_id { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so it reads DateTime.MinValue when nothing sets it.
        /// </summary>
        [Ignore]
        public DateTime invoice_created_at { get; set; }
        /// <summary>
        /// Null until it is assigned, because the model declares no initializer.
        /// </summary>
        [Ignore]
        public List<int> printer_id_order_list { get; set; }
        [Ignore]
        public TableReservationModel reservation { get; set; }
    }
}
