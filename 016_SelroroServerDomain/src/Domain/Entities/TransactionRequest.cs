/*
 * Maps transaction_request, using Alias to give PascalCase properties lower-case column names. It
 * has no EntityBase, so there is no store_id.
 */
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Alias("transaction_request")]
    public class TransactionRequest
    {
        [Alias("id")]
        [AutoIncrement]
        [PrimaryKey]
        public int Id { get; set; }

        [Alias("invoice_id")]
        public int InvoiceId { get; set; }

        [Alias("json")]
        public string Json { get; set; }
    }
}
