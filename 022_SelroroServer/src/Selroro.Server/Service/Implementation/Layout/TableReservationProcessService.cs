/*
 * Drives a table reservation through its life by pairing a reservation record with the status of
 * its table. Process picks a handler from the requested action, and each handler checks the stored
 * reservation and the table before changing anything. Each handler returns a positive number on
 * success or 0 on any refusal. Create moves a free table to Reserved, OnHold and RevertOnHold
 * switch between Reserved and OnHold, Cancel deletes the reservation and reopens the table, and
 * Start asks the invoice service to open an invoice carrying the reservation deposit. Table status
 * changes go through TableService.SetStatus, so each one is saved and pushed to socket clients.
 */
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using Status = Selroro.Server.Domain.Enum.Status;

namespace Selroro.Server.Service.Implementation.Layout
{
    public class TableReservationProcessService
    {
        private readonly TableReservationService _tableReservationService;
        private readonly TableService _tableService;
        private readonly InvoiceProcessService _invoiceProcessService;


        public TableReservationProcessService
        (
            TableReservationService tableReservationService,
            TableService tableService,
            InvoiceProcessService invoiceProcessService
        )
        {
            _tableReservationService = tableReservationService;
            _tableService = tableService;
            _invoiceProcessService = invoiceProcessService;
        }


