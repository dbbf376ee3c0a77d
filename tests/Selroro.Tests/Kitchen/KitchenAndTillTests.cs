/*
 * Runs KitchenService and OperationManager on the test database, built by Make without a DI
 * container. The kitchen test moves one itemized row through three statuses and reads each push
 * from the hub context set on HubManager.Context. The till test opens a business day and records
 * cash in, cash out and a cash sale. It then closes the day against a declared amount.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Caching.Memory;
using Selroro.Interfaces;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service;
using Selroro.Server.Service.Implementation.Kitchen;
using Selroro.Server.Socket;
using Selroro.Tests.Layout;
using Xunit;

namespace Selroro.Tests.Kitchen
{
    /// <summary>The kitchen display's item moves (KitchenService) and the business day's till (OperationManager) on MariaDB.</summary>
    [Collection("Database")]
    public class KitchenAndTillTests
    {
        // the services as the DI container builds them: repos and services by their widest constructor
        // (no service provider: PrintManager asks it only for the slips these tests don't print)
        internal static T Make<T>() => (T)Make(typeof(T));
        /// <summary>
        /// Make builds a fresh instance for every parameter, so no two services share a dependency
        /// and each IMemoryCache is a new cache. IServiceProvider is passed as null.
        /// </summary>
        private static object Make(Type t) => t == typeof(IServiceProvider) ? null : t == typeof(IMemoryCache) ? new MemoryCache(new MemoryCacheOptions()) :
            Activator.CreateInstance(t, t.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First()
                .GetParameters().Select(p => Make(p.ParameterType)).ToArray());

        [Fact]
        public void A_kitchen_item_moves_new_prepared_completed_and_each_move_is_pushed_to_the_kitchen()
        {
            AppDb.path_root ??= Path.GetTempPath();
            AppDb.config = new ConfigModel { kitchen_display_system = true };
            // The invoice, line and itemized row are written straight through the repos, with the
            // guid that Select later looks the item up by.
            var invoice = new Invoice { ref_id = "K1", datetime_open = DateTime.Now };
            invoice.id = (int)new InvoiceRepo().Create(invoice);
            var item_id = (int)new ItemRepo().Create(new ItemEntity { name = "Laksa", type = ItemType.Standard });
            var line = new InvoiceLine { invoice_id = invoice.id, item_id = item_id, uom_type = UomType.Unit, quantity = 1 };
            line.id = (int)new InvoiceLineRepo().Create(line);
            var guid = Guid.NewGuid().ToString();
            new InvoiceItemizedRepo().Create(new InvoiceItemizedEntity { guid = guid, invoice_line_id = line.id, actual_price = 9m });

            // Initialize returns the service, so the call chains.
            var kitchen = Make<KitchenService>().Initialize();
            var sent = new List<(string method, object[] args)>();
            // Each of the three objects from LayoutTests.Clients.Create is handed the same sent
            // list, and the assertions read the Kitchen call from that list.
            HubManager.Context = LayoutTests.Clients.Create<IHubContext<Hubs>>(sent,
                LayoutTests.Clients.Create<IHubClients>(sent, LayoutTests.Clients.Create<IClientProxy>(sent, null)));
            try
            {
                foreach (var (action, status) in new[] {
                             (ActionCode.KITCHEN_ITEM_TO_NEW_ORDER, KitchenItemStatus.NEW_ORDER),
                             (ActionCode.KITCHEN_ITEM_TO_PREPARED, KitchenItemStatus.PREPARED),
                             (ActionCode.KITCHEN_ITEM_TO_COMPLETED, KitchenItemStatus.COMPLETED) })
                {
                    // The list is cleared for each move so that each check sees only that move's
                    // push.
                    sent.Clear();
                    var moved = kitchen.Select(new List<InvoiceItemizedBase> { new() { guid = guid, action = action } });

                    Assert.Equal(status, moved[0].status);
                    Assert.Equal(status, new InvoiceItemizedRepo().Select(x => x.guid == guid).Single().status);
                    // Exactly one Kitchen call is made per move, and its first argument is the
                    // list of invoices.
                    var pushed = (List<Invoice>)Assert.Single(sent, x => x.method == "Kitchen").args[0];
                    Assert.Equal(status, Assert.Single(pushed).invoice_line.Single().invoice_itemized.Single().status);
                }
            }
            finally
            {
                // Reset so that later tests do not push to this context.
                HubManager.Context = null;
            }
        }

        [Fact]
        public void A_business_day_opens_with_its_float_once_takes_cash_in_out_and_sales_and_closes_with_the_till_total()
        {
            AppDb.path_root ??= Path.GetTempPath();
            AppDb.config = new ConfigModel { shift_end_with_open_tables = true, report_shift_disable = true };
            var manager = Make<OperationManager>();
            var latest = manager.FindLatestOperation();
            // A register left open by an earlier run is closed first, because a second open
            // returns 0.
            if (latest.status == OperationStatus.OPEN)
                manager.Save(new OperationHistoryModel { id = latest.id, action = ActionCodeBase.CLOSE_REGISTER });

            // opened with its float
            var id = manager.Save(new OperationHistoryModel { action = ActionCodeBase.OPEN_REGISTER, amount = 100m });
            Assert.True(id > 0);
            Assert.Equal(0, manager.Save(new OperationHistoryModel { action = ActionCodeBase.OPEN_REGISTER }));

            // cash in is kept positive, cash out negative, whichever sign they come with; a cash sale counts its tender less change
            Assert.True(manager.ProcessTill(new TillModel { action = TillAction.PAY_IN, amount = -50m, operation_history_id = id }) > 0);
            Assert.True(manager.ProcessTill(new TillModel { action = TillAction.PAY_OUT, amount = 20m, operation_history_id = id }) > 0);
            // The sale adds tender less change, 20 − 7.10 = 12.90. No operation id is given, yet
            // the item lands among this open operation's tills.
            manager.CreateTillItem(new Invoice { payment = new() { new PaymentModel { tender_amount = 20m, change_amount = 7.10m, payment_method = new PaymentMethodModel { is_cash = true } } } });
            // The till total is 100 + 50 − 20 + 12.90 = 142.90.
            Assert.Equal(142.90m, manager.FindLatestOperation().amount);
            Assert.Equal(new[] { TillType.OpenBalance, TillType.PaidIn, TillType.PaidOut, TillType.invoice },
                manager.FindTills(manager.FindOperationById(id)).Select(x => x.type));

            // Closing returns the operation id and keeps the declared 140 beside the recorded
            // 142.90.
            Assert.Equal(id, manager.Save(new OperationHistoryModel { id = id, action = ActionCodeBase.CLOSE_REGISTER, amount_declare = 140m }));
            var closed = manager.FindOperationById(id);
            Assert.Equal((OperationStatus.CLOSED, 142.90m, 140m), (closed.status, closed.amount_record, closed.amount_declare));
            // Closing an already closed operation returns 0.
            Assert.Equal(0, manager.Save(new OperationHistoryModel { id = id, action = ActionCodeBase.CLOSE_REGISTER }));
        }
    }
}
