/*
 * Carries a numeric code, a response code and a message, written as camel-cased JSON with null
 * strings left out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PeldeVel.ResponseModel
{
    public class ACKResponse : BaseModel
    {
        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }

        /// <summary>
        /// An int is never null, so this is always written, as 0 when unset.
        /// </summary>
        public int Code { get; set; }
        public string RespCode { get; set; }
        public string RespMsg { get; set; }
    }
}
