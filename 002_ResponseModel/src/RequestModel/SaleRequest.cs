/*
 * Models a sale request. ToJson gives camelCase JSON without null members, and CalculateChecksum
 * stores a lowercase SHA-256 hex digest of Workflow, TranType, Amount and Mrn. Several request
 * types derive from it unchanged, so edits here change them all.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PeldeVel.RequestModel
{
    public class SaleRequest : BillerRequestModel
    {
        /// <summary>
        /// This hides the base TxnDetails, so CalculateChecksum sees only a value assigned through
        /// this type.
        /// </summary>
        public new TransactionDetails TxnDetails { get; set; }

        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }
        public override void CalculateChecksum()
        {
            // Amount 999 with Mrn "A1" makes the hashed text end in "999A1". A missing Amounts or
            // TxnInfo throws NullReferenceException.
            var inputMessage = Workflow + TranType + TxnDetails.Amounts.Amount + TxnDetails.TxnInfo.Mrn;

            var sha256 = System.Security.Cryptography.SHA256.Create();
            var hashValue = sha256.ComputeHash(Encoding.UTF8.GetBytes(inputMessage));

            var hashHex = new StringBuilder();
            foreach (var b in hashValue)
            {
                hashHex.Append(b.ToString("X2"));
            }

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
            /// <summary>
            /// Amount and IsQfpay are value types, so they are always serialized, even as 0 or
            /// false.
            /// </summary>
            public int Amount { get; set; }
        }

        public class TransactionInfo
        {
            public string Mrn { get; set; }
        }

        public class TransactionAdditionalParams
        {
            public bool IsQfpay { get; set; }
        }
    }
}
