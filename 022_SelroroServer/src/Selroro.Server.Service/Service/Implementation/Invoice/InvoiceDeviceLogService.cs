/*
 * Builds a device log row from an invoice copy, holding its id, device id and action with the
 * current time, and writes it through its own repository instance.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using System;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public class InvoiceDeviceLogService
    {
        public void Create(Domain.Entities.Invoice invoice)
        {
        }

        private void CreateWorker(Domain.Entities.Invoice invoice)
        {
            // The log fields are read from a copy made with Invoice's copy constructor rather than
            // from the caller's object.
            var i = new Domain.Entities.Invoice(invoice);
            var repo = new InvoiceDeviceLogRepo();
            var log = new InvoiceDeviceLogEntity
            {
                invoice_id = i.id,
                device_id = i.device_id,
                invoice_action = i.action,
                datetime = DateTime.Now,
            };
          
            repo.Create(log);
        }
    }
}
