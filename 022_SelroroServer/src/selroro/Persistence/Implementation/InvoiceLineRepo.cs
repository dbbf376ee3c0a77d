/*
 * Saves invoice lines while keeping their discount list off the object during the save.
 */
using System.Collections.Generic;
using System.Data;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Sentry;
using Selroro.Server.Extensions;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Persistence.Implementation
{
    public class InvoiceLineRepo : RepoBase<InvoiceLine>
    {
        public InvoiceLineRepo() : base(true)
        {
        }

        public bool Save(InvoiceLine line, bool isPaymentOrVoid = false)
        {
            bool result = false;
            List<InvoiceLineDiscount> cl_list = null;

            // For ordinary saves that carry discounts, the list is cloned and cleared so conn.Save
            // runs with discount_list null; payment or void saves keep the list on the line.
            if (!isPaymentOrVoid && line.discount_list != null && line.discount_list.Count > 0)
            {
                cl_list = line.discount_list.Clone();
                line.discount_list = null;
            }

            using (IDbConnection conn = base.DbConnection().Open())
            {
                result = conn.Save(line);
                // The clone is put back after the save; if conn.Save throws, this step is skipped
                // and line.discount_list stays null.
                if(!isPaymentOrVoid && cl_list != null)
                {
                    line.discount_list = cl_list;
                }

                return result;
            }
            
        }
    }
}
