using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Enum.Status;

namespace Selroro.Server.Service.Implementation.Layout
{
    public class TableReservationMiscService
    {
        private readonly TableService _tableService;
        private readonly TableReservationService _tableReservationService;

        public TableReservationMiscService
        (
            TableService tableService,
            TableReservationService tableReservationService
        )
        {
            _tableService = tableService;
            _tableReservationService = tableReservationService;
        }

        // the reservation of the invoice's table: its deposit is taken off the bill
        public void Assign(Domain.Entities.Invoice invoice)
        {
            if (!_tableService.Exist(invoice.table_id))
            {
                return;
            }

            TableModel table = _tableService.Read(invoice.table_id);
            if (table.reservation == null || table.reservation.id == 0)
            {
                return;
            }

            invoice.reservation = table.reservation;
            invoice.deposit = table.reservation.deposit;
        }

        // the table's invoice is closed: a reservation whose time has come is done, the table is no longer held for it
        public void CompleteReservation(int table_id)
        {
            if (!_tableService.Exist(table_id))
            {
                return;
            }

            TableModel table = _tableService.Read(table_id);
            if (table.status != TableStatus.OnHold || table.reservation == null || table.reservation.id == 0)
            {
                return;
            }

            if (table.reservation.datetime_appt > DateTime.Now)
            {
                return;
            }

            table.reservation.status = TableReservationStatus.Completed;
            _tableReservationService.Update(table.reservation);
            _tableService.UpdateOnly(table_id, TableStatus.OpenInvoice);
        }
    }
}
