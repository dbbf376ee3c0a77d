/*
 * License record: id, device, plan, expiry and activation times, company, license state, API key
 * and QR code order settings. A copy constructor duplicates every field into a new instance.
 */
using Selroro.License.Core.Model;
using System;
using Newtonsoft.Json;

namespace Selroro.Server.Domain.Models
{
    public class LicenseModel
    {
        public int license_id { get; set; }

        public int device { get; set; }

        public DateTime expiry_datetime { get; set; }

        public DateTime activation_datetime { get; set; }

        public string company { get; set; }

        public int plan { get; set; }

        public int plan_qrcode_order { get; set; }

        public DateTime ed_qrcode_order { get; set; }

        public int[] qrcode_order_table { get; set; }

        public LicenseState code { get; set; }

        public string api_key { get; set; }

        public LicenseModel()
        {            
        }

        /// <summary>
        /// Copies every field; qrcode_order_table is an array, so the copy shares it with m and
        /// element changes show in both.
        /// </summary>
        public LicenseModel(LicenseModel m) 
        {
            this.license_id = m.license_id;
            this.device = m.device;
            this.expiry_datetime = m.expiry_datetime;
            this.activation_datetime = m.activation_datetime;
            this.company = m.company;
            this.plan = m.plan;
            this.plan_qrcode_order = m.plan_qrcode_order;
            this.ed_qrcode_order = m.ed_qrcode_order;
            this.qrcode_order_table = m.qrcode_order_table;
            this.code = m.code;
            this.api_key = m.api_key;
        }
    }
}
