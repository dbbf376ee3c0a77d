/*
 * Fetches and creates customer records on the remote identity server, and applies an invoice's
 * point and credit changes to the attached customer. Each HTTP call uses Flurl with basic auth
 * built from the local license's id and API key, and blocks until the async call finishes. With no
 * internet or with offline mode set, no request is made. A thrown exception goes to Sentry. In
 * both cases lookups return an empty Customer and creation returns the caller's own object.
 * SyncCustomerData changes only the in-memory customer.
 */
using Flurl;
using Flurl.Http;
using Selroro.Identity.Models;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.License;
using Selroro.Server.Utils;
using Sentry;

namespace Selroro.Server.Service.Implementation.Customer;
using Invoice = Selroro.Server.Domain.Entities.Invoice;

public class IdentityService
{
    private readonly CustomerPointTransactionService _customerPointTransactionService;

    public IdentityService(CustomerPointTransactionService customerPointTransactionService)
    {
        _customerPointTransactionService = customerPointTransactionService;
    }

    public Identity.Models.Customer FindById(int customerId)
    {
        try
        {
            if (!MiscUtils.Internet() || AppDb.config.offline_mode)
            {
                return new Identity.Models.Customer();
            }
            
            var license = Licensing.Read();
            var path = $"/api/v1/customers/{customerId}";

            return  AppDb.IdentityServerUrl.AppendPathSegment(path)
                .WithBasicAuth(license.id.ToString(), license.api_key)
                .GetJsonAsync<Identity.Models.Customer>().GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            SentrySdk.CaptureException(e);
            return new Identity.Models.Customer();
        }
    }
    
    public Identity.Models.Customer FindByPhoneNumber(string phoneNumber)
    {
        try
        {
            if (!MiscUtils.Internet() || AppDb.config.offline_mode)
            {
                return new Identity.Models.Customer();
            }
            
            var license = Licensing.Read();
            var path = "/api/v1/customers/customer/phonenumber/" + phoneNumber;

            return AppDb.IdentityServerUrl.AppendPathSegment(path)
                .WithBasicAuth(license.id.ToString(), license.api_key)
                .GetJsonAsync<Identity.Models.Customer>().GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            SentrySdk.CaptureException(e);
            return new Identity.Models.Customer();
        }
    }
    
    public Identity.Models.Customer CreateCustomer(Identity.Models.Customer cust)
    {
        try
        {
            if (!MiscUtils.Internet() || AppDb.config.offline_mode)
            {
                return cust;
            }
            
            var license = Licensing.Read();

            return  AppDb.IdentityServerUrl.AppendPathSegment("/api/v1/customers/customer")
                .WithBasicAuth(license.id.ToString(), license.api_key)
                .PutJsonAsync(cust).ReceiveJson<Identity.Models.Customer>().GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            SentrySdk.CaptureException(e);
            return cust;
        }
    }

    /// <summary>
    /// Makes one blocking identity-server request for each invoice that has lines and a customer.
    /// </summary>
    public void Assign(List<Invoice> invoices)
    {
        foreach (var invoice in invoices)
        {
            Assign(invoice);
        }
    }
    
    public void Assign(Invoice m)
    {
        // Invoices without lines, or with customer_id 0, keep their current customer value and
        // make no request.
        if (m.invoice_line == null || m.customer_id == 0 )
        {
            return;
        }

        m.customer = FindById(m.customer_id);
    }

    public void SyncCustomerData(Invoice invoice)
    {
        // Deductions run before additions. With Point 100, deduction_point 30 and rewarded_point
        // 5, the customer ends at 75. With Credit 50, deduction_balance 20, addition_balance 10
        // and rewarded_credit 5, it ends at 45.
        MinusPoint(invoice);
        AddPoint(invoice);
        MinusCredit(invoice);
        AddCredit(invoice);
    }
    
    public void AddPoint(Invoice invoice)
    {
        if (invoice.customer_id == 0)
        {
            return;
        }

        var point = invoice.rewarded_point;
        // This dereferences invoice.customer, so the customer must already be set, for example by
        // Assign, whenever customer_id is not 0.
        invoice.customer.Point += point;
    }

    public void MinusPoint(Invoice invoice)
    {
        if (invoice.deduction_point == 0)
        {
            return;
        }
        
        if (invoice.customer_id == 0)
        {
            return;
        }

        // The int cast keeps only the whole-number part if deduction_point holds a fraction, so
        // 12.7 deducts 12.
        var point = (int)invoice.deduction_point;
        invoice.customer.Point -= point;
    }

    public void AddPointTransaction(CouponPurchaseItemizedModel purchase)
    {
        var request = _customerPointTransactionService.Spent(purchase);
    }
/// <summary>
/// minus the used balance from the Customer Credit
/// </summary>
/// <param name="invoice"></param>
    public void MinusCredit(Invoice invoice)
    {
        if (invoice.customer_id == 0)
        {
            return;
        }

        var balance = invoice.deduction_balance;
        if (balance == 0)
        {
            return;
        }

        invoice.customer.Credit -= balance;
    }
/// <summary>
/// add the amount from addition balance to the Customer Credit
/// </summary>
/// <param name="invoice"></param>
    public void AddCredit(Invoice invoice)
    {
        if (invoice.customer_id == 0)
        {
            return;
        }

        var balance = invoice.addition_balance;
        // rewarded_credit is folded into the same total, so a sale that only rewards credit still
        // raises Credit.
        balance += invoice.rewarded_credit;

        if (balance == 0)
        {
            return;
        }

        invoice.customer.Credit += balance;
    }
    
    
    /// <summary>
    /// Only "en" maps to "en". "cn", any other code and a null Language all yield "cn".
    /// </summary>
    public string LanguagePreference(Identity.Models.Customer customer)
    {
        switch (customer.Language)
        {
            case "en":
                return "en";
            case "cn":
                return "cn";
            default:
                return "cn";
        }
    }
}
