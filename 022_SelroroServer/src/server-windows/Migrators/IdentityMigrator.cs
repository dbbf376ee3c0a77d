/*
 * Holds two maintenance jobs over customer data. RemoveDuplicateCustomers takes the
 * highest-balance row among the duplicates the customer repository returns and repoints the
 * customer_id in ten related tables to it from every other row with the same phone number.
 * SaveTransactions wraps each invoice in a Transaction that also carries the license id and a
 * config. It serialises each one to snake_case JSON and stores all resulting TransactionRequest
 * rows in one SaveAll call.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Identity.Models;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Implementation.Device;
using Selroro.Server.Service.Implementation.Invoice;

namespace Selroro.Server.Migrators;

public partial class IdentityMigrator
{
    /// <summary>
    /// Each repository from here to _customerPointTransactionRepo owns one table with a customer_id
    /// column, which UpdateCustomerRelatedObjects rewrites during a merge.
    /// </summary>
    private readonly CustomerRepo _customerRepo;
    private readonly InvoiceRepo _invoiceRepo;
    private readonly InvoiceLineRepo _invoiceLineRepo;
    private readonly InvoiceItemizedRepo _invoiceItemizedRepo;
    private readonly CustomerPurchaseHistoryRepo _customerPurchaseHistoryRepo;
    private readonly CustomerSpendHistoryRepo _customerSpendHistoryRepo;
    private readonly AppointmentRepo _appointmentRepo;
    private readonly FeedbackRepo _feedbackRepo;
    private readonly CouponPurchaseItemizedRepo _couponPurchaseItemizedRepo;
    private readonly CouponSpendItemizedRepo _couponSpendItemizedRepo;
    private readonly CustomerPointTransactionRepo _customerPointTransactionRepo;
    private readonly IdentityService _identityService;
    private readonly InvoiceService _invoiceService;
    /// <summary>
    /// Receives every TransactionRequest built by SaveTransactions in a single SaveAll.
    /// </summary>
    private readonly TransactionRequestRepo _txnRequestRepo;

    public IdentityMigrator(CustomerRepo customerRepo,
        InvoiceRepo invoiceRepo,
        InvoiceLineRepo invoiceLineRepo,
        InvoiceItemizedRepo invoiceItemizedRepo,
        CustomerPurchaseHistoryRepo customerPurchaseHistoryRepo,
        CustomerSpendHistoryRepo customerSpendHistoryRepo,
        AppointmentRepo appointmentRepo,
        FeedbackRepo feedbackRepo,
        CouponPurchaseItemizedRepo couponPurchaseItemizedRepo,
        CouponSpendItemizedRepo couponSpendItemizedRepo,
        CustomerPointTransactionRepo customerPointTransactionRepo,
        IdentityService identityService,
        InvoiceService invoiceService, TransactionRequestRepo txnRequestRepo)
    {
        _customerRepo = customerRepo;
        _invoiceRepo = invoiceRepo;
        _invoiceLineRepo = invoiceLineRepo;
        _invoiceItemizedRepo = invoiceItemizedRepo;
        _customerPurchaseHistoryRepo = customerPurchaseHistoryRepo;
        _customerSpendHistoryRepo = customerSpendHistoryRepo;
        _appointmentRepo = appointmentRepo;
        _feedbackRepo = feedbackRepo;
        _couponPurchaseItemizedRepo = couponPurchaseItemizedRepo;
        _couponSpendItemizedRepo = couponSpendItemizedRepo;
        _customerPointTransactionRepo = customerPointTransactionRepo;
        _identityService = identityService;
        _invoiceService = invoiceService;
        _txnRequestRepo = txnRequestRepo;
    }

    /// <summary>
    /// Merges only related records; the duplicate customer rows themselves are not removed by the
    /// code in this method.
    /// </summary>
    public void RemoveDuplicateCustomers()
    {
        var result = _customerRepo.GetDuplicates();
        foreach (var oResult in result)
        {
            // Taking First after a descending balance sort picks the highest balance, and
            // OrderByDescending is stable, so ties go to the row the repository returned first;
            // for example, balances 50, 120, 120 pick the first 120 row.
            var customer = result.OrderByDescending(x => x.balance).First();
            // Example: rows id 3 (balance 50) and id 8 (balance 120) with the same phone number
            // give survivor 8 and a delete list of [3].
            var deleteCustomers = result.Where(x => x.phone_no == customer.phone_no && x.id != customer.id).ToList();
            foreach (var oDelete in deleteCustomers)
            {
                UpdateCustomerRelatedObjects(oDelete.id, customer.id);
            }
        }
    }

    /// <summary>
    /// Each call sets customer_id to targetId on the rows of one table whose customer_id equals
    /// sourceId; the source customer row is left in place.
    /// </summary>
    private void UpdateCustomerRelatedObjects(int sourceId, int targetId)
    {
        _invoiceRepo.UpdateOnly(() => new Invoice { customer_id = targetId }, x => x.customer_id == sourceId);
        _invoiceLineRepo.UpdateOnly(() => new InvoiceLine { customer_id = targetId }, x => x.customer_id == sourceId);
        _invoiceItemizedRepo.UpdateOnly(() => new InvoiceItemizedEntity { customer_id = targetId },
            x => x.customer_id == sourceId);
        _customerPurchaseHistoryRepo.UpdateOnly(() => new CustomerPurchaseHistoryEntity { customer_id = targetId },
            x => x.customer_id == sourceId);
        _customerSpendHistoryRepo.UpdateOnly(() => new CustomerSpendHistoryEntity { customer_id = targetId },
            x => x.customer_id == sourceId);
        _appointmentRepo.UpdateOnly(() => new AppointmentEntity { customer_id = targetId }, x => x.customer_id == sourceId);
        _feedbackRepo.UpdateOnly(() => new FeedbackEntity { customer_id = targetId }, x => x.customer_id == sourceId);
        _couponPurchaseItemizedRepo.UpdateOnly(() => new CouponPurchaseItemizedEntity { customer_id = targetId },
            x => x.customer_id == sourceId);
        _couponSpendItemizedRepo.UpdateOnly(() => new CouponSpendItemizedEntity { customer_id = targetId },
            x => x.customer_id == sourceId);
        _customerPointTransactionRepo.UpdateOnly(() => new CustomerPointTransactionEntity { customer_id = targetId },
            x => x.customer_id == sourceId);
    }

    public void SaveTransactions(List<Invoice> invoices, ConfigModel config)
    {
        var transactionRequests = new List<TransactionRequest>();

        // SnakeCaseNamingStrategy with ProcessDictionaryKeys also renames dictionary keys, so a
        // property such as LicenseId is written as license_id. Formatting.None keeps each stored
        // JSON on a single line.
        var settings = new Newtonsoft.Json.JsonSerializerSettings()
        {
            ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver()
            {
                NamingStrategy = new Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy
                    { ProcessDictionaryKeys = true },
            },
            Formatting = Newtonsoft.Json.Formatting.None,
        };

        foreach (var invoice in invoices)
        {
            var transaction =  PrepareTransaction(invoice, config);
            // Each request pairs the invoice id with the serialised JSON of that invoice's
            // transaction.
            var transactionRequest = new TransactionRequest
            {
                InvoiceId = invoice.id,
                Json = Newtonsoft.Json.JsonConvert.SerializeObject(transaction, settings)
            };
            
            transactionRequests.Add(transactionRequest);
        }           
        

        // An empty invoice list still reaches SaveAll, which then gets an empty list.
        _txnRequestRepo.SaveAll(transactionRequests);
    }

    /// <summary>
    /// The same config object is attached to every invoice's transaction, and Licensing.Read() is
    /// called again for each invoice to fill in the license id.
    /// </summary>
    private Transaction PrepareTransaction(Invoice invoice, ConfigModel config)
    {
        var txn = new Transaction();
        txn.LicenseId = Service.Implementation.License.Licensing.Read().id;
        txn.Invoice = invoice;
        txn.Config = config;
        return txn;
    }
}
