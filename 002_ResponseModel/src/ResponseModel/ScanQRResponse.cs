/*
 * Groups a status block, a details block of string fields and a checksum. ToJson writes them as
 * camel-cased JSON, for example WalletType becomes walletType, and leaves out nulls.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PeldeVel.ResponseModel
{
    public class ScanQRResponse : MCommerceModel
    {
        public class TransactionStatus
        {
            /// <summary>
            /// As an int, RespCode is written even when never assigned, as 0, whereas null strings
            /// beside it are skipped.
            /// </summary>
            public int RespCode { get; set; }
            public string RespMsg { get; set; }

            public string Response { get; set; }
        }

        public class TransactionDetails
        {
            /// <summary>
            /// All members are strings, so any unset one is simply absent from the output.
            /// </summary>
            public string AppCode { get; set; }
            public string Currency { get; set; }
            public string MerchantId { get; set; }
            public string RefNo { get; set; }
            public string Rrn { get; set; }
            public string TransTime { get; set; }
            public string WalletType { get; set; }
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

        public override string Checksum { get; set; }
    }
}
