/*
 * Looks up the signature for an invoice by taking the first non-deleted row whose invoice_id
 * matches, or the default when there is none.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using ServiceStack.OrmLite;

namespace Selroro.Server.Persistence.Implementation
{
    public class InvoiceSignatureRepo : RepoBase<InvoiceSignatureEntity>
    {

        public InvoiceSignatureEntity Read(Invoice model)
        {
            List<InvoiceSignatureEntity> list;
            using (var db = DbConnection().Open())
            {
                list = db.Select<InvoiceSignatureEntity>($"invoice_id = {model.id} AND is_delete = 0");
            }

            // When several live rows match, the query has no ORDER BY, so the database's row order
            // decides which one comes first.
            return list.FirstOrDefault();
        }

        public InvoiceSignatureRepo() : base(true) { }

    }
}
