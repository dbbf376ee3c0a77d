/*
 * Maps operation_history: a user's open and close times, a declared amount and a recorded amount
 * kept side by side, and an OperationStatus.
 */
using ServiceStack.DataAnnotations;
using System;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Status;

namespace Selroro.Server.Domain.Entities
{
    [Alias("operation_history")]
    public class OperationHistoryEntity : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public int user_id { get; set; }
        public DateTime open_datetime { get; set; }
        public DateTime close_datetime { get; set; }
        public decimal amount_declare { get; set; }
        public decimal amount_record{ get; set; }
        public OperationStatus status { get; set; }
    }
}
