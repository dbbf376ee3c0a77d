/*
 * Holds a status block, an optional details block and a checksum, and writes them as camel-cased
 * JSON in which unset members are left out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PeldeVel.ResponseModel
{
    public class SettlementReportResponse : MCommerceModel
    {
        /// <summary>
        /// This status block has no Response field, and its int RespCode is always written.
        /// </summary>
        public class TransactionStatus
        {
            public int RespCode { get; set; }
            public string RespMsg { get; set; }
        }

        public class TransactionDetails
        {
            /// <summary>
            /// These are nullable, so each detail that was never set is omitted instead of being
            /// written as 0 or false.
            /// </summary>
            public int? BatchNo { get; set; }
            public string InvoiceNo { get; set; }
            public bool? IsMicros { get; set; }
            public bool? PinVerify { get; set; }
            public bool? SignFree { get; set; }
            public bool? Signed { get; set; }
            public int? TraceNo { get; set; }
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
