/*
 * Uploads stored transaction requests to the identity server in the background. SyncTransactions
 * starts a new worker thread on each call. The worker stops when there is no internet; otherwise
 * it posts the JSON of each stored request and deletes that request only after a successful reply,
 * so failed ones remain for the next run.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Selroro.Identity.Models;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.License;
using Selroro.Server.Utils;
using ServiceStack.OrmLite;
using Flurl;
using Flurl.Http;
using System.Security.Authentication;
using Microsoft.Extensions.Options;
using Selroro.Domain.Shared;
using Selroro.Server.Infrastructure;

namespace Selroro.Server.Service;

public static class TransactionManager
{
    private static readonly object LockSync = new object();

    private static readonly object LockSave = new object();
    public static void SyncTransactions()
    {
        lock (LockSync)
        {
            // The method starts the thread and returns at once, without waiting for the upload to
            // finish.
            Thread th = new Thread(SyncTransactionsWorker);
            th.Start();
        }
    }

    private static void SyncTransactionsWorker()
    {
        if (!ToolKit.Internet())
        {
            return;
        }

        TransactionRequestRepo transactionRequestRepo = new TransactionRequestRepo();
        List<TransactionRequest> requests = transactionRequestRepo.Select(x => true);
        foreach (var request in requests)
        {
            bool result = SyncTransaction(request.Json);
            if (result)
            {
                transactionRequestRepo.Delete(request.Id);
            }
        }
    }

    /// <summary>
    /// Posts one request with basic auth built from the license id and API key, blocking until the
    /// reply arrives. Returns false when the reply lists any errors or when anything throws, such
    /// as bad JSON or a network failure.
    /// </summary>
    private static bool SyncTransaction(string data)
    {
        var license = Licensing.Read(false);
        try
        {
            Transaction transaction = JsonConvert.DeserializeObject<Transaction>(data);

            var result =  AppDb.IdentityServerUrl
                .AppendPathSegment("/api/v1/transactions/transaction", false)
                .WithBasicAuth(license.id.ToString(), license.api_key)
                .PostJsonAsync(transaction)
                .ReceiveJson<Transaction>().GetAwaiter().GetResult();



            if (result.Errors != null && result.Errors.Count > 0)
            {
                return false;
            }
            
            return true;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    /// <summary>
    /// Packs an invoice and a config into a Transaction as two JSON strings.
    /// </summary>
    private static Transaction PrepareTransaction(Invoice invoice, Domain.Models.ConfigModel config)
    {
        Transaction obj = new Transaction();
        obj.InvoiceJson = JsonConvert.SerializeObject(invoice);
        obj.ConfigJson = JsonConvert.SerializeObject(config);
        return obj;
    }
}