        /// <summary>
        /// Returns the reservation id for Create, OnHold and RevertOnHold, and 1 for a successful
        /// Cancel or Start. Returns 0 for a refusal or for any action not listed below, so callers
        /// can only test for a positive result.
        /// </summary>
        public int Process(TableReservationModel m)
        {
            switch (m.action)
            {
                case Domain.Enum.Action.TableAction.Create:
                    return CreateReservation(m);
                case Domain.Enum.Action.TableAction.OnHold:
                    return OnHoldReservation(m);
                case Domain.Enum.Action.TableAction.Cancel:
                    return CancelReservation(m);
                case Domain.Enum.Action.TableAction.Start:
                    return StartReservation(m);
                case Domain.Enum.Action.TableAction.RevertOnHold:
                    return RevertOnHoldReservation(m);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Undoes OnHold: only a table that is OnHold and holds no invoice goes back to Reserved,
        /// and the reservation record itself is not changed.
        /// </summary>
        private int RevertOnHoldReservation(TableReservationModel m)
        {
            // -----------------------------------------------------------------
            // Revert On Hold Reservation
            // -----------------------------------------------------------------
            if (_tableReservationService.Exist(m.id, false) == false)
                return 0;

            // Replaces the caller's model with the stored record, so only the id from the request
            // matters and table_id comes from storage.
            m = (TableReservationModel)_tableReservationService.Read(m.id);
            if (_tableService.Exist(m.table_id) == false)
                return 0;

            TableModel table = (TableModel)_tableService.Read(m.table_id);
            // Any attached invoice blocks the revert, whatever the status says.
            if (table.invoice_id > 0)
                return 0;

            // table reserve - on hold
            if (table.status != Status.TableStatus.OnHold)
                return 0;

            _tableService.SetStatus(table, Status.TableStatus.Reserved);
            return m.id;
        }

        /// <summary>
        /// This is the only handler that uses the caller's model as it arrives. The table must
        /// exist, carry no invoice and be in none of the three busy statuses.
        /// </summary>
        private int CreateReservation(TableReservationModel m)
        {
            // -----------------------------------------------------------------
            // Create reservation
            // -----------------------------------------------------------------
            if (_tableService.Exist(m.table_id) == false)
                return 0;

            TableModel table = (TableModel)_tableService.Read(m.table_id);
            if (table.invoice_id > 0)
                return 0;

            // table reserved - open invoice - on hold
            if (table.status == Status.TableStatus.Reserved ||
                table.status == Status.TableStatus.OpenInvoice ||
                table.status == Status.TableStatus.OnHold)
                return 0;

            // TableReservationService.Create rejects an appointment time not later than now and
            // returns 0, in which case the table status stays as it was.
            int id = _tableReservationService.Create(m);
            if (id > 0)
            {
                _tableService.SetStatus(table, Status.TableStatus.Reserved);
            }

            return id;
        }

        /// <summary>
        /// Moves a table from Reserved to OnHold, allowed only while the table holds no invoice;
        /// RevertOnHoldReservation is the reverse step.
        /// </summary>
        private int OnHoldReservation(TableReservationModel m)
        {
            // -----------------------------------------------------------------
            // On Holds Reservation
            // -----------------------------------------------------------------
            if (_tableReservationService.Exist(m.id, false) == false)
                return 0;

            m = (TableReservationModel)_tableReservationService.Read(m.id);
            if (_tableService.Exist(m.table_id) == false)
                return 0;

            TableModel table = (TableModel)_tableService.Read(m.table_id);
            if (table.invoice_id > 0)
                return 0;

            // table reserve
            if (table.status != Status.TableStatus.Reserved)
                return 0;

            _tableService.SetStatus(table, Status.TableStatus.OnHold);
            return m.id;
        }

        /// <summary>
        /// Accepts a table in Reserved or OnHold and deletes the reservation. Only if the delete
        /// succeeds is the table set back to Open, and either starting status leads to Open.
        /// </summary>
        private int CancelReservation(TableReservationModel m)
        {
            // -----------------------------------------------------------------
            // Cancel Reservation
            // -----------------------------------------------------------------
            if (_tableReservationService.Exist(m.id, true) == false)
                return 0;

            m = (TableReservationModel)_tableReservationService.Read(m.id);
            TableModel table = (TableModel)_tableService.Read(m.table_id);
            if (_tableService.Exist(m.table_id) == false)
                return 0;

            // table reserve -- onhold
            if (table.status != Status.TableStatus.Reserved &&
                table.status != Status.TableStatus.OnHold)
                return 0;

            bool resp = _tableReservationService.Delete(m.id);
            if (resp)
            {
                if (table.status == Status.TableStatus.Reserved)
                {
                    _tableService.SetStatus(table, Status.TableStatus.Open);
                }
                else if (table.status == Status.TableStatus.OnHold)
                {
                    _tableService.SetStatus(table, Status.TableStatus.Open);
                }
            }
            // Returns 1 rather than the id of the deleted record.
            return resp ? 1 : 0;
        }

        /// <summary>
        /// Turns a Reserved table with no invoice into an invoice request. The table status is not
        /// set here; any change to it comes from what the invoice service does with the request.
        /// </summary>
        private int StartReservation(TableReservationModel m)
        {
            // -----------------------------------------------------------------
            // Start Reservation
            // -----------------------------------------------------------------
            if (_tableReservationService.Exist(m.id, false) == false)
                return 0;

            m = (TableReservationModel)_tableReservationService.Read(m.id);
            if (_tableService.Exist(m.table_id) == false)
                return 0;

            TableModel table = (TableModel)_tableService.Read(m.table_id);

            // table reserve
            if (table.status != Status.TableStatus.Reserved)
                return 0;

            if (table.invoice_id > 0)
                return 0;

            if (_tableReservationService.Exist(m.id, false) == false)
                return 0;

            // ----------------------
            // create invoice
            // ----------------------
            Domain.Entities.Invoice invoice = new Domain.Entities.Invoice();
            // The deposit stored on the reservation is carried onto the new invoice, which is tied
            // to the reservation's table.
            TableReservationModel reservation = _tableReservationService.Read(m.id);
            invoice.action = Domain.Enum.Action.InvoiceAction.Create;
            invoice.deposit = reservation.deposit;
            invoice.table_id = m.table_id;

            // The returned invoice is not inspected, so the method reports 1 once the request has
            // been made.
            Domain.Entities.Invoice created_invoice = _invoiceProcessService.Process(invoice);

            return 1;
        }
    }
}
