/*
 * Holds one quota record implementing IModel: a license code, created, expiry and revoke times,
 * and a premium flag.
 */
using Selroro.Interfaces;
using System;

namespace Selroro.License.Core.Model
{
    public class QuotaModel : IModel
    {
        public QuotaModel()
        {
        }

        /// <summary>
        /// Copies every property one by one, so a null argument throws NullReferenceException, and
        /// the license code string is shared by reference.
        /// </summary>
        public QuotaModel(QuotaModel other)
        {
            license_code = other.license_code;
            datetime_created = other.datetime_created;
            datetime_expiry = other.datetime_expiry;
            datetime_revoke = other.datetime_revoke;
            premium = other.premium;
        }

        public string license_code { get; set; }

        public DateTime datetime_created { get; set; }

        public DateTime datetime_expiry { get; set; }

        public DateTime datetime_revoke { get; set; }

        public bool premium { get; set; }
    }
}
