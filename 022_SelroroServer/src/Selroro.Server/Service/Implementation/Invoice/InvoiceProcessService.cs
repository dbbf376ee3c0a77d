/*
 * Routes invoice requests from point-of-sale clients by their action code and runs each one
 * through a fixed sequence of services for tables, kitchen tickets, history, till, payments,
 * customers, QR-code orders and printing. Process is the single dispatcher. Most branches first
 * normalise the invoice with Repair, or with CalibrateOnly for preview invoices, then persist it,
 * print, and push updates through HubManager. Validate checks a request against the stored
 * invoice, table occupancy and timestamps, and can replace the invoice with an error or the
 * current stored state; it calls Process itself to return a merged invoice. For invoices with a
 * customer, a background work item stores a transaction and then tries to post every stored
 * transaction to the identity server.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Selroro.Identity.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Flurl;
using Flurl.Http;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Infrastructure;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Service.Implementation.Kitchen;
using Selroro.Server.Socket;
using Selroro.Server.Printing;
using Selroro.License.Client.Service;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Domain.Models;
using Selroro.Interfaces;
using Selroro.Server.Extensions;
using Selroro.Server.Utils;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Service.Implementation.Qrcode;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Service.Implementation.Voucher;
using Selroro.Server.Service.Implementation.Coupon;
using Selroro.Server.Workers;
using Selroro.Server.Service.Implementation.Marketing.Newsletter.Notification;
using System.Threading;
using Selroro.Server.Service.Implementation.License;
using Action = Selroro.Server.Domain.Enum.Action;
using Status = Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Enum.State;

namespace Selroro.Server.Service.Implementation.Invoice
{
    /// <summary>
    /// Check and Reprint overwrite the shared _receipt field before they print. All other work is
    /// delegated to the injected services.
    /// </summary>
    public class InvoiceProcessService
    {
        private readonly InvoiceService _invoiceService;
        private readonly TableService _tableService;
        private readonly InvoiceHistoryService _invoiceHistoryService;
        private readonly KitchenService _kitchenService;
        private readonly PrinterService _printerService;
        private readonly InvoiceRepo _invoiceRepo;
        private readonly CustomerPurchaseHistoryService _customerPurchaseHistoryService;
        private readonly CustomerSpendHistoryService _customerSpendHistoryService;
        /// <summary>
        /// Check and Reprint assign both invoice and config on this shared instance immediately
        /// before calling print, so those assignments must stay ahead of their print loops.
        /// </summary>
        private readonly Receipt _receipt;
        private readonly ConfigService _configService;
        private readonly InvoiceSignatureService _invoiceSignatureService;
        private readonly PrintService _printService;
        private readonly TableReservationMiscService _tableReservationMiscService;
        private readonly TableRepo _tableRepo;
        private readonly LicenseAuthService _licenseAuthService;
        private readonly QRcodeOrderService _qRcodeOrderService;
        private readonly IdentityService _identityService;
        private readonly PaymentService _paymentService;
        private readonly VoucherItemizedService _voucherItemizedService;
        private readonly CouponProcessService _couponProcessService;
        private readonly NotificationProcessService _notificationProcessService;
        private readonly OperationManager _operationManager;

        /// <summary>
        /// Used only by SaveAndSyncTransaction. Its queued work item builds its own scope and
        /// resolves fresh InvoiceService and TransactionRequestRepo instances there instead of
        /// using the injected ones.
        /// </summary>
        IServiceScopeFactory Services { get; }

        /// <summary>
        /// Stores every collaborator and calls none of them, so construction has no side effects.
        /// </summary>
        public InvoiceProcessService(InvoiceService invoiceService, TableService tableService, InvoiceHistoryService invoiceHistoryService, KitchenService kitchenService, PrinterService printerService, InvoiceRepo invoiceRepo, CustomerPurchaseHistoryService customerPurchaseHistoryService, CustomerSpendHistoryService customerSpendHistoryService, Receipt receipt, ConfigService configService, InvoiceSignatureService invoiceSignatureService, PrintService printService, TableReservationMiscService tableReservationMiscService, TableRepo tableRepo, LicenseAuthService licenseAuthService, QRcodeOrderService qRcodeOrderService, IdentityService identityService, PaymentService paymentService, VoucherItemizedService voucherItemizedService, CouponProcessService couponProcessService, NotificationProcessService notificationProcessService, OperationManager operationManager, IServiceScopeFactory services)
        {
            _invoiceService = invoiceService;
            _tableService = tableService;
            _invoiceHistoryService = invoiceHistoryService;
            _kitchenService = kitchenService;
            _printerService = printerService;
            _invoiceRepo = invoiceRepo;
            _customerPurchaseHistoryService = customerPurchaseHistoryService;
            _customerSpendHistoryService = customerSpendHistoryService;
            _receipt = receipt;
            _configService = configService;
            _invoiceSignatureService = invoiceSignatureService;
            _printService = printService;
            _tableReservationMiscService = tableReservationMiscService;
            _tableRepo = tableRepo;
            _licenseAuthService = licenseAuthService;
            _qRcodeOrderService = qRcodeOrderService;
            _identityService = identityService;
            _paymentService = paymentService;
            _voucherItemizedService = voucherItemizedService;
            _couponProcessService = couponProcessService;
            _notificationProcessService = notificationProcessService;
            _operationManager = operationManager;
            Services = services;
        }

        /// <summary>
        /// Returns whatever the chosen handler returns. This can be a different object from the
        /// argument: Merge and Combine results, Duplicate's copy, the cached QR invoice, or an
        /// empty Invoice from Void. An action with no case returns the request with
        /// Invoice_Action_Not_Found.
        /// </summary>
        public Domain.Entities.Invoice Process(Domain.Entities.Invoice invoice)
        {
            switch (invoice.action)
            {
                case InvoiceAction.Repair:
                    return this.Repair(invoice);
                case InvoiceAction.Save:
                    return this.Save(invoice);
                case InvoiceAction.Create:
                    return this.Create(invoice);
                case InvoiceAction.Payment_Worker:
                    return this.PaymentWorker(invoice);
                case InvoiceAction.Check:
                    return this.Check(invoice);
                case InvoiceAction.Void:
                    return this.Void(invoice, invoice.etc);
                case InvoiceAction.Switch:
                    return this.Switch(invoice);
                case InvoiceAction.Reprint:
                    return this.Reprint(invoice);
                case InvoiceAction.Display:
                    return this.Display(invoice);
                case InvoiceAction.Merge:
                    return this.Merge(invoice);
                case InvoiceAction.Calculate:
                    return this.Calculate(invoice);
                case InvoiceAction.Delivery:
                    return this.Delivery(invoice);
                case InvoiceAction.Payment:
                    // Non-preview invoices are repaired and then calculated again, because Repair
                    // calculates before its identity and voucher steps. Preview invoices only get
                    // CalibrateOnly, which never calls Calculate, so the totals they carry are not
                    // recomputed here.
                    if (invoice.type != InvoiceType.Preview)
                    {
                        this.Repair(invoice);
                        _invoiceService.Calculate(invoice);
                    }
                    else
                    {
                        this.CalibrateOnly(invoice);
                    }
                    // This runs after Repair or CalibrateOnly, which turn a null line list into an
                    // empty one. A cart with zero lines therefore stops with Cart_Empty before any
                    // OTP check or payment work.
                    if (invoice.invoice_line is null || invoice.invoice_line.Count < 1)
                    {
                        invoice.error = ErrorHelper.Select(ErrorCode.Cart_Empty);
                        return invoice;
                    }
                    // When verification fails, VerifyCustomer has already put the error on the
                    // invoice. The request is returned with that error and nothing is paid.
                    var verifyCustomerRes = VerifyCustomer(invoice);
                    if (!verifyCustomerRes)
                        return invoice;
                    return this.Payment(invoice);
                case InvoiceAction.QRcode_Order_Sync:
                    return this.QRcodeOrderSync(invoice);
                case InvoiceAction.QRcode_Order_Push:
                    return this.QRcodeOrderPush(invoice);
                case InvoiceAction.QRcode_Order_Pending:
                    return this.QRcodeOrderPending(invoice);
                case InvoiceAction.PAYMENT_CHANGE:
                    return this.ChangePayment(invoice);
                case InvoiceAction.Customer_Attach:
                    return this.AddCustomer(invoice);
                case InvoiceAction.Void_And_Duplicate:
                    return this.VoidAndDuplicate(invoice);
                case InvoiceAction.Duplicate:
                    return this.Duplicate(invoice);
            }
            invoice.error = ErrorHelper.Select(ErrorCode.Invoice_Action_Not_Found);
            return invoice;
        }

        /// <summary>
        /// Returns true without any remote call when balance validation is off or the deducted
        /// balance is below the configured minimum. For example, with a minimum of 50, a
        /// deduction_balance of 30 passes at once, while 50 or more goes to the license auth
        /// service for OTP validation.
        /// </summary>
        private bool VerifyCustomer(Domain.Entities.Invoice invoice)
        {
            // validate
            if (!AppDb.config.balance_validation || AppDb.config.balance_validation_min_amount > invoice.deduction_balance)
                return true;
            // invoice.customer and its PhoneNumber are dereferenced here, so a customer must be
            // attached whenever validation applies. The number is split into a country code and a
            // national number for the request.
            var customerValidation = new Auth()
            {
                action = ActionCode.Balance_Validation_OTP_Customer,
                phone_country_code = invoice.customer.PhoneNumber.GetCountryCode(),
                phone_no = invoice.customer.PhoneNumber.GetNationalNumber(),
                otp = invoice.otp
            };
            // The configured message is sent as an override template only when it is non-blank
            // after trimming and contains the [[otp]] placeholder. Otherwise is_template_override
            // keeps its default.
            if (!String.IsNullOrEmpty(AppDb.config.balance_validation_msg.Trim()) && AppDb.config.balance_validation_msg.Contains("[[otp]]"))
            {
                customerValidation.is_template_override = true;
                customerValidation.template = AppDb.config.balance_validation_msg.Trim();
            }
            // The request is tied to the license id read from Licensing.
            customerValidation.license_id = Licensing.Read(false).id;
            var customerValidationRes = _licenseAuthService.Select(customerValidation);
            // Any error returned by the auth service is copied onto the invoice, and false tells
            // Process to stop before payment.
            if (customerValidationRes.error is not null)
            {
                invoice.error = customerValidationRes.error;
                return false;
            }
            return true;
        }

        /// <summary>
        /// InvoiceService.Merge produces the invoice t that is calculated and returned in place of
        /// the argument. Validate uses this action to send back a refreshed invoice when a client's
        /// timestamp is outdated.
        /// </summary>
        private Domain.Entities.Invoice Merge(Domain.Entities.Invoice invoice)
        {
            this.Repair(invoice);
            var t = _invoiceService.Merge(invoice);
            _invoiceService.Calculate(t);
            return t;
        }

        private Domain.Entities.Invoice Create(Domain.Entities.Invoice invoice)
        {
            // Preview invoices get CalibrateOnly and so skip Repair's Calculate. Later in this
            // method they also never claim a table.
            if (invoice.type != InvoiceType.Preview)
            {
                this.Repair(invoice);
            } else
            {
                CalibrateOnly(invoice);
            }
            // Status is forced to Pending whatever the client sent. Payment relies on this method
            // to insert the row and assign the id.
            invoice.status = Status.InvoiceStatus.Pending;
            _invoiceService.Create(invoice);
            // The snapshot taken with ObjectState.Create is the one object passed to the kitchen
            // and to history.
            var invoice_snap = _invoiceService.Compare(invoice, ObjectState.Create);
            // kitchen_print_time sets how many times the same snapshot goes through the kitchen
            // service. With 2 it is processed twice; with 0 the kitchen gets nothing, but history
            // is still written.
            for (int i = 0, n = AppDb.config.kitchen_print_time; i < n; i++)
            {
                // Initialize is called again on every pass before Process.
                _kitchenService.Initialize().Process(invoice_snap);
            }
            _invoiceHistoryService.Create(invoice_snap);
            if (invoice.type != InvoiceType.Preview)
            {
                // Only non-preview invoices mark a table as taken. Previews leave table state
                // untouched.
                _tableService.Set(invoice);
            }
            _qRcodeOrderService.Merge(invoice);
            return invoice;
        }

        private Domain.Entities.Invoice Save(Domain.Entities.Invoice invoice)
        {
            // Here preview invoices get the full Repair, including Calculate, and all other types
            // get only CalibrateOnly.
            if (invoice.type == InvoiceType.Preview) {
                this.Repair(invoice);
            } else {
                CalibrateOnly(invoice);
            }
            // The snapshot from Compare goes to Update, the kitchen loop and history alike, so all
            // three work from one comparison of the request with the stored invoice.
            var snap = _invoiceService.Compare(invoice);
            _invoiceService.Update(invoice, snap);

            for (int i = 0, n = AppDb.config.kitchen_print_time; i < n; i++)
            {
                _kitchenService.Initialize().Process(snap);
            }
            _invoiceHistoryService.Create(snap);
            // Unlike Create, Save sets the table for every invoice type.
            _tableService.Set(invoice);
            _qRcodeOrderService.Merge(invoice);
            return invoice;
        }

        /// <summary>
        /// Returns the request unchanged. Validate still lets Delivery through on a free table or
        /// with no table, and attaches a timestamp.
        /// </summary>
        private Domain.Entities.Invoice Delivery(Domain.Entities.Invoice invoice)
        {
            return invoice;
        }

        /// <summary>
        /// A new invoice (id 0) is created through Create first, which stores it as Pending and
        /// assigns an id; it is then settled with preview-specific skips. An existing invoice is
        /// recalculated, updated from its Compare snapshot and settled with every step, whatever
        /// its type.
        /// </summary>
        private Domain.Entities.Invoice Payment(Domain.Entities.Invoice invoice_clone)
        {
            if (invoice_clone.id == 0)
            {
                if (invoice_clone.type != InvoiceType.Preview) {
                    this.Repair(invoice_clone);
                } else {
                    CalibrateOnly(invoice_clone);
                }
                if (invoice_clone.type != InvoiceType.Preview) {
                    _invoiceService.Calculate(invoice_clone);
                }
                // Create returns the same instance it was given, so this assignment only keeps the
                // id it set. Repair or CalibrateOnly and Calculate are repeated after creation, so
                // the settlement steps below work on the invoice as repaired once it has an id.
                invoice_clone.id = this.Create(invoice_clone).id;
                if (invoice_clone.type != InvoiceType.Preview) {
                    this.Repair(invoice_clone);
                } else {
                    CalibrateOnly(invoice_clone);
                }
                if (invoice_clone.type != InvoiceType.Preview) {
                    _invoiceService.Calculate(invoice_clone);
                }
                // Previews create no till item and are not signed.
                if (invoice_clone.type != InvoiceType.Preview) {
                    _operationManager.CreateTillItem(invoice_clone);

                    _invoiceSignatureService.Process(invoice_clone);
                }
                // voucher itemized
                _voucherItemizedService.Create(invoice_clone);
                // Reservation completion, table reset and both customer history updates run only
                // for non-preview invoices.
                if (invoice_clone.type != InvoiceType.Preview) {
                    _tableReservationMiscService.CompleteReservation(invoice_clone.table_id);
                    this._tableService.Reset(invoice_clone);
                    _customerPurchaseHistoryService.Process(invoice_clone);
                    _customerSpendHistoryService.Process(invoice_clone);
                }
                // These steps run for every type, previews included: customer data sync, removal
                // of the table's QR order, receipt printing and the SMS notifier.
                _identityService.SyncCustomerData(invoice_clone);
                _qRcodeOrderService.Delete(invoice_clone.table_id);
                _printService.Receipt(invoice_clone);
                _notificationProcessService.SmsNotifier(invoice_clone);

                // A customer_id of 0 means no customer, so nothing is sent to the identity server.
                if(invoice_clone.customer_id != 0)
                {
                    // saving transaction to identityserver
                    SaveAndSyncTransaction(invoice_clone.id);
                }
            }
            else
            {
                // An invoice that already exists settles with no preview checks at all, so till,
                // signature, reservation, table reset and history run for any type. The status is
                // not set in this method.
                _invoiceService.Calculate(invoice_clone);
                var invoice_snap = _invoiceService.Compare(invoice_clone);
                _invoiceService.Update(invoice_clone, invoice_snap);
                _operationManager.CreateTillItem(invoice_clone);
                _invoiceSignatureService.Process(invoice_clone);
                _voucherItemizedService.Create(invoice_clone);
                _tableReservationMiscService.CompleteReservation(invoice_clone.table_id);
                this._tableService.Reset(invoice_clone);
                _customerPurchaseHistoryService.Process(invoice_clone);
                _customerSpendHistoryService.Process(invoice_clone);
                _identityService.SyncCustomerData(invoice_clone);
                _qRcodeOrderService.Delete(invoice_clone.table_id);
                _printService.Receipt(invoice_clone);
                _notificationProcessService.SmsNotifier(invoice_clone);
                if (invoice_clone.customer_id != 0)
                {
                    // saving transaction to identityserver
                    SaveAndSyncTransaction(invoice_clone.id);
                }
            }
            return invoice_clone;
        }

        /// <summary>
        /// Repair, the empty-cart check, the cash drawer and customer verification all run before
        /// this method returns. Settlement then runs on a new thread, and the caller gets an empty
        /// Invoice at once rather than the settled one.
        /// </summary>
        private Domain.Entities.Invoice PaymentWorker(Domain.Entities.Invoice invoice)
        {
            Repair(invoice);
            if (invoice.invoice_line is null || invoice.invoice_line.Count < 1)
            {
                invoice.error = ErrorHelper.Select(ErrorCode.Cart_Empty);
                return invoice;
            }

            // opening cash drawer
            if (invoice.type != InvoiceType.Preview) {
                // Only non-preview invoices open the cash drawer. This happens before customer
                // verification is attempted.
                _operationManager.OpenCashDrawer(invoice);
            }

            var verifyCustomerRes = VerifyCustomer(invoice);
            if (!verifyCustomerRes)
                return invoice;

            // Payment keeps mutating this same invoice instance on the new thread after
            // PaymentWorker has returned.
            Thread thread = new Thread(() =>
            {
                this.Payment(invoice);
            });
            thread.Start();

            return new Domain.Entities.Invoice();
        }

        /// <summary>
        /// The steps run in a fixed order: a null line list becomes empty, the reservation is
        /// assigned, InvoiceService.Repiar runs, totals are calculated, then identity and vouchers
        /// are assigned. Because Calculate runs before the last two steps, callers that need totals
        /// reflecting them call Calculate again.
        /// </summary>
        private Domain.Entities.Invoice Repair(Domain.Entities.Invoice invoice)
        {
            if (invoice.invoice_line is null)
            {
                invoice.invoice_line = new List<InvoiceLine>();
            }
            _tableReservationMiscService.Assign(invoice);
            _invoiceService.Repiar(invoice);
            _invoiceService.Calculate(invoice);
            _identityService.Assign(invoice);
            _voucherItemizedService.Repair(invoice);
            return invoice;
        }

        /// <summary>
        /// Does the same as Repair except Calculate, so totals already on the invoice are left as
        /// sent. It is used for preview invoices and is public, unlike Repair.
        /// </summary>
        public Domain.Entities.Invoice CalibrateOnly(Domain.Entities.Invoice invoice)
        {
            if (invoice.invoice_line is null)
            {
                invoice.invoice_line = new List<InvoiceLine>();
            }
            _tableReservationMiscService.Assign(invoice);
            _invoiceService.Repiar(invoice);
            _identityService.Assign(invoice);
            _voucherItemizedService.Repair(invoice);
            return invoice;
        }

        /// <summary>
        /// Only QRcodeOrderPending uses this, right after Repair.
        /// </summary>
        private void Pending(Domain.Entities.Invoice invoice)
        {
            _invoiceService.Pending(invoice);
        }

        /// <summary>
        /// Keeps the request's rounding and grand_total, stores the invoice through Create or Save,
        /// marks the table for payment and prints the check. It then restores the two saved values,
        /// so the returned invoice shows the client's figures rather than the recalculated ones;
        /// the stored record keeps what Create or Save persisted.
        /// </summary>
        private Domain.Entities.Invoice Check(Domain.Entities.Invoice invoice)
        {
            var invoice_rounding = invoice.rounding;
            var invoice_grand_total = invoice.grand_total;

            Repair(invoice);
            // id 0 goes through Create and inserts a new pending invoice; any other id goes
            // through Save. Each of them runs its own Repair or CalibrateOnly again.
            if (invoice.id == 0) {
                this.Create(invoice);
            }
            else {
                this.Save(invoice);
            }
            // The invoice's printing sequence is sorted before it is handed to _receipt for
            // printing.
            this._printerService.SortPrintingSequence(invoice);
            _receipt.invoice = invoice;
            _receipt.config = _configService.Read(false);
            this._tableService.SetStatusPayment(invoice);
            var printer = _printerService.FindCheckPrinter(invoice);
            // Printing needs at least one check printer and at least one line whose item has
            // is_print set. Each printer with a non-empty name gets one print, so an invoice whose
            // items all have is_print false prints nothing.
            if (printer.printer.Count > 0)
                if (invoice.invoice_line.Any(x => x.item.is_print))
                    foreach (var p in printer.printer)
                        if (!string.IsNullOrEmpty(p.printer_name))
                            _receipt.print(p.printer_name);

            // Restores the values captured before Repair and Calculate changed them.
            invoice.rounding = invoice_rounding;
            invoice.grand_total = invoice_grand_total;
            return invoice;
        }

        /// <summary>
        /// Works from the stored invoice read by id, not from the client's copy. It creates a
        /// delete snapshot, cancels kitchen work if the invoice is pending, writes history,
        /// reverses customer history if paid, resets the table, deletes the invoice, removes till
        /// items and the QR order, then notifies clients.
        /// </summary>
        private Domain.Entities.Invoice Void(Domain.Entities.Invoice invoice, Etc etc)
        {
            Repair(invoice);
            var invoice_get = _invoiceService.Read(invoice.id, false);
            // The snapshot taken with ObjectState.Delete goes to the kitchen only while the stored
            // status is Pending, so voiding a paid invoice sends nothing to the kitchen.
            var invoice_snap = _invoiceService.Compare(invoice_get, ObjectState.Delete);
            if (invoice_snap.status == Status.InvoiceStatus.Pending)
            {
                for (int i = 0, n = AppDb.config.kitchen_print_time; i < n; i++)
                {
                    _kitchenService.Initialize().Process(invoice_snap);
                }
            }
            _invoiceHistoryService.Create(invoice_snap);
            invoice_get.action = Action.InvoiceAction.Void;
            // Only paid invoices have spend and purchase history to reverse.
            if (invoice_get.status == Status.InvoiceStatus.Paid)
            {
                _customerSpendHistoryService.Void(invoice_get);
                _customerPurchaseHistoryService.Void(invoice_get);
            }
            _tableService.Reset(invoice_get);
            // A missing etc is replaced with a new Etc before the voided_at stamp is set.
            // VoidAndDuplicate sets invoice.etc to the same object it passes as etc, so in that
            // path the stamp lands on the object Delete receives.
            if (etc == null)
                etc = new Etc();
            etc.voided_at = DateTime.Now;
            _invoiceService.Delete(invoice_snap, invoice.etc);
            // Till items for the invoice id are removed whatever the payment method.
            _operationManager.DeleteTillByInvoiceId(invoice_snap.id);
            _qRcodeOrderService.Delete(invoice_get.table_id);
            // Voiding a paid invoice syncs the customer transaction and pushes the whole invoice
            // list. Any other invoice only has its own update pushed to its device.
            if (invoice_get.status == Status.InvoiceStatus.Paid)
            {
                if(invoice_get.customer_id != 0)
                {
                    // saving transaction to identityserver
                    SaveAndSyncTransaction(invoice_get.id);
                }
                HubManager.PushInvoices(_invoiceService);
            }
            else
            {
                HubManager.PushInvoice(invoice_get.id, invoice_get.device_uuid, _invoiceService);
            }
            // An empty Invoice with no error is what VoidAndDuplicate treats as a successful void.
            return new Domain.Entities.Invoice();
        }

        /// <summary>
        /// Refuses with TABLE_IN_USE_350 when the invoice's table exists and is not Free. Otherwise
        /// it returns a copy of the stored invoice marked as a duplicate child, with its payments
        /// moved to payment_history. This method itself saves nothing.
        /// </summary>
        private Domain.Entities.Invoice Duplicate(Domain.Entities.Invoice invoice)
        {
            if (_tableService.Exist(invoice.table_id))
            {
                TableModel table = _tableService.Read(invoice.table_id);
                if (table.status != Status.TableStatus.Free)
                {
                    invoice.error = ErrorHelper.Select(ErrorCode.TABLE_IN_USE_350);
                    return invoice;
                }
            }
            var invoice_get = _invoiceService.Read(invoice.id, false);
            // etc is built before StripId runs, so parent_invoice_id still captures the original
            // id.
            invoice_get.etc = new Etc()
            {
                parent_invoice_id = invoice_get.id,
                is_child = true
            };
            _invoiceService.StripId(invoice_get);
            // The old payments are kept only as history, and the copy starts with an empty payment
            // list.
            invoice_get.payment_history = invoice_get.payment;
            invoice_get.payment = new List<PaymentModel>();
            invoice_get.is_duplicate = true;
            invoice_get.is_delete = false;
            // kitchen_print_override is taken from the request, not from the stored invoice.
            invoice_get.kitchen_print_override = invoice.kitchen_print_override;
            return invoice_get;
        }

        /// <summary>
        /// The duplicate is built first, so a table-in-use error returns before anything is voided.
        /// Only then is the original voided, and identity is assigned on the copy, which is
        /// returned.
        /// </summary>
        private Domain.Entities.Invoice VoidAndDuplicate(Domain.Entities.Invoice invoice)
        {
            // invoice.etc must be non-null, since ShallowCopy is called on it. The copy is set
            // back on the request and passed to Void as its etc.
            var etcSnap = invoice.etc.ShallowCopy();
            var duplicateRes = this.Duplicate(invoice);
            if (duplicateRes.error is not null)
                return duplicateRes;
            invoice.etc = etcSnap;
            var voidRes = Void(invoice, etcSnap);
            if (voidRes.error is not null)
                return voidRes;

            _identityService.Assign(duplicateRes);
            duplicateRes.is_duplicate = true;

            return duplicateRes;
        }

        /// <summary>
        /// Moves an invoice from table_id to table_switch_id. This happens only when the
        /// destination is Free and the source is Reserved or InUsedAlt; every other combination
        /// gives INVOICE_TABLE_SWITCH_FAILED.
        /// </summary>
        private Domain.Entities.Invoice Switch(Domain.Entities.Invoice invoice)
        {
            var tableFrom = _tableService.Read(invoice.table_id);
            var tableTo = _tableService.Read(invoice.table_switch_id);
            var invoice_get = _invoiceRepo.Read((invoice.id));
            if (tableTo.status == Status.TableStatus.Free)
            {
                if (tableFrom.status == Status.TableStatus.Reserved || tableFrom.status == Status.TableStatus.InUsedAlt)
                {
                    // Reset must run while invoice.table_id still points at the source table, so
                    // the old table is the one released.
                    this._tableService.Reset(invoice);

                    invoice_get.table_id = tableTo.id;
                    invoice.table_id = tableTo.id;
                    // The stored record is changed through the repository copy, and the request
                    // copy also gets the new table id, so Set marks the destination table.
                    _invoiceRepo.Save(invoice_get);

                    _tableService.Set(invoice);
                    // Any QR order kept under the old table id is removed.
                    _qRcodeOrderService.Delete(tableFrom.id);

                    HubManager.PushInvoice(invoice.id, invoice.device_uuid, _invoiceService);

                    return invoice;
                }
            }
            invoice.error = ErrorHelper.Select(ErrorCode.INVOICE_TABLE_SWITCH_FAILED);
            return invoice;
        }

        /// <summary>
        /// Loads the stored invoice, passes it and the request to Transfuse, and prints the stored
        /// one on the receipt printers for its device_id. Whether anything prints depends on the
        /// request's lines having is_print items, not on the stored lines. The request invoice is
        /// returned.
        /// </summary>
        private Domain.Entities.Invoice Reprint(Domain.Entities.Invoice invoice)
        {
            var invoice_get = _invoiceService.Read(invoice.id, false);
            _invoiceService.Transfuse(invoice, invoice_get);
            invoice_get.action = InvoiceAction.Reprint;
            _receipt.invoice = invoice_get;
            _receipt.config = _configService.Read(false);
            var printer = _printerService.FindReceiptPrinter(invoice_get.device_id);
            foreach (var p in printer.printer)
                if (!string.IsNullOrEmpty(p.printer_name))
                    if (invoice.invoice_line.Any(x => x.item.is_print))
                        _receipt.print(p.printer_name);
            return invoice;
        }

        /// <summary>
        /// The repaired invoice is pushed through HubManager and is not saved.
        /// </summary>
        private Domain.Entities.Invoice Display(Domain.Entities.Invoice invoice)
        {
            Repair(invoice);
            HubManager.PushInvoiceDisplay(invoice);
            return invoice;
        }

        /// <summary>
        /// Repair already calculates once. This second Calculate recomputes after Repair's identity
        /// and voucher steps.
        /// </summary>
        private Domain.Entities.Invoice Calculate(Domain.Entities.Invoice invoice)
        {
            Repair(invoice);
            _invoiceService.Calculate(invoice);
            return invoice;
        }

        /// <summary>
        /// Seperate changes the invoice before Repair normalises it, and the final Calculate
        /// reflects Repair's later identity and voucher steps.
        /// </summary>
        private void Seperate(Domain.Entities.Invoice invoice)
        {
            _invoiceService.Seperate(invoice);
            Repair(invoice);
            _invoiceService.Calculate(invoice);
        }

        /// <summary>
        /// Returns the combined invoice built by InvoiceService.Combine, not the argument, after
        /// repairing and recalculating it.
        /// </summary>
        private Domain.Entities.Invoice Combine(List<Domain.Entities.Invoice> invoices, Domain.Entities.Invoice invoice)
        {
            var combined_invoice = _invoiceService.Combine(invoices, invoice);
            Repair(combined_invoice);
            _invoiceService.Calculate(combined_invoice);
            return combined_invoice;
        }

        /// <summary>
        /// After repair and calculation, the invoice is saved in the QR order store. A false result
        /// returns QRcode_Order_Sync_Failed. On success the invoice is pushed along with this
        /// service instance.
        /// </summary>
        private Domain.Entities.Invoice QRcodeOrderSync(Domain.Entities.Invoice invoice)
        {
            Repair(invoice);
            _invoiceService.Calculate(invoice);
            var hasRes = _qRcodeOrderService.Save(invoice);
            if (!hasRes)
            {
                invoice.error = ErrorHelper.Select(ErrorCode.QRcode_Order_Sync_Failed);
                return invoice;
            }
            HubManager.PushQRcodeOrder(invoice, this);
            return invoice;
        }

        /// <summary>
        /// If a QR order exists for the table, its draft is read, repaired and marked pending,
        /// serialised into json_pending and json_cache, and moved to queue. Otherwise a new queued
        /// QR order is built from the invoice. Both paths push the pending list.
        /// </summary>
        private Domain.Entities.Invoice QRcodeOrderPending(Domain.Entities.Invoice invoice)
        {
            if (_qRcodeOrderService.ExistByTableId(invoice.table_id))
            {
                var qRcodeOrder = _qRcodeOrderService.ReadByTableId(invoice.table_id, QRcodeOrderStatus.draft);
                // The stored order is updated with the "timestamp" field and 1, and the invoice's
                // own timestamp is raised by one before serialisation. For example, 4 becomes 5 in
                // the stored JSON.
                _qRcodeOrderService.Update("timestamp", qRcodeOrder.id, 1);
                Repair(invoice);
                Pending(invoice);
                invoice.timestamp = invoice.timestamp + 1;
                qRcodeOrder.json_pending = JsonConvert.SerializeObject(invoice);
                // The cache and the pending JSON hold the same string.
                qRcodeOrder.json_cache = qRcodeOrder.json_pending;
                qRcodeOrder.status = QRcodeOrderStatus.queue;
                _qRcodeOrderService.Update(qRcodeOrder);
                HubManager.PushQRcodeOrderPendings(_qRcodeOrderService);
                return invoice;
            }
            else {
                Repair(invoice);
                Pending(invoice);
                var qRcodeOrder = new QRcodeOrderModel(invoice, QRcodeOrderStatus.queue);
                _qRcodeOrderService.Create(qRcodeOrder);
                HubManager.PushQRcodeOrderPendings(_qRcodeOrderService);
                return invoice;
            }
        }

        /// <summary>
        /// Returns the draft QR order's cached invoice in place of the request. If no order exists
        /// for the table, it returns QR_CACHE_INVOICE_NOT_FOUND_IN_DB.
        /// </summary>
        private Domain.Entities.Invoice QRcodeOrderPush(Domain.Entities.Invoice invoice)
        {
            if (_qRcodeOrderService.ExistByTableId(invoice.table_id))
            {
                var qRcodeOrder = _qRcodeOrderService.ReadByTableId(invoice.table_id, QRcodeOrderStatus.draft);
                invoice = qRcodeOrder.invoice_cache;
                return invoice;
            }
            invoice.error = ErrorHelper.Select(ErrorCode.QR_CACHE_INVOICE_NOT_FOUND_IN_DB);
            return invoice;
        }

        /// <summary>
        /// Replaces the payment of a paid, not-deleted invoice that has at most one payment.
        /// Requests outside those rules get back the stored invoice with no error. The status and
        /// delete checks read the request's fields, not the stored ones.
        /// </summary>
        private Domain.Entities.Invoice ChangePayment(Domain.Entities.Invoice invoice)
        {
            var invoice_get = _invoiceService.Read(invoice.id, false);
            if (invoice.status != Status.InvoiceStatus.Paid || invoice.is_delete)
            {
                return invoice_get;
            }
            // From here on exactly one payment is expected, since index 0 of both the stored and
            // the new payment lists is read.
            if (invoice.payment.Count > 1)
            {
                return invoice_get;
            }

            _paymentService.Repair(invoice);

            // till operation
            if (invoice_get.payment[0].payment_method.is_cash && !invoice.payment[0].payment_method.is_cash)
                _operationManager.DeleteTillByInvoiceId(invoice_get.id);
            if (!invoice_get.payment[0].payment_method.is_cash && invoice.payment[0].payment_method.is_cash)
                _operationManager.CreateTillItem(invoice);


            // The old payments are deleted before the new ones are created, and Repair runs again
            // in between.
            _paymentService.Delete(invoice_get);
            _paymentService.Repair(invoice);
            _paymentService.Create(invoice);

            // The invoice is re-read so the returned and synced data include the new payment.
            invoice_get = _invoiceService.Read(invoice.id, false);
            if (invoice_get.customer_id != 0)
            {
                // saving transaction to identityserver
                SaveAndSyncTransaction(invoice_get.id);
            }
            HubManager.PushInvoices(_invoiceService);
            return invoice_get;
        }

        /// <summary>
        /// add customer to invoice.
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        private Domain.Entities.Invoice AddCustomer(Domain.Entities.Invoice invoice)
        {
            // Only an existing, paid invoice with no customer can take one. A missing or unpaid
            // invoice both return Invoice_Action_Not_Found; an invoice that already has a customer
            // returns Customer_Already_Set.
            if (!_invoiceService.Exist(invoice.id, true))
            {
                invoice.error = ErrorHelper.Select(ErrorCode.Invoice_Action_Not_Found);
                return invoice;
            }
            var invoice_db = _invoiceService.Read(invoice.id, false);
            if (invoice_db.status != Status.InvoiceStatus.Paid)
            {
                invoice.error = ErrorHelper.Select(ErrorCode.Invoice_Action_Not_Found);
                return invoice;
            }
            if (invoice_db.customer_id != 0)
            {
                invoice.error = ErrorHelper.Select(ErrorCode.Customer_Already_Set);
                return invoice;
            }
            // The customer is loaded from the identity service, and reward credit and points are
            // computed for the invoice before the sync and SMS notifier run.
            invoice_db.customer_id = invoice.customer_id;
            invoice_db.customer = _identityService.FindById(invoice_db.customer_id);
            _invoiceService.CalculateRewardCredit(invoice_db);
            _invoiceService.CalculateRewardPoint(invoice_db);
            _identityService.SyncCustomerData(invoice_db);
            _notificationProcessService.SmsNotifier(invoice_db);
            // Only customer_id, rewarded_point and rewarded_credit are written for this id. Every
            // other stored column stays as it was.
            _invoiceRepo.UpdateOnly(
                set: () => new Domain.Entities.Invoice
                {
                    customer_id = invoice_db.customer_id,
                    rewarded_point = invoice_db.rewarded_point,
                    rewarded_credit = invoice_db.rewarded_credit
                },
                where: x => x.id == invoice_db.id
                );

            HubManager.PushInvoices(_invoiceService);
            // This check uses the newly attached id, so a request carrying customer_id 0 sends no
            // transaction to the identity server.
            if(invoice_db.customer_id != 0)
            {
                // saving transaction to identityserver
                SaveAndSyncTransaction(invoice_db.id);
            }
            return invoice_db;
        }

        /// <summary>
        /// Returns true when the action may go ahead; ref lets it replace the invoice with a merged
        /// or stored one. The actions in the first list pass without checks. Void and
        /// PAYMENT_CHANGE need only a valid timestamp. All others are decided by whether the
        /// invoice and its table exist and whether the table is occupied.
        /// </summary>
        public bool Validate(ref Domain.Entities.Invoice invoice)
        {
            if (invoice.action is Action.InvoiceAction.Calculate ||
                invoice.action is Action.InvoiceAction.Reprint ||
                invoice.action is Action.InvoiceAction.Display ||
                invoice.action is Action.InvoiceAction.Merge ||
                invoice.action is Action.InvoiceAction.Calculate ||
                invoice.action is Action.InvoiceAction.QRcode_Order_Push ||
                invoice.action is Action.InvoiceAction.QRcode_Order_Sync ||
                invoice.action is Action.InvoiceAction.QRcode_Order_Pending ||
                invoice.action is Action.InvoiceAction.Void_And_Duplicate ||
                invoice.action is Action.InvoiceAction.Duplicate)
            {
                return true;
            }
            if (invoice.action is Action.InvoiceAction.Void || invoice.action is Action.InvoiceAction.PAYMENT_CHANGE)
            {
                if (_invoiceService.ValidateTimestamp(invoice))
                    return true;
                // A stale timestamp turns the request into a Merge run through Process, so the
                // caller gets the merged current invoice with INVOICE_OUTDATED. Merge runs Repair
                // and InvoiceService.Merge and does not come back into Validate.
                invoice.action = Action.InvoiceAction.Merge;
                invoice = this.Process(invoice);
                invoice.error = ErrorHelper.Select(ErrorCode.INVOICE_OUTDATED);
                return false;
            }
            // The table row is read only when the table exists. Otherwise table stays null and
            // only the no-table branches run.
            var isInvoiceExist = _invoiceService.Exist(invoice.id, true);
            var isTableExist = _tableService.Exist(invoice.table_id);
            var table = isTableExist ? _tableRepo.Read(invoice.table_id) : null;
            // if the invoice is exist on db.
            if (isInvoiceExist)
            {
                // if the table is exist on db.
                if (isTableExist)
                {
                    // Attaching a customer to an existing invoice that has a table skips both the
                    // occupancy and timestamp checks.
                    if (invoice.action == Action.InvoiceAction.Customer_Attach)
                        return true;

                    // if the table is in use.
                    if (table.invoice_id != 0)
                    {
                        // if the table is used by the same invoice
                        if (table.invoice_id == invoice.id)
                        {
                            // validate the timestamp
                            if (_invoiceService.ValidateTimestamp(invoice))
                            {
                                // add + 1 on timestamp.
                                _invoiceService.UpdateTimestamp(invoice);
                                // Per the comment above, a stored timestamp of 7 becomes 8, so a
                                // later request still carrying 7 is checked against 8.
                                return true;
                            }
                            else
                            {
                                invoice.action = Action.InvoiceAction.Merge;
                                invoice = this.Process(invoice);
                                invoice.error = ErrorHelper.Select(ErrorCode.INVOICE_OUTDATED);
                                return false;
                            }
                        }
                        else
                        {
                            // if the table is used by another post status invoice (it means someone is using it then)
                            invoice = _invoiceService.Read(table.invoice_id, false);
                            // The request is replaced by the invoice occupying the table, so the
                            // client gets that invoice with Table_Occupied_201.
                            invoice.error = ErrorHelper.Select(ErrorCode.Table_Occupied_201);
                            return false;
                        }
                    } else
                    {
                        // An existing invoice whose table holds no invoice is answered with a
                        // blank invoice and Invoice_Action_Deleted_303.
                        invoice = new Domain.Entities.Invoice();
                        invoice.error = ErrorHelper.Select(ErrorCode.Invoice_Action_Deleted_303);
                        return false;
                    }
                }
                else
                {
                    // if the invoice is not available on any table
                    if (_invoiceService.ValidateTimestamp(invoice))
                    {
                        // add + 1 on timestamp.
                        _invoiceService.UpdateTimestamp(invoice);
                        // An invoice without a table follows the same timestamp rule, and its
                        // stored timestamp is bumped on success.
                        return true;
                    }
                    else
                    {
                        invoice.action = Action.InvoiceAction.Merge;
                        invoice = this.Process(invoice);
                        invoice.error = ErrorHelper.Select(ErrorCode.INVOICE_OUTDATED);
                        return false;
                    }
                }
            }
            else
            {
                // if table is exist
                if (isTableExist)
                {
                    // A new invoice on a free table may only use Create, Payment, Payment_Worker
                    // or Delivery, and it gets a fresh timestamp. Anything else, such as Save or
                    // Check with id 0, returns Reservation_Post_Not_found_305.
                    if (table.invoice_id == 0)
                    {
                        if (invoice.action == Action.InvoiceAction.Create || invoice.action == Action.InvoiceAction.Payment || invoice.action == Action.InvoiceAction.Payment_Worker || invoice.action == Action.InvoiceAction.Delivery)
                        {
                            _invoiceService.AttachTimestamp(invoice);
                            return true;
                        }
                        invoice.error = ErrorHelper.Select(ErrorCode.Reservation_Post_Not_found_305);
                        return false;
                    }
                    // A new invoice aimed at an occupied table gets back the occupying invoice
                    // with Table_Occupied_201.
                    invoice = _invoiceService.Read(table.invoice_id, false);
                    invoice.error = ErrorHelper.Select(ErrorCode.Table_Occupied_201);
                    return false;
                } else
                {
                    // A new invoice whose table_id matches no table always passes, with a
                    // timestamp attached.
                    _invoiceService.AttachTimestamp(invoice);
                    return true;
                }
                
            }
        }

        /// <summary>
        /// Does nothing when there is no internet or offline_mode is on, so no transaction row is
        /// stored in that case. Otherwise it queues background work that stores the transaction
        /// first and then tries to post every stored one.
        /// </summary>
        private void SaveAndSyncTransaction(int invoiceId)
        {
            if (!MiscUtils.Internet() || AppDb.config.offline_mode)
                return;
            BackgroundTaskQueue.queue.QueueBackgroundWorkItem(async (token) =>
            {
                using var scope = Services.CreateScope();
                var invoice_service = scope.ServiceProvider
                    .GetRequiredService<InvoiceService>();
                var transaction_request_repo = scope.ServiceProvider
                    .GetRequiredService<TransactionRequestRepo>();

                // The invoice is re-read by id inside the work item, so it reflects whatever was
                // saved by the time the queue runs it.
                var invoice = invoice_service.Read(invoiceId, false);
                var trx = PrepareTransaction(invoice, AppDb.config);
                // The transaction is serialised without indentation, with snake_case names, and
                // dictionary keys converted as well.
                var json = JsonConvert.SerializeObject(trx, new JsonSerializerSettings { Formatting = Formatting.None, ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver()
                {
                    NamingStrategy = new Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy{ ProcessDictionaryKeys = true }
                } });

                var transaction_request_entity = new Domain.Entities.TransactionRequest()
                {
                    InvoiceId = invoice.id,
                    Json = json
                };
                // The row is saved before any post is attempted, so a failed post leaves it
                // stored.
                transaction_request_repo.Save(transaction_request_entity);
                // Every stored row is loaded, including rows left by earlier failures, and each is
                // posted in turn. A row is deleted only when SyncTransaction returns true;
                // failures stay for the next call of this method.
                var transaction_requests = transaction_request_repo.Select(x => true);
                foreach (var transaction_request in transaction_requests){
                    var r = SyncTransaction(transaction_request.Json);
                    if(r)
                        transaction_request_repo.Delete(transaction_request.Id, true);
                }
            });
        }

        /// <summary>
        /// Wraps the invoice and the whole config object into one Transaction payload.
        /// </summary>
        private Transaction PrepareTransaction(Domain.Entities.Invoice invoice, Domain.Models.ConfigModel config)
        {
            var trx = new Transaction();
            trx.Invoice = invoice;
            trx.Config = config;
            return trx;
        }

        /// <summary>
        /// Rebuilds the Transaction from the stored JSON and posts it to the identity server, using
        /// basic auth with the license id and api_key. It blocks until the response arrives. It
        /// returns false when the response lists any error or when any exception is thrown, such as
        /// a network failure, an error status from Flurl, or bad JSON.
        /// </summary>
        private bool SyncTransaction(string data)
        {
            var unsignedLicense = Licensing.Read(false);
            try
            {
                var trx = JsonConvert.DeserializeObject<Transaction>(data);
                var result = AppDb.IdentityServerUrl
                    .AppendPathSegment("/api/v1/transactions/transaction")
                    .WithBasicAuth(unsignedLicense.id.ToString(), unsignedLicense.api_key)
                    .PostJsonAsync(trx)
                    .ReceiveJson<Transaction>()
                    .GetAwaiter()
                    .GetResult();
                if (result.Errors is not null && result.Errors.Count > 0)
                {
                    return false;
                }
                return true;
            } catch (Exception)
            {
                return false;
            }
            
        }

        /// <summary>
        /// An id of 0 is taken from the invoice recorded on the invoice's table. If it is still 0,
        /// a Repair is run through Process and its return value is not assigned, so the method
        /// returns invoice as held here. Any other id returns the stored invoice read by id.
        /// </summary>
        public Domain.Entities.Invoice Ensure(Domain.Entities.Invoice invoice)
        {
            if (invoice.id == 0)
                invoice.id = _tableService.Read(invoice.table_id).invoice_id;
            if (invoice.id == 0)
                this.Process(invoice.WithAction(Action.InvoiceAction.Repair));
            else
                invoice = _invoiceService.Read(invoice.id, false);
            return invoice;
        }
    }
}
