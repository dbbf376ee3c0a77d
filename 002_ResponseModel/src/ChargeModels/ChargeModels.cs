/*
 * Request and response shapes for creating, fetching and refunding a charge, with snake_case
 * property names that Newtonsoft serializes exactly as written; only the response type adds
 * behaviour, rendering itself as JSON.
 */
using Newtonsoft.Json;

namespace PeldeVel.ChargeModels
{
    public class CreateFiservChargeRequest
    {
        public decimal amount { get; set; }
        public string ref_id { get; set; }
    }
    public class GetFiservChargeRequest
    {
        public string ref_id { get; set; }
        public string payment_source_charge_ref { get; set; }
    }
    public class RefundFiservChargeRequest
    {
        public string ref_id { get; set; }
        public string payment_source_charge_ref { get; set; }
    }
    public class FiservChargeResponse
    {
        public string status { get; set; }
        public string payment_source_last4 { get; set; }
        public string payment_source_method { get; set; }
        public string payment_source_charge_ref { get; set; }
        public string error { get; set; }
        /// <summary>
        /// Uses default serializer settings, so unset fields such as error still appear in the
        /// output as null.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
