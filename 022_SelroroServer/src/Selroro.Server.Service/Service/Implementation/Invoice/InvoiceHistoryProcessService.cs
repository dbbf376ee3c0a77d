/*
 * Handles history actions by reprinting slips through the kitchen service, using the invoice
 * snapshot stored in the history record. Process picks the handler from the model's action. Each
 * handler checks the record exists, reads it, and passes the deserialized invoice to a freshly
 * initialized kitchen processor. The result is 1 when a reprint was sent and 0 otherwise.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Kitchen;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public class InvoiceHistoryProcessService
    {
        #region Attributes

        private readonly InvoiceHistoryService _invoiceHistoryService;
        private readonly KitchenService _kitchenService;

        #endregion

        #region Constructors

        public InvoiceHistoryProcessService(InvoiceHistoryService invoiceHistoryService, KitchenService kitchenService)
        {
            _invoiceHistoryService = invoiceHistoryService;
            _kitchenService = kitchenService;
        }

        #endregion

        #region Funtions

        /// <summary>
        /// Any action other than the three reprint actions returns 0. The int results come back
        /// boxed as object.
        /// </summary>
        public object Process(InvoiceHistoryModel m)
        {
            switch (m.action)
            {
                case InvoiceHistoryAction.ReprintKitchenSlip:
                    return this.ReprintKitchenSlip(m);
                case InvoiceHistoryAction.ReprintOrderSlip:
                    return this.ReprintOrderSlip(m);
                case InvoiceHistoryAction.ReprintAll:
                    return this.ReprintAll(m);
            }
            return 0;
        }

        private int ReprintKitchenSlip(InvoiceHistoryModel m)
        {
            // Exist is called with its second argument true before reading, so a missing record
            // returns 0 instead of reading.
            if (_invoiceHistoryService.Exist(m.id, true))
            {
                var his = _invoiceHistoryService.Read(m.id);
                // The three reprint handlers differ only in the last two flags: false/true here,
                // true/false for the order slip, and true/true for all.
                _kitchenService.Initialize().Process(his.invoice, true, false, true);
                return 1;
            }
            return 0;
        }

        private int ReprintOrderSlip(InvoiceHistoryModel m)
        {
            if (_invoiceHistoryService.Exist(m.id, true))
            {
                var his = _invoiceHistoryService.Read(m.id);
                _kitchenService.Initialize().Process(his.invoice, true, true, false);
                return 1;
            }
            return 0;
        }

        private int ReprintAll(InvoiceHistoryModel m)
        {
            if (_invoiceHistoryService.Exist(m.id, true))
            {
                var his = _invoiceHistoryService.Read(m.id);
                _kitchenService.Initialize().Process(his.invoice, true, true, true);
                return 1;
            }
            return 0;
        }

        #endregion
    }
}
