/*
 * Queues one transaction request for a random invoice id and points AppDb.IdentityServerUrl and
 * the settings at the local server in cloud. It then runs TransactionManager.SyncTransactions. The
 * test checks that the POST reached that server, that the server kept no transaction, and that the
 * request is still queued.
 */
using IdentityServer;
using Newtonsoft.Json;
using Selroro.Identity.Models;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service;
using Xunit;

namespace Selroro.Tests.Invoices
{
    /// <summary>The transaction upload to the identity/cloud server (its stand-in, set through the setting).</summary>
    [Collection("Database")]
    public class TransactionManagerTests
    {
        [Fact]
        public void The_unlicensed_servers_upload_is_refused_and_stays_queued()
        {
            using var cloud = new IdentityServerStandIn();
            Environment.SetEnvironmentVariable("AppSpace__IdentityServerTestUrl", cloud.Url);
            // The internet check host is the local server's own host and port, so the check can
            // reach it.
            Environment.SetEnvironmentVariable("Internet__CheckHost", new Uri(cloud.Url).Authority);
            try
            {
                AppDb.IdentityServerUrl = AppSpace.IdentityServerTestUrl;
                var repo = new TransactionRequestRepo();
                var invoice_id = Random.Shared.Next(1_000_000, int.MaxValue);
                repo.Save(new TransactionRequest { InvoiceId = invoice_id, Json = JsonConvert.SerializeObject(new Transaction { InvoiceId = invoice_id }) });

                TransactionManager.SyncTransactions();

                // Waits up to 30 seconds for the first request to arrive, reading the list under
                // its lock.
                Assert.True(SpinWait.SpinUntil(() => { lock (cloud.Requests) return cloud.Requests.Count > 0; }, TimeSpan.FromSeconds(30)));
                // The extra second gives time for the refusal to be handled before the queue is
                // checked.
                Thread.Sleep(1000);
                Assert.Contains("POST /api/v1/transactions/transaction", cloud.Requests);
                Assert.Empty(cloud.Transactions);
                Assert.Single(repo.Select(x => x.InvoiceId == invoice_id));
            }
            finally
            {
                Environment.SetEnvironmentVariable("Internet__CheckHost", null);
                AppDb.IdentityServerUrl = null;
            }
        }
    }
}
