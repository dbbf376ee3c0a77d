/*
 * Runs FiservPaymentService over TCP against a local terminal, with each test on its own loopback
 * port. Terminal starts a FiservTerminal with fixed merchant, terminal and card details. With
 * Acknowledge set, a charge first answers "in progress", and its outcome, like each refund's, is
 * read with ReceiveResultAsync. The first test chains the direct transaction calls, and the second
 * uses the charge and refund request models. The third uses a raw TcpListener that acknowledges a
 * charge and then sends an approval with checksum "00".
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using EvveRia;
using PeldeVel.ChargeModels;
using Stubs.Fiserv;
using Xunit;

namespace Selroro.Tests.Fiserv
{
    /// <summary>Job L1: charge, void, refund, pre-auth, tip, query and settle on a Fiserv terminal (the stand-in).</summary>
    public class FiservPaymentServiceTests
    {
        /// <summary>
        /// The merchant and terminal ids match the ones the service is created with. The masked
        /// card number ends in 0119, which the results report as the last four digits.
        /// </summary>
        private static FiservTerminal Terminal(bool acknowledge = false) => new FiservTerminal
        {
            MerchantId = "000000000000123", TerminalId = "10000001", CardNo = "476173******0119", IssuerName = "VISA",
            Acknowledge = acknowledge
        }.Start();

        [Fact]
        public async Task Card_transactions_run_through_the_sdk()
        {
            using var terminal = Terminal();
            var fiserv = new FiservPaymentService("000000000000123", "10000001");
            Assert.True(await fiserv.ConnectAsync("127.0.0.1", terminal.Port));
            // One MRN is reused for every call in this test.
            var mrn = fiserv.CalculateMrn();

            var sale = await fiserv.SaleAsync(1050, mrn);
            Assert.Equal((0, "1050", "0119"), (sale.TxnStatus.RespCode, sale.TxnDetails.Amount, sale.GetLast4Digits()));
            // The adjustment passes the new total of "1200", and the reply's TipAmount is the
            // difference: 1200 − 1050 = 150.
            var tip = await fiserv.TipAdjustmentAsync(mrn, "1200", sale.TxnDetails.InvoiceNo);
            Assert.Equal((0, "150"), (tip.TxnStatus.RespCode, tip.TxnDetails.TipAmount));
            Assert.Equal(0, (await fiserv.QueryTransactionAsync(mrn, sale.TxnDetails.InvoiceNo)).TxnStatus.RespCode);
            // The sale is voided, and then a separate refund of 500 is run.
            Assert.Equal(0, (await fiserv.VoidAsync(1050, mrn, sale.TxnDetails.InvoiceNo)).TxnStatus.RespCode);
            Assert.Equal(0, (await fiserv.RefundAsync(500, mrn)).TxnStatus.RespCode);
            var preAuth = await fiserv.PreAuthAsync(2000, mrn);
            // Completing a 2000 pre-auth for 1800 reports the completed amount, 1800.
            var completion = await fiserv.PreAuthCompletionAsync(1800, mrn, preAuth.TxnDetails.InvoiceNo);
            Assert.Equal((0, "1800"), (completion.TxnStatus.RespCode, completion.TxnDetails.Amount));
            var settlement = await fiserv.GetSettlementReportAsync(mrn);
            Assert.Equal((0, "SETTLED 2 TRANSACTIONS"), (settlement.TxnStatus.RespCode, settlement.TxnStatus.RespMsg));
            fiserv.Disconnect();
        }

        [Fact]
        public async Task Charge_and_its_refund_are_paid_and_a_second_refund_fails()
        {
            using var terminal = Terminal(acknowledge: true);
            var fiserv = new FiservPaymentService("000000000000123", "10000001");
            await fiserv.ConnectAsync("127.0.0.1", terminal.Port);

            Assert.Equal("in progress", (await fiserv.CreateChargeAsync(new CreateFiservChargeRequest { amount = 12.5m, ref_id = "INV-1" })).status);
            var charge = await fiserv.ReceiveResultAsync();
            Assert.Equal(("paid", "0119", "VISA"), (charge.status, charge.payment_source_last4, charge.payment_source_method));

            var refund = new RefundFiservChargeRequest { ref_id = "INV-1", payment_source_charge_ref = charge.payment_source_charge_ref };
            await fiserv.RefundChargeAsync(refund);
            Assert.Equal("paid", (await fiserv.ReceiveResultAsync()).status);
            // Refunding the same charge ref a second time comes back failed, with the error
            // TRANSACTION VOIDED.
            await fiserv.RefundChargeAsync(refund);
            var again = await fiserv.ReceiveResultAsync();
            Assert.Equal(("failed", "TRANSACTION VOIDED"), (again.status, again.error));
            fiserv.Disconnect();
        }

        [Fact]
        public async Task Approval_with_a_wrong_checksum_is_not_paid()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var terminal = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                // Reads one newline-ended request. It then answers with two newline-ended JSON
                // lines: an acknowledgement with responseCode 0, and two seconds later an
                // approval.
                await new StreamReader(stream).ReadLineAsync();
                await stream.WriteAsync(Encoding.UTF8.GetBytes("{\"responseCode\":0}\n"));
                await Task.Delay(2000);
                await stream.WriteAsync(Encoding.UTF8.GetBytes("{\"txnStatus\":{\"respCode\":0},\"txnDetails\":{\"cardNo\":\"0119\",\"invoiceNo\":\"000001\"},\"checksum\":\"00\"}\n"));
            });
            var fiserv = new FiservPaymentService("000000000000123", "10000001");
            await fiserv.ConnectAsync("127.0.0.1", port);

            await fiserv.CreateChargeAsync(new CreateFiservChargeRequest { amount = 12.5m, ref_id = "INV-1" });
            // The approval has respCode 0, yet the result is expected to be failed.
            Assert.Equal("failed", (await fiserv.ReceiveResultAsync()).status);
            // Awaiting the listener task surfaces any exception thrown on the terminal side.
            await terminal;
            listener.Stop();
        }
    }
}
