/*
 * Reads every non-deleted payment row that belongs to one invoice.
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
    public class PaymentRepo : RepoBase<PaymentEntity>
    {
   
        public List<PaymentEntity> Read(Invoice invoice)
        {
            List<PaymentEntity> list;
            using (var db = DbConnection().Open())
            {
                // Returns the full list, which is empty when the invoice has no live payments. The
                // connection closes before the list is returned.
                list = db.Select<PaymentEntity>($"invoice_id = {invoice.id} AND is_delete = 0");
            }

            return list;
        }

        public PaymentRepo() : base(true) { }
  
    }
}
