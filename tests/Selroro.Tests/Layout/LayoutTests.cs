/*
 * Runs the layout services against the database: table placement and invoice-driven status
 * changes, reservations holding a table, the QR order pending queue, pax capacities, month-bound
 * appointment reads and the bell push over SignalR. Make builds each service by reflection instead
 * of a DI container, NewTable and NewInvoice give every test fresh rows, and Clients records what
 * the hub sends.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.SignalR;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Appointment;
using Selroro.Server.Service.Implementation.Bell;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Layout.Pax;
using Selroro.Server.Service.Implementation.Qrcode;
using Selroro.Server.Socket;
using System.Reflection;
using Xunit;

namespace Selroro.Tests.Layout
{
    /// <summary>Tables, reservations, the bell and QR orders through the layout services on MariaDB.</summary>
    [Collection("Database")]
    public class LayoutTests
    {
        // the services as the DI container builds them: repos and services by their widest constructor
        private static T Make<T>() => (T)Make(typeof(T));
        /// <summary>
        /// Takes the constructor with the most parameters and builds each argument by recursing on
        /// its parameter type. The recursion ends at types whose widest constructor takes nothing.
        /// IMemoryCache is the one type given a concrete instance, because Activator can't create
        /// an interface.
        /// </summary>
        private static object Make(Type t) => t == typeof(IMemoryCache) ? new MemoryCache(new MemoryCacheOptions()) :
            Activator.CreateInstance(t, t.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First()
                .GetParameters().Select(p => Make(p.ParameterType)).ToArray());

        private static TableModel NewTable(TableService tables)
        {
            // Each table gets its own section, named with a random 32-hex-digit Guid, so tables
            // from different tests never share a section.
            var section_id = Make<SectionService>().Create(new SectionModel { name = Guid.NewGuid().ToString("N") });
            var id = (int)tables.Create(new TableModel { section_id = section_id, name = "T" });
            // Reading the row back returns the values the service filled in, such as status, row
            // and col.
            return tables.Read(id);
        }

        private static Invoice NewInvoice(int table_id, decimal deposit = 0)
        {
            // These values (pax 3, total 12.5, ref R1) are the ones the table is later checked to
            // carry.
            var invoice = new Invoice { table_id = table_id, pax = 3, grand_total = 12.5m, ref_id = "R1", datetime_open = DateTime.Now, deposit = deposit };
            // The repo's new id is written back so it can be matched against table.invoice_id.
            invoice.id = (int)new InvoiceRepo().Create(invoice);
            return invoice;
        }

        [Fact]
        public void A_table_is_placed_in_its_section_opened_with_an_invoice_and_freed()
        {
            var tables = Make<TableService>();
            // Create turns away a section_id of -1 by returning 0 instead of an id.
            Assert.Equal(0, tables.Create(new TableModel { section_id = -1 }));

            var table = NewTable(tables);
            Assert.Equal(TableStatus.Open, table.status);
            var next = tables.Read((int)tables.Create(new TableModel { section_id = table.section_id, name = "T2" }));
            // A second table in the same section lands on the same row, one column to the right of
            // the first.
            Assert.Equal((table.row, table.col + 1), (next.row, next.col));

            var invoice = NewInvoice(table.id);
            // Set copies the invoice onto the table: status OpenInvoice, invoice_id, and pax,
            // total and ref from NewInvoice.
            tables.Set(invoice);
            table = tables.Read(table.id);
            Assert.Equal((TableStatus.OpenInvoice, invoice.id, 3, 12.5m, "R1"),
                (table.status, table.invoice_id, table.pax, table.total, table.invoice_ref_id));

            // SetStatusPayment reports true and moves the table to Payment.
            Assert.True(tables.SetStatusPayment(invoice));
            Assert.Equal(TableStatus.Payment, tables.Read(table.id).status);

            // Reset clears invoice_id to 0 and returns the status to Open.
            tables.Reset(invoice);
            table = tables.Read(table.id);
            Assert.Equal((TableStatus.Open, 0), (table.status, table.invoice_id));
        }

        [Fact]
        public void A_reserved_table_is_held_by_an_invoice_and_freed_once_the_reservation_is_completed()
        {
            var tables = Make<TableService>();
            var reservations = Make<TableReservationService>();
            var misc = Make<TableReservationMiscService>();
            var table = NewTable(tables);
            var reservation = new TableReservationModel { table_id = table.id, deposit = 20, datetime_appt = DateTime.Now.AddHours(1) };
            Assert.True(reservations.Create(reservation) > 0);
            // The table is marked Reserved explicitly after the reservation row is created. Set
            // acts on this status below, putting the walk-in OnHold.
            Assert.True(tables.SetStatus(table, TableStatus.Reserved));

            // a walk-in on the reserved table: held, and reserved again once the bill is closed before the reservation's time
            var walk_in = NewInvoice(table.id);
            tables.Set(walk_in);
            Assert.Equal(TableStatus.OnHold, tables.Read(table.id).status);
            misc.Assign(walk_in);
            Assert.Null(walk_in.reservation);
            // The walk-in has no reservation assigned, so completing and resetting leave the table
            // Reserved rather than Open.
            misc.CompleteReservation(table.id);
            tables.Reset(walk_in);
            Assert.Equal(TableStatus.Reserved, tables.Read(table.id).status);

            // the reservation's own bill: once its time has come the reservation is done and the table free
            reservation.datetime_appt = DateTime.Now.AddMinutes(-1);
            reservations.Update(reservation);
            // The guest invoice carries the reservation's deposit of 20. Assign then links it to
            // this reservation, whose time is now a minute past.
            var guest = NewInvoice(table.id, reservation.deposit);
            tables.Set(guest);
            misc.Assign(guest);
            Assert.Equal(reservation.id, guest.reservation.id);
            tables.SetStatusPayment(guest);
            // After payment, CompleteReservation marks the reservation Completed, and Reset frees
            // the table to Open.
            misc.CompleteReservation(table.id);
            tables.Reset(guest);
            table = tables.Read(table.id);
            Assert.Equal(TableStatus.Open, table.status);
            Assert.Equal(TableReservationStatus.Completed, reservations.Read(reservation.id).status);
        }

        [Fact]
        public void A_queued_qr_order_waits_for_approval_once()
        {
            var orders = Make<QRcodeOrderService>();
            var invoice = NewInvoice(NewTable(Make<TableService>()).id);
            // The order is created in queue status. Reading PENDING then lists it and shows its
            // invoice as invoice_pending, so queue counts as pending here.
            var id = orders.Create(new QRcodeOrderModel(invoice, QRcodeOrderStatus.queue));

            Assert.Contains(orders.Read(QRcodeOrderStatus.PENDING).qrcode_order, x => x.id == id);
            Assert.Equal(invoice.id, orders.Read(id, QRcodeOrderStatus.PENDING).invoice_pending.id);

            // the till keeps the table's invoice: the customer's page sees it
            invoice.grand_total = 30;
            orders.Merge(invoice);
            // The draft read returns the cached invoice with the merged total of 30, not the 12.5
            // it was created with.
            Assert.Equal(30, orders.ReadByTableId(invoice.table_id, QRcodeOrderStatus.draft).invoice_cache.grand_total);

            // Approving takes the order out of the pending list and leaves invoice_pending null.
            orders.Update(id, QRcodeOrderStatus.APPROVED);
            Assert.DoesNotContain(orders.Read(QRcodeOrderStatus.PENDING).qrcode_order, x => x.id == id);
            Assert.Null(orders.Read(id, QRcodeOrderStatus.PENDING).invoice_pending);

            // Deleting by table id removes the table's orders, so ExistByTableId then reports
            // false.
            orders.Delete(invoice.table_id);
            Assert.False(orders.ExistByTableId(invoice.table_id));
        }

        [Fact]
        public void A_queue_takes_its_pax_capacity_while_the_capacity_stands()
        {
            var pax = Make<PaxCapacityService>();
            // A capacity for 2 to 4 pax with prefix B.
            var id = pax.Create(new PaxCapacityModel { name = "2-4", prefix = "B", min_pax_capacity = 2, max_pax_capacity = 4, datetime_create = DateTime.Now });
            var queue = new QueueModel { pax_capacity_id = id };

            // Validation is true while the capacity row exists and false once it is deleted.
            // Assign fills queue.pax_capacity from pax_capacity_id.
            Assert.True(pax.Validation(queue));
            pax.Assign(queue);
            Assert.Equal((id, 4), (queue.pax_capacity.id, queue.pax_capacity.max_pax_capacity));

            Assert.True(pax.Delete(id));
            Assert.False(pax.Validation(queue));
            Assert.DoesNotContain(pax.Read().pax_capacity, x => x.id == id);
        }

        [Fact]
        public void An_appointment_is_read_in_its_month_until_deleted()
        {
            var appointments = Make<AppointmentService>();
            var start = new DateTime(2031, 5, 20, 18, 0, 0);
            var id = appointments.Create(new AppointmentModel { title = "Dinner", datetime_start = start, datetime_end = start.AddHours(2) });

            // Read(date) returns the appointments of that date's month: May 2031 includes this
            // one, June 2031 does not.
            Assert.Contains(appointments.Read(start).appointment, x => x.id == id);
            Assert.DoesNotContain(appointments.Read(start.AddMonths(1)).appointment, x => x.id == id);

            // Delete returns 1 for the one row removed.
            Assert.Equal(1, appointments.Delete(id));
            Assert.DoesNotContain(appointments.Read(start).appointment, x => x.id == id);
        }

        // the SignalR clients: records what is sent to all of them
        public class Clients : DispatchProxy
        {
            /// <summary>
            /// All proxies of one test share this list, and the lock guards it against concurrent
            /// sends.
            /// </summary>
            public List<(string method, object[] args)> Sent;
            /// <summary>
            /// Every call other than SendCoreAsync returns this, which chains the proxies:
            /// IHubContext.Clients yields the IHubClients proxy, and any IHubClients member yields
            /// the IClientProxy.
            /// </summary>
            public object Next;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // The SendAsync extension methods on IClientProxy all end in SendCoreAsync, so
                // recording it captures every send.
                if (method.Name != nameof(IClientProxy.SendCoreAsync))
                    return Next;
                lock (Sent) Sent.Add(((string)args[0], (object[])args[1]));
                return Task.CompletedTask;
            }

            public static T Create<T>(List<(string, object[])> sent, object next)
            {
                // DispatchProxy generates a type that implements T and derives from Clients. The
                // cast through object reaches its fields.
                var proxy = Create<T, Clients>();
                ((Clients)(object)proxy).Sent = sent;
                ((Clients)(object)proxy).Next = next;
                return proxy;
            }
        }

        [Fact]
        public void The_bell_is_pushed_with_its_table()
        {
            var table = NewTable(Make<TableService>());
            var sent = new List<(string method, object[] args)>();
            // The innermost IClientProxy gets null as Next, so any of its calls other than
            // SendCoreAsync return null.
            HubManager.Context = Clients.Create<IHubContext<Hubs>>(sent,
                Clients.Create<IHubClients>(sent, Clients.Create<IClientProxy>(sent, null)));
            try
            {
                Make<BellService>().Ring(new BellRequestModel { table = new TableModel { id = table.id } });
            }
            finally
            {
                // The static hub context is cleared so no later test pushes into this recording
                // proxy.
                HubManager.Context = null;
            }

            var bell = Assert.Single(sent, x => x.method == "Bell");
            // The request carried only the table id, yet the pushed BellModel also has the name
            // "T" from the database.
            Assert.Equal((table.id, "T"), (((BellModel)bell.args[0]).table.id, ((BellModel)bell.args[0]).table.name));
        }
    }
}
