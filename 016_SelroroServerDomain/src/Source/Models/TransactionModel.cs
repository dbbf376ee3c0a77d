/*
 * Transaction request naming invoices by an id list with an applying type, tag values, an action
 * and an error.
 */
using Selroro.Interfaces;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class TransactionModel
    {
        public ApplyingType invoice_applying_type { get; set; }
        public int with_tag { get; set; }
        public List<int> invoice_id_list { get; set; }
        public int to_tag { get; set; }
        public ActionCode action { get; set; }
        public ErrorModel error { get; set; }
    }
}
