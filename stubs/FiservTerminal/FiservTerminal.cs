// Stand-in for the Fiserv card payment terminal (a device), as 002's FiservPaymentService drives it:
// a TCP listener on 127.0.0.1 taking one JSON request per line and answering with one JSON line whose
// "checksum" is the SHA-256 of the answer without it. A request is refused when its checksum (SHA-256 of
// workflow + tranType + amount + mrn) is wrong. Sales, pre-auths and refunds take the presented card and
// get a new invoice number; voids, tip adjustments, pre-auth completions and queries act on the invoice
// they name; a settlement closes the batch. Card transactions only: wallet (QR) requests are refused.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Stubs.Fiserv
{
    public class FiservTerminal : IDisposable
    {
        private class Transaction
        {
            public string InvoiceNo, Mrn, AppCode, RefNo;
            public int Amount, TipAmount, TraceNo, BatchNo;
            public bool Voided;
        }

        private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
        private readonly Dictionary<string, Transaction> _transactions = new();
        private int _traceNo, _batchNo = 1;

        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        /// <summary>The card the customer presents (masked number as printed) and its issuer.</summary>
        public string CardNo { get; set; }
        public string IssuerName { get; set; }
        /// <summary>Answer each card request first with "received" (the SDK's charge calls read that first), then with its result once the card is presented.</summary>
        public bool Acknowledge { get; set; }
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public FiservTerminal Start()
        {
            _listener.Start();
            _ = AcceptAsync();
            return this;
        }

        public void Dispose() => _listener.Stop();

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    if (line.Trim().Length == 0) continue;
                    var request = JsonNode.Parse(line).AsObject();
                    if ((string)request["workflow"] == "ACK")
                    {
                        await SendAsync(stream, new JsonObject { ["code"] = 0, ["respCode"] = "00", ["respMsg"] = "ACK" }.ToJsonString());
                        continue;
                    }
                    if (Acknowledge)
                    {
                        await SendAsync(stream, new JsonObject { ["responseCode"] = 0, ["status"] = "received", ["message"] = "Present card" }.ToJsonString());
                        // A fixed two-second pause stands in for the customer presenting a card. A
                        // real terminal waits for the card itself, for as long as it takes.
                        await Task.Delay(2000);
                    }
                    JsonObject answer;
                    lock (_transactions) answer = Answer(request);
                    await SendAsync(stream, Sign(answer));
                }
            }
        }

        private static Task SendAsync(NetworkStream stream, string json) =>
            stream.WriteAsync(Encoding.UTF8.GetBytes(json + "\n")).AsTask();

        private JsonObject Answer(JsonObject request)
        {
            var workflow = (string)request["workflow"];
            var tranType = (string)request["tranType"];
            var amounts = request["txnDetails"]?["amounts"];
            var info = request["txnDetails"]?["txnInfo"];
            var amount = (amounts?["amount"] ?? amounts?["newTotal"] ?? amounts?["totalTxnAmount"])?.ToString();
            if ((string)request["checksum"] != Sha256(workflow + tranType + amount + (string)info?["mrn"]))
                return Refuse("CHECKSUM ERROR");
            if (workflow != "CardTransaction")
                return Refuse("TRANSACTION NOT SUPPORTED");
            int.TryParse(amount, out var value);

            // Any sale, pre-auth or refund with a positive amount is approved at once and reported
            // with the configured CardNo. A real terminal reads the card and asks the card's
            // issuer, which can decline it.
            if (tranType == "sale" || tranType == "preauth_sale" || tranType == "refund")
            {
                if (value <= 0) return Refuse("INVALID AMOUNT");
                int.TryParse(amounts?["tipAmount"]?.ToString(), out var tip);
                var trace = ++_traceNo;
                var taken = new Transaction
                {
                    InvoiceNo = trace.ToString("D6"), Mrn = (string)info?["mrn"], Amount = value, TipAmount = tip,
                    TraceNo = trace, BatchNo = _batchNo, AppCode = trace.ToString("D6"),
                    RefNo = _batchNo.ToString("D6") + trace.ToString("D6")
                };
                _transactions[taken.InvoiceNo] = taken;
                return Approve(taken);
            }
            if (tranType == "settlement")
            {
                var count = _transactions.Values.Count(t => t.BatchNo == _batchNo && !t.Voided);
                var answer = Status(0, $"SETTLED {count} TRANSACTIONS");
                answer["txnDetails"] = new JsonObject { ["batchNo"] = _batchNo++, ["traceNo"] = _traceNo };
                return answer;
            }
            if (!_transactions.TryGetValue((string)info?["invoiceNo"] ?? "", out var original))
                return Refuse("TRANSACTION NOT FOUND");
            if (original.Voided)
                return Refuse("TRANSACTION VOIDED");
            switch (tranType)
            {
                case "get_transaction":
                    return Approve(original);
                case "void":
                case "cnp_preauth_void":
                case "cnp_preauth_completion_void":
                    original.Voided = true;
                    break;
                case "adjust":
                    if (value < original.Amount) return Refuse("INVALID AMOUNT");
                    original.TipAmount = value - original.Amount;
                    break;
                case "cnp_preauth_completion":
                    original.Amount = value;
                    break;
                case "cnp_preauth_topup":
                    original.Amount += value;
                    break;
                default:
                    return Refuse("TRANSACTION NOT SUPPORTED");
            }
            original.TraceNo = ++_traceNo;
            return Approve(original);
        }

        private JsonObject Approve(Transaction t)
        {
            var answer = Status(0, "APPROVED");
            answer["txnDetails"] = new JsonObject
            {
                ["amount"] = t.Amount.ToString(), ["tipAmount"] = t.TipAmount.ToString(), ["appCode"] = t.AppCode,
                ["batchNo"] = t.BatchNo, ["traceNo"] = t.TraceNo, ["invoiceNo"] = t.InvoiceNo, ["refNo"] = t.RefNo,
                ["cardNo"] = CardNo, ["issuerName"] = IssuerName, ["merchantId"] = MerchantId, ["terminalId"] = TerminalId,
                ["signed"] = "false", ["transTime"] = DateTime.Now.ToString("yyyyMMddHHmmss")
            };
            return answer;
        }

        private static JsonObject Refuse(string message) => Status(1, message);

        private static JsonObject Status(int code, string message) =>
            new JsonObject { ["txnStatus"] = new JsonObject { ["respCode"] = code, ["respMsg"] = message } };

        private static string Sign(JsonObject answer)
        {
            var json = answer.ToJsonString();
            return json.Insert(json.Length - 1, ",\"checksum\":\"" + Sha256(json) + "\"");
        }

        private static string Sha256(string text) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }
}
