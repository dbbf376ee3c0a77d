/*
 * Moves kitchen items through their display states and sends the invoice's print output to the
 * configured printers. The public Select entry point writes a new kitchen status for each itemized
 * entry and pushes the affected invoices to connected clients over SignalR. It can also print a
 * completed-item slip. Process prints an order slip, ZPL labels, per-line kitchen slips and
 * consolidated kitchen slips, in that order. All printer lookups go through the list cached by
 * Initialize, so that call must come before any printing. The single slip objects are re-filled
 * before each print.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.SignalR;
using Selroro.Interfaces;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Printing;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.Product.Item;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Socket;
using Sentry;

namespace Selroro.Server.Service.Implementation.Kitchen
{
    /// <summary>
    /// Printer assignment is read from items as space-separated printer ids (printer_id and
    /// kds_printer_id). ZPL printers receive labels through PrintLabel, and every other printer
    /// receives slips.
    /// </summary>
    public class KitchenService
    {
        private readonly PrinterService _printerService;
        private readonly ConfigService _configService;
        private readonly ZplHelper _zplHelper;
        private readonly InvoiceService _invoiceService;
        private readonly InvoiceItemizedRepo _invoiceItemizedRepo;
        private readonly InvoiceLineService _invoiceLineService;
        private readonly InvoiceComboItemizedRepo _invoiceComboItemizedRepo;
        /// <summary>
        /// These slip objects are single shared instances. Each print call sets their invoice,
        /// printer and flags first, so a slip prints only what the latest setup gave it.
        /// </summary>
        private readonly KitchenItemizedSlip _kitchenItemizedSlip;
        private readonly KitchenSlip _kitchenSlip;
        private readonly OrderListSlip _orderListSlip;
        private readonly ItemService _itemService;
        private readonly ComboItemRepo _comboItemRepo;
        private readonly InvoiceComboItemizedService _invoiceComboItemizedService;
        private readonly InvoiceItemizedModifierService _invoiceItemizedModifierService;
        private readonly TableService _tableService;
        private readonly SectionService _sectionService;
        /// <summary>
        /// Null until Initialize runs. It is a snapshot, so printers added or changed later are not
        /// seen until Initialize is called again.
        /// </summary>
        private List<PrinterModel> _printerModels;


        //Initial Method
        public KitchenService(PrinterService printerService,
            ConfigService configService,
            ZplHelper zplHelper,
            InvoiceService invoiceService,
            InvoiceItemizedRepo invoiceItemizedRepo,
            InvoiceLineService invoiceLineService,
            InvoiceComboItemizedRepo invoiceComboItemizedRepo,
            KitchenItemizedSlip kitchenItemizedSlip,
            KitchenSlip kitchenSlip,
            OrderListSlip orderListSlip,
            ItemService itemService,
            ComboItemRepo comboItemRepo,
            InvoiceComboItemizedService invoiceComboItemizedService,
            InvoiceItemizedModifierService invoiceItemizedModifierService,
            TableService tableService,
            SectionService sectionService
        )
        {
            // Only stores the dependencies. The printer list stays unloaded until Initialize runs.
            this._printerService = printerService;
            this._configService = configService;
            this._zplHelper = zplHelper;
            this._invoiceService = invoiceService;
            this._invoiceItemizedRepo = invoiceItemizedRepo;
            this._invoiceLineService = invoiceLineService;
            this._invoiceComboItemizedRepo = invoiceComboItemizedRepo;
            this._kitchenItemizedSlip = kitchenItemizedSlip;
            this._kitchenSlip = kitchenSlip;
            this._orderListSlip = orderListSlip;
            this._itemService = itemService;
            this._comboItemRepo = comboItemRepo;
            this._invoiceComboItemizedService = invoiceComboItemizedService;
            this._invoiceItemizedModifierService = invoiceItemizedModifierService;
            this._tableService = tableService;
            this._sectionService = sectionService;
        }

        /// <summary>
        /// Loads the printer list and returns the same instance, so the call can be chained right
        /// after construction.
        /// </summary>
        public KitchenService Initialize()
        {
            _printerModels = _printerService.Read().printer.ToList();

            return this;
        }

        /// <summary>
        /// Applies the requested status change to each entry, broadcasts the touched invoices and
        /// returns the same list instance with each entry's status field updated. A null or empty
        /// list gives a new empty list. When the kitchen display system is off, the list comes back
        /// untouched and nothing is written to the database.
        /// </summary>
        public List<InvoiceItemizedBase> Select(List<InvoiceItemizedBase> itemized_list)
        {
            if (itemized_list == null || itemized_list.Count < 1)
            {
                return new List<InvoiceItemizedBase>();
            }

            if (!AppDb.config.kitchen_display_system)
            {
                return itemized_list;
            }

            var invoice_ids = new List<int>();
            // After the loop this holds the line found for the last entry in the list. The
            // completed-print step below works on that line.
            var invoice_line = new InvoiceLine();

            foreach (var itemized in itemized_list)
            {
                invoice_line = Select(itemized);
                // Keeps each invoice id once, so that each invoice is read once by
                // ReadKitchenInvoices even when several entries share it.
                if (!invoice_ids.Contains(invoice_line.invoice_id))
                {
                    invoice_ids.Add(invoice_line.invoice_id);
                }
            }

            if (invoice_ids.Count > 0)
            {
                List<Domain.Entities.Invoice> invoices = _invoiceService.ReadKitchenInvoices(invoice_ids);

                // Blocks until the send finishes. The "Kitchen" message goes to every connected
                // client.
                HubManager.Context.Clients.All.SendAsync("Kitchen", invoices).GetAwaiter().GetResult();
            }

            // Printing happens only when the option is on, the first entry's action is the
            // completed transition and the found line carries a non-zero invoice id.
            if (AppDb.config.kds_print_slip_upon_completed && itemized_list[0].action == ActionCode.KITCHEN_ITEM_TO_COMPLETED && invoice_line.invoice_id != 0)
            {
                var item = itemized_list[0];
                var invoice = _invoiceService.Read(invoice_line.invoice_id);
                // Single throws unless the re-read invoice has exactly one line with this id.
                var l = invoice.invoice_line.Single(x => { return x.id == invoice_line.id; });

                // For a combo component, the line's item becomes the component's own item. Its
                // itemized list becomes one entry that holds only that component's modifiers, so
                // the slip describes the component rather than the parent combo.
                if (_invoiceComboItemizedRepo.Exist(x => x.guid == item.guid))
                {
                    var icis = _invoiceComboItemizedRepo.Select(x => x.guid == item.guid, false);
                    var ici = icis.FirstOrDefault();
                    var combo = _comboItemRepo.Select(x => x.id == ici.combo_item_id, false).FirstOrDefault();

                    if (combo != null && ici != null)
                    {
                        var mods = _invoiceItemizedModifierService.Read(ici.id, false, false);
                        var i = _itemService.Read(combo.item_id);

                        l.item = i;
                        l.invoice_itemized = new List<InvoiceItemizedModel>
                        {
                            new InvoiceItemizedModel
                            {
                                invoice_itemized_modifier = mods
                            }
                        };
                    }
                }

                // KDS printer ids take priority. The regular printer_id is used only when
                // kds_printer_id is empty.
                if (!string.IsNullOrEmpty(l.item.kds_printer_id))
                {
                    var printerIds = ExtractKdsPrinterIdList(l);

                    if (printerIds.Count > 0 && (l.invoice_itemized != null || l.invoice_combo_itemized != null))
                    {
                        _invoiceLineService.Compare(invoice, ObjectState.Printed);

                        foreach (var id in printerIds)
                        {
                            var printer = _printerModels.FirstOrDefault(x => x.id == id);

                            if (printer != null)
                            {
                                if (!printer.is_zpl)
                                {
                                    // Passing isCompleted as true selects the completed variant of
                                    // the itemized slip. ZPL printers are skipped here.
                                    ItemizedPrintWorker(printer, invoice, l, false, true);
                                }
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(l.item.printer_id))
                {
                    var printerIds = ExtractPrinterIdList(l);

                    if (printerIds.Count > 0)
                    {
                        if (l.invoice_itemized != null || l.invoice_combo_itemized != null)
                        {
                            _invoiceLineService.Compare(invoice, ObjectState.Printed);

                            foreach (var id in printerIds)
                            {
                                var printer = _printerModels.FirstOrDefault(x => x.id == id);

                                if (printer != null)
                                {
                                    if (!printer.is_zpl)
                                    {
                                        ItemizedPrintWorker(printer, invoice, l, false, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return itemized_list;
        }

        /// <summary>
        /// Routes by action code. Any other action writes nothing and returns a new InvoiceLine.
        /// </summary>
        private InvoiceLine Select(InvoiceItemizedBase itemized)
        {
            switch (itemized.action)
            {
                case ActionCode.KITCHEN_ITEM_TO_NEW_ORDER:
                    return ToNewOrder(itemized);

                case ActionCode.KITCHEN_ITEM_TO_PREPARED:
                    return ToPrepared(itemized);

                case ActionCode.KITCHEN_ITEM_TO_COMPLETED:
                    return ToCompleted(itemized);

                default:
                    return new InvoiceLine();
            }
        }

        /// <summary>
        /// Looks for the guid among plain itemized entries first, then among combo components. It
        /// stores NEW_ORDER in the database and on the passed entry, then resolves the owning
        /// invoice line from a model that carries only the guid. If neither repository has the
        /// guid, nothing is written.
        /// </summary>
        private InvoiceLine ToNewOrder(InvoiceItemizedBase itemized)
        {
            if (_invoiceItemizedRepo.Exist(x => x.guid == itemized.guid))
            {
                _invoiceItemizedRepo.UpdateStatus(KitchenItemStatus.NEW_ORDER, itemized.guid);
                itemized.status = KitchenItemStatus.NEW_ORDER;
                var invoiceItemizedModel = new InvoiceItemizedModel
                {
                    guid = itemized.guid
                };
                return _invoiceService.FindInvoiceLine(invoiceItemizedModel);
            }

            if (_invoiceComboItemizedRepo.Exist(x => x.guid == itemized.guid))
            {
                _invoiceComboItemizedRepo.UpdateStatus(KitchenItemStatus.NEW_ORDER, itemized.guid);

                itemized.status = KitchenItemStatus.NEW_ORDER;
                var invoiceComboItemizedModel = new InvoiceComboItemizedModel
                {
                    guid = itemized.guid
                };
                return _invoiceService.FindInvoiceLine(invoiceComboItemizedModel);
            }

            return new InvoiceLine();
        }

        /// <summary>
        /// Same lookup order and result as ToNewOrder, but it sets PREPARED.
        /// </summary>
        private InvoiceLine ToPrepared(InvoiceItemizedBase itemized)
        {
            if (_invoiceItemizedRepo.Exist(x => x.guid == itemized.guid))
            {
                _invoiceItemizedRepo.UpdateStatus(KitchenItemStatus.PREPARED, itemized.guid);
                itemized.status = KitchenItemStatus.PREPARED;

                var invoiceItemizedModel = new InvoiceItemizedModel
                {
                    guid = itemized.guid
                };
                return _invoiceService.FindInvoiceLine(invoiceItemizedModel);
            }

            if (_invoiceComboItemizedRepo.Exist(x => x.guid == itemized.guid))
            {
                _invoiceComboItemizedRepo.UpdateStatus(KitchenItemStatus.PREPARED, itemized.guid);
                itemized.status = KitchenItemStatus.PREPARED;
                var invoiceComboItemizedModel = new InvoiceComboItemizedModel
                {
                    guid = itemized.guid
                };
                return _invoiceService.FindInvoiceLine(invoiceComboItemizedModel);
            }


            return new InvoiceLine();
        }

        /// <summary>
        /// Same lookup order and result as ToNewOrder, but it sets COMPLETED. Select's
        /// completed-print step relies on the line returned here.
        /// </summary>
        private InvoiceLine ToCompleted(InvoiceItemizedBase itemized)
        {
            if (_invoiceItemizedRepo.Exist(x => x.guid == itemized.guid))
            {
                _invoiceItemizedRepo.UpdateStatus(KitchenItemStatus.COMPLETED, itemized.guid);
                itemized.status = KitchenItemStatus.COMPLETED;

                var invoiceItemizedModel = new InvoiceItemizedModel
                {
                    guid = itemized.guid
                };
                return _invoiceService.FindInvoiceLine(invoiceItemizedModel);
            }

            if (_invoiceComboItemizedRepo.Exist(x => x.guid == itemized.guid))
            {
                _invoiceComboItemizedRepo.UpdateStatus(KitchenItemStatus.COMPLETED, itemized.guid);
                itemized.status = KitchenItemStatus.COMPLETED;
                var invoiceComboItemizedModel = new InvoiceComboItemizedModel
                {
                    guid = itemized.guid
                };
                return _invoiceService.FindInvoiceLine(invoiceComboItemizedModel);
            }

            return new InvoiceLine();
        }

        /// <summary>
        /// Reads every section and the table on each call. Returns null when no section has the
        /// table's section_id.
        /// </summary>
        private SectionModel GetSectionByTableId(int tableId)
        {
            var sections = _sectionService.Read().section;
            var table = _tableService.Read(tableId);

            return sections.FirstOrDefault(x => x.id == table.section_id);
        }

        /// <summary>
        /// The optional flags pick the outputs: order controls the order slip and kitchen controls
        /// labels plus both kinds of kitchen slip. The checks run in a fixed order, and each early
        /// return skips everything after it.
        /// </summary>
        public void Process(Domain.Entities.Invoice invoice, bool duplicate = false, bool order = true, bool kitchen = true)
        {
            // Duplicates produce nothing unless kitchen_print_override is set.
            if (invoice.is_duplicate && !invoice.kitchen_print_override) { return; }
            if (invoice.invoice_line == null) { return; }
            // At least one line must be in a state other than Deleted.
            if (invoice.invoice_line.Count(x => x.state != ObjectState.Deleted) < 1) { return; }
            // The kitchen display gets the invoice before the cancel-slip checks. So the display
            // updates even when those checks later stop all printing.
            if (AppDb.config.kitchen_display_system && !invoice.is_duplicate)
            {
                invoice.PushKitchenInvoices(_invoiceService);
            }

            // With cancel slips off, an invoice whose lines are all Deleted or Cancelled stops
            // here. For example, one cancelled line plus one deleted line gives a count of 0.
            if (!AppDb.config.kitchen_print_cancel_slip
                && invoice.invoice_line.Count(x => x.state != ObjectState.Deleted && x.state != ObjectState.Cancelled) < 1)
            {
                return;
            }
            //Check if only cancel order and no confirmation to print slip 
            if (!AppDb.config.kitchen_print_cancel_slip)
            {
                //only check whole bundle compare to kitchen slip (WHOLE BUNDLE CAN ONLY CHECK BY THE INVOICE_COMBO_ITEMIZED INSTEAD OF INVOICE ITEMIZED) 
                if (invoice.invoice_line.Where(x => x.item.type == ItemType.Combo).SelectMany(x => x.invoice_combo_itemized).Count(x => x.state == ObjectState.Printed) < 1)
                {
                    //check without combo product
                    if (invoice.invoice_line.Where(x => x.item.type != ItemType.Combo).SelectMany(x => x.invoice_itemized).Count(x => x.state == ObjectState.Printed) < 1)
                    {
                        // Reached when no itemized entry of either kind is in the Printed state.
                        // Then nothing prints, not even the order slip.
                        return;
                    }
                }

            }

            // The order slip comes before the kitchen_print check, so it still prints when kitchen
            // printing is turned off.
            if (order) { PrintOrderSlip(invoice); }
            if (!AppDb.config.kitchen_print) { return; }
            // Labels go first, then per-line slips, then consolidated slips. Each of the three
            // steps checks its own config flag.
            if (kitchen) { PrintLabel(invoice); }
            if (kitchen) { PrintLineKitchenSlip(invoice); }
            if (kitchen) { PrintConsolidateKitchenSlip(invoice); }
        }

        /// <summary>
        /// Returns early only when itemized slips are on and consolidated slips are off. With both
        /// flags off, consolidated slips still print. It sends one slip per non-ZPL Kitchen or
        /// Service printer, holding only the lines that printer should receive.
        /// </summary>
        private void PrintConsolidateKitchenSlip(Domain.Entities.Invoice invoice, bool duplicate = false)
        {
            if (AppDb.config.kitchen_itemized_slip && !AppDb.config.kitchen_consolidated_slip) { return; }

            var section = new SectionModel();

            // An invoice without a table (table_id 0) keeps the new SectionModel and skips the
            // section lookup.
            if (invoice.table_id != 0)
            {
                section = GetSectionByTableId(invoice.table_id);
            }

            foreach (var printer in _printerModels.Where(x => !x.is_zpl && (x.type == PrinterType.Kitchen || x.type == PrinterType.Service)))
            {
                // A printer takes the invoice when any of these holds: there is no section or
                // table, the printer lists no sections, or its list contains the table's section.
                // For example, section_ids [2,3] with a table in section 5 skips the printer.
                if (section.id == 0 || invoice.table_id == 0 || printer.section_ids.Count <= 0 || printer.section_ids.Contains(section.id))
                {
                    // Filtering assigns a new invoice_line list to this copy, so the caller's
                    // invoice keeps its own list for the next printer and for later steps.
                    var iv = new Domain.Entities.Invoice(invoice);

                    // With combo printing on, the whole line must match this printer. A combo line
                    // keeps only components whose item names at least one known non-ZPL printer,
                    // and is dropped when none remain.
                    if (AppDb.config.kitchen_print_combo)
                    {
                        iv.invoice_line = invoice.invoice_line
                        .Where(x => _printerService.Match(printer.id, x))
                        .Select(x =>
                        {

                            var il = new InvoiceLine(x);

                            if (x.item.type == ItemType.Combo && x.invoice_combo_itemized != null)
                            {
                                il.invoice_combo_itemized = x.invoice_combo_itemized
                                .Where(combo =>
                                {
                                    // A component with no item or no printer_id is never printed
                                    // here.
                                    if (string.IsNullOrEmpty(combo.combo_item?.item?.printer_id))
                                        return false;

                                    // Ids are compared as text against the trimmed token. An empty
                                    // token from a double space matches no printer.
                                    return combo.combo_item.item.printer_id
                                    .Split(' ')
                                    .Select(id => _printerModels.FirstOrDefault(p => p.id.ToString() == id.Trim()))
                                    .Any(p => p != null && !p.is_zpl);
                                })
                                .ToList();

                                if (!il.invoice_combo_itemized.Any())
                                    return null;

                                return il;
                            }

                            // A plain line needs at least one known non-ZPL printer in its item's
                            // printer_id. This can be any such printer; Match above decides
                            // whether this printer gets the line.
                            if (!x.item.printer_id.Split(' ')
                            .Select(id => _printerModels.FirstOrDefault(p => p.id.ToString() == id.Trim()))
                            .Any(p => p != null && !p.is_zpl))
                                return null;

                            return il;
                        })
                        .Where(x => x != null)
                        .ToList();
                    }
                    else
                    {
                        // With combo printing off, the combo parent line is not matched against
                        // the printer. Each component is matched on its own, and the kept
                        // components get trimmed names, with an empty alias replaced by the name.
                        iv.invoice_line = invoice.invoice_line
                        .Select(x =>
                        {
                            var il = new InvoiceLine(x);

                            //its combo
                            if (x.item.type == ItemType.Combo)
                            {
                                //modify combo item name
                                if ((x.invoice_combo_itemized != null))
                                {
                                    var modifyParentItemNamee = x.item.name.Trim();
                                    var modifyParentItemAliasName = !string.IsNullOrWhiteSpace(x.item.alias) ? x.item.alias.Trim() : x.item.name.Trim();



                                    il.invoice_combo_itemized = x.invoice_combo_itemized.Where(
                                       combo =>
                                       {
                                           if (!_printerService.Match(printer.id, combo))
                                               return false;

                                           if (string.IsNullOrEmpty(combo.combo_item?.item?.printer_id))
                                               return false;

                                           return combo.combo_item.item.printer_id
                                           .Split(' ')
                                           .Select(id => _printerModels.FirstOrDefault(p => p.id.ToString() == id.Trim()))
                                           .Any(p => p != null && !p.is_zpl);
                                       })
                                       .Select(
                                       combo =>
                                       {
                                           // Names are trimmed and the alias filled in on the
                                           // constructed component model, and that model is what
                                           // goes into the slip's line.
                                           var modifyComboiItem = new InvoiceComboItemizedModel(combo);
                                           if (modifyComboiItem.combo_item?.item != null)
                                           {
                                               var modifyChildComboItemName = modifyComboiItem.combo_item.item.name.Trim();
                                               var modifyChildComboItemAliasName = !string.IsNullOrWhiteSpace(modifyComboiItem.combo_item.item.alias) ? modifyComboiItem.combo_item.item.alias.Trim() : modifyComboiItem.combo_item.item.name.Trim();

                                               modifyComboiItem.combo_item.item.name = modifyChildComboItemName;
                                               modifyComboiItem.combo_item.item.alias = modifyChildComboItemAliasName;
                                           }
                                           return modifyComboiItem;
                                       }
                                   ).ToList();
                                }

                                // A combo line with a null or empty component list after filtering
                                // is dropped.
                                if (!(il.invoice_combo_itemized?.Any() == true))
                                    return null;

                                return il;
                            }

                            // Plain lines must match this printer directly.
                            if (!_printerService.Match(printer.id, x))
                                return null;


                            if (!x.item.printer_id
                            .Split(' ')
                            .Select(id => _printerModels.FirstOrDefault(p => p.id.ToString() == id.Trim()))
                            .Any(p => p != null && !p.is_zpl))
                                return null;

                            return il;
                        })
                        .Where(x => x != null)
                        .ToList();
                    }
                    // A printer whose filtered copy has no lines gets no slip.
                    if (iv.invoice_line != null && iv.invoice_line.Count >= 1)
                    {
                        // This check reads the setting through _configService rather than
                        // AppDb.config. The printer is skipped when every line left in the copy is
                        // Cancelled.
                        if (!_configService.Read().kitchen_print_cancel_slip && iv.invoice_line.Count(x => x.state != ObjectState.Cancelled) < 1)
                            continue;

                        if (iv.invoice_line.Count(x => x.state != ObjectState.Deleted) >= 1)
                        {
                            // The sequence is sorted on the copy. Then printer, invoice and
                            // duplicate are all set on the shared slip before print, so nothing
                            // from the previous printer carries over.
                            _printerService.SortPrintingSequence(iv);
                            _kitchenSlip.printer = printer;
                            _kitchenSlip.invoice = iv;
                            _kitchenSlip.duplicate = duplicate;
                            _kitchenSlip.print();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs order_slip enabled and at least one line that is neither Cancelled nor Deleted. An
        /// override printer name prints exactly one copy there. Otherwise each printer from
        /// FindOrderPrinter that has a name gets order_print_time copies.
        /// </summary>
        private void PrintOrderSlip(Domain.Entities.Invoice invoice, bool duplicate = false)
        {
            if (!AppDb.config.order_slip) { return; }
            if (invoice.invoice_line.Count(x => x.state != ObjectState.Cancelled && x.state != ObjectState.Deleted) < 1) { return; }
            _printerService.SortPrintingSequence(invoice);
            _orderListSlip.invoice = invoice;
            _orderListSlip.config = _configService.Read();
            _orderListSlip.duplicate = duplicate;

            if (string.IsNullOrEmpty(invoice.order_list_override_printer_name))
            {
                var printers = _printerService.FindOrderPrinter(invoice);
                // A value of 0 means one copy. For example, 2 copies on two named printers gives 4
                // prints, and a negative value gives none.
                int print_time = AppDb.config.order_print_time == 0 ? 1 : AppDb.config.order_print_time;

                foreach (var printer in printers.printer)
                {
                    for (int i = 1; i <= print_time; i++)
                    {
                        if (!string.IsNullOrEmpty(printer.printer_name)) { _orderListSlip.print(printer.printer_name); }
                    }
                }
            }
            else
            {
                _orderListSlip.print(invoice.order_list_override_printer_name);
            }
        }

        /// <summary>
        /// Prints one itemized slip per line per assigned Kitchen or Bar printer that is not ZPL.
        /// When combo printing is off, a combo is split into component lines, and identical
        /// components are merged into one line with a quantity.
        /// </summary>
        private void PrintLineKitchenSlip(Domain.Entities.Invoice invoice, bool duplicate = false)
        {
            if (!AppDb.config.kitchen_itemized_slip) { return; }
            foreach (var line in invoice.invoice_line.Where(x => x.state != ObjectState.Deleted))
            {
                // Cancelled lines print only when cancel slips are enabled.
                if (!AppDb.config.kitchen_print_cancel_slip && line.state == ObjectState.Cancelled) { continue; }
                if (string.IsNullOrEmpty(line.item.printer_id)) { continue; }
                var printerIds = ExtractPrinterIdList(line);

                if (printerIds.Count < 1) { continue; }
                // A line with neither kind of itemized entry has nothing to print.
                if (line.invoice_itemized == null && line.invoice_combo_itemized == null) { continue; }

                // With combo printing off, each distinct component becomes its own standard line,
                // sent to the component item's printers instead of the parent's.
                if (line.item.type == ItemType.Combo && !AppDb.config.kitchen_print_combo && line.invoice_combo_itemized != null)
                {
                    var modifyParentItemNamee = line.item.name.Trim();
                    var modifyParentItemAliasName = !string.IsNullOrWhiteSpace(line.item.alias) ? line.item.alias.Trim() : line.item.name.Trim();
                    // Components group by item id, remark (null counts as empty) and modifier ids
                    // joined in order. For example, two components of the same item with remark
                    // "no ice" and modifiers [4,7] form one group with Count 2, while modifiers
                    // listed as [7,4] form a separate group.
                    var groups = line.invoice_combo_itemized
                    .GroupBy(x => new
                    {
                        item_id = x.combo_item.item.id,
                        remark = x.remark ?? "",
                        modifier_key = x.invoice_itemized_modifier != null
                            ? string.Join(",", x.invoice_itemized_modifier.Select(m => m.id))
                            : ""
                    })
                    .Select(x => new { Item = x.First(), Count = x.Count() });

                    foreach (var group in groups)
                    {
                        // A component item without printer ids is left off every slip.
                        if (string.IsNullOrEmpty(group.Item.combo_item.item.printer_id)) { continue; }

                        var modifyChildComboItemName = group.Item.combo_item.item.name.Trim();
                        var modifyChildComboItemAliasName = !string.IsNullOrWhiteSpace(group.Item.combo_item.item.alias) ? group.Item.combo_item.item.alias.Trim() : group.Item.combo_item.item.name.Trim();
                        // The built line is marked Printed and its quantity is the group size. Its
                        // item is a standard item that carries the component's id, printer ids,
                        // trimmed name and alias.
                        var comboItemizedItem = new InvoiceLine()
                        {
                            item = new ItemModel()
                            {
                                id = group.Item.combo_item.item.id,
                                printer_id = group.Item.combo_item.item.printer_id,
                                name = modifyChildComboItemName,
                                type = ItemType.Standard,
                                alias = modifyChildComboItemAliasName,
                            },
                            state = ObjectState.Printed,
                            quantity = group.Count,
                            uom_type = UomType.Unit

                        };

                        // Creates one itemized entry per grouped component. Each entry reloads the
                        // modifiers of the group's first component, so the read runs once per
                        // entry.
                        comboItemizedItem.invoice_itemized = Enumerable.Range(0, group.Count)
                            .Select(_ => new InvoiceItemizedModel
                            {
                                state = ObjectState.Printed,
                                remark = group.Item.remark,
                                invoice_itemized_modifier = _invoiceItemizedModifierService.Read(
                                    group.Item.id, false, false
                                )
                            })
                            .ToList();

                        var comboItemizedPrinterIdList = ExtractPrinterIdList(comboItemizedItem);
                        foreach (var printer_id in comboItemizedPrinterIdList)
                        {
                            PrinterModel printer = _printerModels.FirstOrDefault(x => x.id == printer_id);

                            if (printer != null)
                            {
                                // Only Kitchen and Bar printers are used here, unlike the
                                // consolidated slip, which uses Kitchen and Service.
                                if (printer.type == PrinterType.Kitchen || printer.type == PrinterType.Bar)
                                {
                                    if (!printer.is_zpl)
                                    {
                                        ItemizedPrintWorker(printer, invoice, comboItemizedItem, duplicate);
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {

                    foreach (var printer_id in printerIds)
                    {
                        PrinterModel printer = _printerModels.FirstOrDefault(x => x.id == printer_id);
                        if (printer != null)
                        {
                            if (printer.type == PrinterType.Kitchen || printer.type == PrinterType.Bar)
                            {
                                if (!printer.is_zpl)
                                {
                                    // The line and item are copied before the alias default and
                                    // the component filter. This leaves the invoice's own line
                                    // unchanged for the other printers and for the consolidated
                                    // slip.
                                    if (line.item.type == ItemType.Combo && AppDb.config.kitchen_print_combo)
                                    {
                                        InvoiceLine iv_line = new InvoiceLine(line);
                                        iv_line.item = new ItemModel(line.item);

                                        if (AppDb.config.kitchen_display_alias && string.IsNullOrWhiteSpace(iv_line.item.alias))
                                        {
                                            iv_line.item.alias = iv_line.item.name;
                                        }

                                        if (iv_line.invoice_combo_itemized != null)
                                        {
                                            iv_line.invoice_combo_itemized = iv_line.invoice_combo_itemized.Where(x =>
                                            {
                                                if (string.IsNullOrEmpty(x.combo_item?.item?.printer_id))
                                                    return false;

                                                // Here the tokens are parsed to integers, and empty
                                                // tokens and tokens that are not numbers are dropped
                                                // before the printer lookup.
                                                return x.combo_item.item.printer_id
                                                .Split(' ')
                                                .Where(id => !string.IsNullOrWhiteSpace(id))
                                                .Select(id => int.TryParse(id.Trim(), out int pid) ? pid : 0)
                                                .Where(id => id != 0)
                                                .Select(id => _printerModels.FirstOrDefault(p => p.id == id))
                                                .Any(p => p != null && !p.is_zpl);
                                            }).ToList();
                                        }
                                        // If filtering removed every component, no slip is sent to
                                        // this printer.
                                        if (iv_line.invoice_combo_itemized != null && iv_line.invoice_combo_itemized.Any())
                                        {
                                            ItemizedPrintWorker(printer, invoice, iv_line, duplicate);
                                        }
                                    }
                                    else
                                    {
                                        ItemizedPrintWorker(printer, invoice, line, duplicate);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every label to print, then sends each one to each ZPL printer named by its
        /// item. Each label gets a position string "n/total". For example, three labels give "1/3",
        /// "2/3" and "3/3", and a label sent to two printers carries the same position on both.
        /// </summary>
        private void PrintLabel(Domain.Entities.Invoice invoice)
        {
            if (!AppDb.config.label_print) { return; }
            var buffer = new List<(InvoiceLine line, InvoiceItemizedModel itemized, ItemModel item)>();

            // Every line is scanned whatever its state, but only entries in the Printed state
            // become labels.
            foreach (var line in invoice.invoice_line)
            {
                if (line.item.type == ItemType.Combo)
                {
                    if (line.invoice_combo_itemized != null)
                    {
                        foreach (var combo in line.invoice_combo_itemized.Where(x => x.state == ObjectState.Printed))
                        {
                            // A component without a combo item or item cannot be labelled and is
                            // skipped.
                            if (combo?.combo_item?.item == null) continue;
                            var cipid = combo.combo_item.item.printer_id;
                            // A component qualifies when its item's printer_id names at least one
                            // known ZPL printer.
                            bool add = cipid != null && cipid.Split(' ')
                                .Where(id => !string.IsNullOrWhiteSpace(id))
                                .Select(id => int.TryParse(id.Trim(), out int pid) ? pid : 0)
                                .Where(id => id != 0)
                                .Select(id => _printerModels.FirstOrDefault(x => x.id == id))
                                .Any(p => p != null && p.is_zpl);

                            if (add)
                            {
                                // Each qualifying component becomes its own line with quantity 1,
                                // copying the fields the label template may use from the
                                // component's item.
                                var il = new InvoiceLine
                                {
                                    item = new ItemModel
                                    {
                                        id = combo.combo_item.item.id,
                                        name = combo.combo_item.item.name,
                                        alias = combo.combo_item.item.alias,
                                        printer_id = combo.combo_item.item.printer_id,
                                        price = combo.combo_item.item.price,
                                        type = combo.combo_item.item.type,
                                    },
                                    state = combo.state,
                                    quantity = 1,
                                };

                                // Each label entry gets a fresh guid, the current time and the
                                // component item's price for all price fields, with status
                                // NEW_ORDER.
                                var iv = new InvoiceItemizedModel
                                {
                                    state = combo.state,
                                    remark = combo.remark,
                                    invoice_itemized_modifier = combo.invoice_itemized_modifier,
                                    guid = Guid.NewGuid().ToString(),
                                    actual_price = combo.combo_item.item.price,
                                    actual_price_before_discount = combo.combo_item.item.price,
                                    unit_price = combo.combo_item.item.price,
                                    created_at = DateTime.Now,
                                    updated_at = DateTime.Now,
                                    status = KitchenItemStatus.NEW_ORDER
                                };

                                buffer.Add((il, iv, il.item));
                            }
                        }
                    }
                }
                else if (line.invoice_itemized != null)
                {
                    // For plain lines the whole line qualifies through its item's printer ids.
                    // Then each of its Printed itemized entries gives one label.
                    var ipid = line.item?.printer_id;
                    if (ipid != null && ipid.Split(' ')
                        .Where(id => !string.IsNullOrWhiteSpace(id))
                        .Select(id => int.TryParse(id.Trim(), out int pid) ? pid : 0)
                        .Where(id => id != 0)
                        .Select(id => _printerModels.FirstOrDefault(x => x.id == id))
                        .Any(p => p != null && p.is_zpl))
                    {
                        foreach (var itemized in line.invoice_itemized.Where(x => x.state == ObjectState.Printed))
                        {
                            buffer.Add((line, itemized, line.item));
                        }
                    }
                }
            }

            if (!buffer.Any()) return;

            // The total counts labels, not printouts, so a label sent to two printers adds one to
            // it.
            var total = buffer.Count;

            for (int i = 0; i < total; i++)
            {
                var (line, itemized, modelInfo) = buffer[i];

                var printers = modelInfo.printer_id
                    .Split(' ')
                    .Where(id => !string.IsNullOrWhiteSpace(id))
                    .Select(id => int.TryParse(id.Trim(), out int pid) ? pid : 0)
                    .Where(id => id != 0)
                    .Select(id => _printerModels.FirstOrDefault(x => x.id == id))
                    .Where(p => p != null && p.is_zpl);

                foreach (var printer in printers)
                {
                    ZebraPrintWorker(printer, invoice, line, itemized, $"{i + 1}/{total}");
                }
            }
        }

        /// <summary>
        /// Does not send data to the printer itself. It renders the printer's template into a ZPL
        /// file in the temp location and makes sure the ZPrint process is running.
        /// </summary>
        private void ZebraPrintWorker(PrinterModel printer, Domain.Entities.Invoice invoice, InvoiceLine line, InvoiceItemizedModel itemized, string index)
        {
            var source = Location.TemplatePrintZebra(printer.template_filename);
            // A printer without an existing template file gets no label, and no error is raised.
            if (!File.Exists(source)) { return; }

            var lines = File.ReadAllText(source, Encoding.UTF8);
            var code = _zplHelper.Render(lines, invoice, line.item, itemized, index);

            // The file name is the printer name plus a timestamp to the millisecond, with the ZPL
            // extension.
            var filename = $"{printer.printer_name}.{DateTime.Now.ToString("yyyyMMddHHmmssfff")}.ZPL";
            var destination = Location.TempPrintZebra(filename);
            File.WriteAllText(destination, code, Encoding.UTF8);

            try
            {
                if (System.Diagnostics.Process.GetProcessesByName("ZPrint").LongLength == 0) //Safeguard to prevent from calling background process x4 time
                    System.Diagnostics.Process.Start(Location.NativeZPrint());
            }
            catch (Exception ex)
            {
                // A failure to start the process is reported to Sentry and swallowed. The rendered
                // file stays on disk.
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Splits the item's printer_id on spaces and keeps the tokens that parse as integers, in
        /// order. For example, "3 5 x" gives [3,5], and "3 3" gives [3,3], which means callers
        /// print twice to printer 3.
        /// </summary>
        private List<int> ExtractPrinterIdList(InvoiceLine line)
        {
            var items = new List<int>();

            if (string.IsNullOrEmpty(line.item.printer_id)) { return items; }

            var ids = line.item.printer_id.Trim().Split(' ');
            foreach (var id in ids)
            {
                int id_int;
                if (int.TryParse(id, out id_int))
                {
                    items.Add(id_int);
                }
            }

            return items;
        }

        /// <summary>
        /// Same parsing as ExtractPrinterIdList, applied to kds_printer_id. An empty value gives an
        /// empty list.
        /// </summary>
        private List<int> ExtractKdsPrinterIdList(InvoiceLine line)
        {
            var items = new List<int>();

            if (string.IsNullOrEmpty(line.item.kds_printer_id)) { return items; }

            var ids = line.item.kds_printer_id.Trim().Split(' ');
            foreach (var id in ids)
            {
                int id_int;
                if (int.TryParse(id, out id_int))
                {
                    items.Add(id_int);
                }
            }

            return items;
        }

        /// <summary>
        /// Re-initializes the shared itemized slip with this call's values before printing, so each
        /// slip reflects only the arguments of its own call.
        /// </summary>
        private void ItemizedPrintWorker(PrinterModel printer, Domain.Entities.Invoice invoice, InvoiceLine line, bool duplicate = false, bool isCompleted = false)
        {
            _kitchenItemizedSlip.Initialize(isCompleted, invoice, duplicate, line, printer);
            _kitchenItemizedSlip.print();
        }
    }
}
