/*
 * Reports a numeric response code with a status and a message, rendered as camel-cased JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PeldeVel.ResponseModel
{
    public class RequestResult : BaseModel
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
        /// This is non-nullable, so it is always serialised and shows 0 when unset.
        /// </summary>
        public int ResponseCode { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
