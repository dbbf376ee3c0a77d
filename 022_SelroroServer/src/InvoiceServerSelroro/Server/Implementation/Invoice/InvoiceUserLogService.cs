/*
 * Keeps a log of which user acted on an invoice, and sets an invoice's user_id to the user from
 * its newest log entry. Create writes the entry on a new background thread. Assign reads the log
 * entries synchronously.
 */
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.User;
using System;
using System.Linq;
using System.Threading;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public class InvoiceUserLogService
    {
        private InvoiceUserLogRepo _invoiceUserLogRepo;
        private UserService _userService;

        public InvoiceUserLogService(
            InvoiceUserLogRepo invoiceUserLogRepo,
            UserService userService
        )
        {
            _invoiceUserLogRepo = invoiceUserLogRepo;
            _userService = userService;
        }

        public void Create(Selroro.Server.Domain.Entities.Invoice invoice)
        {
            if (invoice.user_id <= 0)
                return;

            // Create returns at once, so the caller never sees the write or any exception from it;
            // the thread reads the same invoice object later, so changes made to it after this
            // call may end up in the entry.
            Thread workerThread = new Thread(() => CreateWorker(invoice));
            workerThread.Start();
        }

        public void CreateWorker(Selroro.Server.Domain.Entities.Invoice invoice)
        {
            // Checks again for user 0 and also checks that the user exists before writing.
            if (invoice.user_id == 0 || !_userService.Exist(invoice.user_id, false))
                return;

            // The worker uses a repository instance of its own rather than the shared field.
            InvoiceUserLogRepo invoiceUserLogRepo = new InvoiceUserLogRepo();
            Domain.Entities.InvoiceUserLogEntity entity = new Domain.Entities.InvoiceUserLogEntity();
            entity.invoice_id = invoice.id;
            entity.user_id = invoice.user_id;
            entity.invoice_action = invoice.action;
            entity.datetime = DateTime.Now;

            invoiceUserLogRepo.Create(entity);
        }

        public void Assign(Selroro.Server.Domain.Entities.Invoice invoice)
        {
            // Newest entries first; with no entries user_id is set to 0.
            var result = _invoiceUserLogRepo.Read(invoice)
                .OrderByDescending(x => x.datetime);

            var user_id = 0;
            if(result.Count() < 1)
            {
                invoice.user_id = user_id;
                return;
            }

            // find the most recent user that edit on this invoice
            user_id = result.FirstOrDefault().user_id;
            invoice.user_id = user_id;
        }
    }
}
