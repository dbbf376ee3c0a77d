/*
 * Builds a transaction query request that serializes to camelCase JSON and carries a SHA-256
 * checksum. CalculateChecksum hashes Workflow, TranType, the amount and Mrn into Checksum, so it
 * must run after TxnDetails, Amounts and TxnInfo are set, or it throws, and before ToJson.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PeldeVel.RequestModel
{
    public class QueryTransactionRequest : BillerRequestModel
    {
        public string Version { get; set; }
        public string Workflow { get; set; }
        public string TranType { get; set; }
        public string Uid { get; set; }
        public TransactionDetails TxnDetails { get; set; }
        
        public string Checksum { get; set; }

        public override string ToJson()
        {
            // Null properties are omitted, so an uncalculated Checksum is absent rather than null.
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }
        public override void CalculateChecksum()
        {
            // Parts are joined with no separator and null strings add nothing, e.g. "A", "B", 100,
            // "M1" gives "AB100M1".
            var inputMessage = Workflow + TranType + TxnDetails.Amounts.Amount + TxnDetails.TxnInfo.Mrn;

            // Print input message to console
            Console.WriteLine("Input Message: " + inputMessage);

            // Calculate SHA-256 hash
            var sha256 = System.Security.Cryptography.SHA256.Create();
            var hashValue = sha256.ComputeHash(Encoding.UTF8.GetBytes(inputMessage));

            // Convert hash to hexadecimal string manually
            var hashHex = new StringBuilder();
            foreach (var b in hashValue)
            {
                hashHex.Append(b.ToString("X2")); // Convert each byte to uppercase hexadecimal
            }

            // Lowercasing the X2 output yields a 64-character lowercase hex digest.
            Checksum = hashHex.ToString().ToLower();
        }

        public class TransactionDetails
        {
            public TransactionAmounts Amounts { get; set; }
            public TransactionInfo TxnInfo { get; set; }
            public TransactionAdditionalParams AdditionalParams { get; set; }
        }

        public class TransactionAmounts
        {
            public int Amount { get; set; }
        }

        public class TransactionInfo
        {
            public string Mrn { get; set; }
            public string InvoiceNo { get; set; }
        }

        public class TransactionAdditionalParams
        {
            public bool IsQfpay { get; set; }
        }
    }
}
