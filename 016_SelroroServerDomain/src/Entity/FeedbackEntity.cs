/*
 * Maps feedback rows, which hold integer scores for service, food, efficiency and delivery with a
 * comment for an invoice_id and customer_id. It also maps feedback_itemized rows, which point back
 * through feedback_id and mark an item.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("feedback")]
    public class FeedbackEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int customer_id { get; set; }
        public int invoice_id { get; set; }
        public int service { get; set; }
        public int food { get; set; }
        public int efficiency { get; set; }
        public int delivery { get; set; }
        public string comment { get; set; }
        public DateTime datetime_create { get; set; }
    }

    [Alias("feedback_itemized")]
    public class FeedbackItemizedEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int item_id { get; set; }
        public int feedback_id { get; set; }
        /// <summary>
        /// Like and dislike are separate columns, so both or neither may be true on one row.
        /// </summary>
        public bool like { get; set; }
        public bool dislike { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
