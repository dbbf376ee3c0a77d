/*
 * Payment method records read from the payment/method path. LicenseStandardPaymentMethodService
 * deserializes the StandardPaymentMethodModels wrapper directly.
 */
using Selroro.Error;
using System.Collections.Generic;

namespace Selroro.License.Client.Model
{
    public class StandardPaymentMethodModel
    {
        public int id { get; set; }
        public string currency_code { get; set; }
        public string payment_method_code { get; set; }
        public string codename { get; set; }
        public string name_abbrev { get; set; }
        public string name { get; set; }
        public bool enable_drawer { get; set; }
        public bool enable_receipt { get; set; }
        public string image_url { get; set; }
        public bool is_cash { get; set; }
        public bool is_integrated { get; set; }
        public bool is_disabled { get; set; }
        public int type { get; set; }
        public string api_id { get; set; }
        public string api_key { get; set; }
        public long timestamp_create { get; set; }
        public long timestamp_update { get; set; }
        public bool is_delete { get; set; }
        public string image_base64 { get; set; }
        public ErrorModel error { get; set; }
    }

    /// <summary>
    /// After an HTTP failure the service returns this wrapper with payment_method_list and error
    /// both null, so callers must null-check the list.
    /// </summary>
    public class StandardPaymentMethodModels
    {
        public List<StandardPaymentMethodModel> payment_method_list { get; set; }

        public ErrorModel error { get; set; }
    }
}
