/*
 * Describes a result as a status block, an optional details block and a checksum. It writes them
 * as camel-cased JSON, for example TxnStatus becomes txnStatus, and every null member is dropped.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PeldeVel.ResponseModel
{
    public class ErrorResponse : BaseModel
    {
        public class TxnStatusDetails
        {
            public int RespCode { get; set; }
            public string RespMsg { get; set; }
        }

        public class TxnDetailsDetails
        {
            /// <summary>
            /// These are nullable, so under NullValueHandling.Ignore any detail left unset is
            /// omitted from the output rather than written as 0 or false.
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

        public TxnStatusDetails TxnStatus { get; set; }
        public TxnDetailsDetails TxnDetails { get; set; }

        public string Checksum { get; set; }
    }
}
