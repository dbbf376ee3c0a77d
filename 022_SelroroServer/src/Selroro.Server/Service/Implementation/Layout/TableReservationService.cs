/*
 * Reads and writes table reservation records through the repository and attaches the payment
 * method to each returned model when one exists. Lookups by table use a filter string on table_id
 * and status. Create and Update both end in Save, which stamps the creation time before the
 * repository writes the record.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Layout
{
    public class TableReservationService
    {
        private readonly TableReservationRepo _tableReservationRepo;
        private readonly PaymentMethodService _paymentMethodService;

        public TableReservationService
        (
            TableReservationRepo tableReservationRepo,
            PaymentMethodService paymentMethodService
        )
        {
            _tableReservationRepo = tableReservationRepo;
            _paymentMethodService = paymentMethodService;
        }

        /// <summary>
        /// Returns the reservation with the latest appointment time among the table's matching
        /// records, or an empty model when the table has none.
        /// </summary>
        public TableReservationModel Read(TableModel table)
        {
            TableReservationModel m = new TableReservationModel();
            if (Exist(table))
            {
                string expression = $"table_id = {table.id} AND status != 1";
                List<TableReservationEntity> list_e = _tableReservationRepo.Read(expression);

                // Sorting descending by datetime_appt puts the latest appointment first: of
                // appointments at 18:00 and 20:00, the 20:00 one is returned.
                TableReservationEntity en = list_e.OrderByDescending(x => x.datetime_appt).ToList().FirstOrDefault();
                m.InitInhertedProperties(en);

                if (_paymentMethodService.Exist(m.payment_method_id, false))
                {
                    m.payment_method = _paymentMethodService.Read(m.payment_method_id);
                }
            }
            return m;
        }

        /// <summary>
        /// Uses the same filter as Read(TableModel), but every matching record becomes a model, in
        /// repository order. Returns an empty list when the table has none.
        /// </summary>
        public List<TableReservationModel> ReadAll(TableModel table)
        {
            var lm = new List<TableReservationModel>();
            if (Exist(table))
            {
                string expression = $"table_id = {table.id} AND status != 1";
                List<TableReservationEntity> list_e = _tableReservationRepo.Read(expression);
                foreach (TableReservationEntity en in list_e)
                {
                    TableReservationModel m = new TableReservationModel();
                    m.InitInhertedProperties(en);
                    if (_paymentMethodService.Exist(m.payment_method_id, false))
                    {
                        m.payment_method = _paymentMethodService.Read(m.payment_method_id);
                    }
                    lm.Add(m);
                }
            }
            return lm;
        }

        /// <summary>
        /// Reads by id with Exist(id, true). An unknown id gives a new, empty model rather than
        /// null, so callers that need a real record check Exist first, as
        /// TableReservationProcessService does.
        /// </summary>
        public TableReservationModel Read(int id)
        {
            TableReservationModel m = new TableReservationModel();
            if (Exist(id, true))
            {
                TableReservationEntity e = _tableReservationRepo.Read(id);
                m.InitInhertedProperties(e);
                if (_paymentMethodService.Exist(m.payment_method_id, false))
                {
                    m.payment_method = _paymentMethodService.Read(m.payment_method_id);
                }
            }
            return m;
        }

        /// <summary>
        /// Forces id to 0 so the record is written as new, and refuses an appointment not strictly
        /// after now. An appointment equal to the current time returns 0 without saving.
        /// </summary>
        public int Create(TableReservationModel m)
        {
            m.id = 0;
            m.datetime_create = DateTime.Now;

            if (m.datetime_appt <= m.datetime_create)
            {
                return 0;
            }

            return Save(m);
        }

        /// <summary>
        /// Requires a positive id of an existing record; both failures return 0.
        /// </summary>
        public int Update(TableReservationModel m)
        {
            if (m.id <= 0)
            {
                return 0;
            }

            if (Exist(m.id, false))
            {
                return Save(m);
            }
            return 0;
        }

        /// <summary>
        /// Overwrites datetime_create on every save, including updates, and returns whatever id the
        /// model holds after the repository save.
        /// </summary>
        public int Save(TableReservationModel m)
        {
            m.datetime_create = DateTime.Now;
            _tableReservationRepo.Save(m);
            return m.id;
        }

        public bool Exist(TableModel table)
        {
            // Looks for a reservation row by its table_id column.
            return _tableReservationRepo.Exist("table_id", table.id, false);
        }

        public bool Exist(int id, bool all = false)
        {
            return _tableReservationRepo.Exist(id, all);
        }

        public bool Delete(int id)
        {
            bool result = _tableReservationRepo.Delete(id);
            return result;
        }

        private void Repair(TableReservationModel m)
        {
        }

    }
}
