/*
 * Reads delivery records whose status is anything other than 4, with an optional filter on the
 * deleted flag.
 */
using System.Collections.Generic;
using System.Data;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Sentry;

namespace Selroro.Server.Persistence.Implementation
{
    public class InvoiceDeliveryRepo : RepoBase<InvoiceDeliveryEntity>
    {
        public InvoiceDeliveryRepo() : base(true)
        {
        }

        public List<InvoiceDeliveryEntity> ReadIncompleteDeliveryOrder(bool all = false, bool is_delete = false)
        {
            var result = new List<InvoiceDeliveryEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                // With all set, is_delete is ignored and deleted rows are returned too; otherwise
                // is_delete, formatted as True or False, keeps only rows with that flag.
                if (all)
                {
                    result.AddRange(conn.Select<InvoiceDeliveryEntity>("status != 4"));
                }
                else
                {
                    result.AddRange(conn.Select<InvoiceDeliveryEntity>($"status != 4 AND is_delete = {is_delete}"));
                }
            }

            return result;
        }
    }

}
