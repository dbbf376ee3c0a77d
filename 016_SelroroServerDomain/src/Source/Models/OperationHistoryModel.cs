/*
 * Extends the operation history entity with till, user and device fields, and wraps an array of
 * them.
 */
using ServiceStack.DataAnnotations;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;

namespace Selroro.Server.Domain.Models
{
    public class OperationHistoryModel : OperationHistoryEntity
    {
        /// <summary>
        /// Ignore keeps amount and action out of the OrmLite table mapping; TillModel reads amount
        /// when building an initial deposit.
        /// </summary>
        [Ignore] public decimal amount { get; set; }
        [Ignore] public ActionCodeBase action { get; set; }

        public TillModel[] till { get; set; }
        public UserModel user { get; set; }

        public int device_id { get; set; }
    }
    public class OperationHistoryModels
    {
        public OperationHistoryModel[] operation { get; set; }
    }
}
