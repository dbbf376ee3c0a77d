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

        // an invoice that carries a deposit (a started reservation) takes the table's reservation, whose payment the receipt shows
        public void Assign(Domain.Entities.Invoice invoice)
        {
            if (invoice.deposit == 0 || !_tableService.Exist(invoice.table_id))
            {
                return;
            }

            TableReservationModel reservation = _tableReservationService.Read(_tableService.Read(invoice.table_id));
            if (reservation.id == 0)
            {
                return;
            }

            invoice.reservation = reservation;
        }

        // the table's invoice is closed: a reservation whose time has come is done, the table is no longer held for it
        public void CompleteReservation(int table_id)
        {
            if (!_tableService.Exist(table_id))
            {
                return;
            }

            TableModel table = _tableService.Read(table_id);
            if (table.status != TableStatus.OnHold && table.status != TableStatus.Payment)
            {
                return;
            }

            TableReservationModel reservation = _tableReservationService.Read(table);
            if (reservation.id == 0 || reservation.datetime_appt > DateTime.Now)
            {
                return;
            }

            reservation.status = TableReservationStatus.Completed;
            _tableReservationService.Update(reservation);
            _tableService.UpdateOnly(table_id, TableStatus.OpenInvoice);
        }
    }
}
