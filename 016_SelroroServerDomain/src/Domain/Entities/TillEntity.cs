/*
 * Maps the till table: an amount tied to a user, an operation_history row and an invoice, typed by
 * TillType, with a note and a datetime.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("till")]
    public class TillEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int user_id { get; set; }
        public int operation_history_id { get; set; }
        public int invoice_id { get; set; }
        public TillType type { get; set; }
        /// <summary>
        /// A bare int, while type uses the TillType enum, so any int can be stored here.
        /// </summary>
        public int status { get; set; }
        public decimal amount { get; set; }
        public string note { get; set; }
        public DateTime datetime { get; set; }
    }
}
