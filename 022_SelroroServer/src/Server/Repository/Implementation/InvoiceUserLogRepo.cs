/*
 * Lists the user log rows for one invoice by passing an invoice_id filter to RepoBase's Read.
 */
using System.Collections.Generic;
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using ServiceStack.OrmLite;

namespace Selroro.Server.Persistence.Implementation
{
    public class InvoiceUserLogRepo : RepoBase<InvoiceUserLogEntity>
    {
        

        public List<InvoiceUserLogEntity> Read(Invoice invoice)
        {

            // Unlike the payment and signature lookups, this filter adds no is_delete condition of
            // its own.
            var response = base.Read($"invoice_id = {invoice.id}");

            return response;
        }

        public InvoiceUserLogRepo() : base(true) { }
        
    }
}
