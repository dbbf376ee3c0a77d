/*
 * Maps table_reservation: a booking of one table with a deposit paid through payment_method_id, a
 * note, and a TableReservationStatus.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("table_reservation")]
    public class TableReservationEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int payment_method_id {get;set;}
        public int table_id { get; set; }
        public decimal deposit { get; set; }
        public string note { get; set; }
        public TableReservationStatus status { get; set; }
        public DateTime datetime_create { get; set; }
        /// <summary>
        /// The appointment time is kept apart from datetime_create, so a booking can be made ahead
        /// of its slot.
        /// </summary>
        public DateTime datetime_appt { get; set; }
    }
}
