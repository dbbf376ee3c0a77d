/*
 * Holds the status, card transaction details and checksum of a transaction lookup. ToJson emits
 * camel-cased names and drops null members, so an unset TxnStatus or TxnDetails block is absent
 * from the output. GetLast4Digits pulls the last four characters of the card number from the
 * details block.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PeldeVel.ResponseModel
{
    public class QueryTransactionResponse : MCommerceModel
    {
        public class TransactionStatus
        {
            public int RespCode { get; set; }
            public string RespMsg { get; set; }

            public string Response { get; set; }
        }

        public class TransactionDetails
        {
            public string AcquirerName { get; set; }
            public string Amount { get; set; }
            public string AppCode { get; set; }
            /// <summary>
            /// BatchNo, TraceNo and the flags are value types, so they are serialised every time,
            /// with 0 or false standing in for values never set.
            /// </summary>
            public int BatchNo { get; set; }
            public string CardNo { get; set; }
            public string Currency { get; set; }
            public bool DccFlag { get; set; }
            public string EnterMode { get; set; }
            public string ExpDate { get; set; }
            public bool FlagNac { get; set; }
            public string HostRspCode { get; set; }
            public string HostRspMsg { get; set; }
            public string InvoiceNo { get; set; }
            public bool IsMicros { get; set; }
            public string IssuerName { get; set; }
            public string MerchantId { get; set; }
            public string MerchantName { get; set; }
            public bool PinVerify { get; set; }
            public string RefNo { get; set; }
            public string SignData { get; set; }
            public bool SignFree { get; set; }
            public bool Signed { get; set; }
            public string TerminalId { get; set; }
            public string TipAmount { get; set; }
            public string Token { get; set; }
            public int TraceNo { get; set; }
            public string TransTime { get; set; }
        }

        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }

        public TransactionStatus TxnStatus { get; set; }
        public TransactionDetails TxnDetails { get; set; }

        /// <summary>
        /// It is left out of the output while null, because of NullValueHandling.Ignore.
        /// </summary>
        public override string Checksum { get; set; }

        /// <summary>
        /// Slices CardNo at Length - 4, so "12345678" gives "5678". It throws when TxnDetails or
        /// CardNo is null, and throws ArgumentOutOfRangeException when CardNo has fewer than four
        /// characters.
        /// </summary>
        public string GetLast4Digits()
        {
            return TxnDetails.CardNo.Substring(TxnDetails.CardNo.Length - 4);
        }
    }
}
