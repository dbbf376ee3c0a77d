/*
 * Common base for invoice item rows. It holds the auto-increment key, the invoice line link,
 * kitchen status, timestamps and applied rule ids. ServiceStack OrmLite attributes control which
 * columns are written on insert and on update.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Response;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class InvoiceItemizedBase : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        /// <summary>
        /// Written on insert, never overwritten by updates.
        /// </summary>
        [Obsolete("This property is obsolete.")]
        [IgnoreOnUpdate]
        public string guid { get; set; }

        /// <summary>
        /// Indexed so items can be looked up by their invoice line.
        /// </summary>
        [Index()]
        public int invoice_line_id { get; set; }

        /// <summary>
        /// Never written through insert or update, so its value here only comes from reads.
        /// </summary>
        [IgnoreOnUpdate]
        [IgnoreOnInsert]
        public KitchenItemStatus status { get; set; }

        /// <summary>
        /// Not mapped to a column; it carries the requested action in memory only.
        /// </summary>
        [Ignore]
        public ActionCode action { get; set; }

        /// <summary>
        /// created_at is written on insert and kept on update, while updated_at is skipped on
        /// insert and written on update.
        /// </summary>
        [IgnoreOnUpdate]
        public DateTime created_at { get; set; }

        [IgnoreOnInsert]
        public DateTime updated_at { get; set; }
        /// <summary>
        /// Starts as an empty list on every instance, including those built by copy constructors,
        /// because field initializers always run.
        /// </summary>
        public List<int> applied_rules { get; set; } = new List<int>();
    }
}
