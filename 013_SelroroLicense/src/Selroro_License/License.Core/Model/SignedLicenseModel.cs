/*
 * Holds a license's id, key, issue and activation times, per-system device counts and state.
 */
using Selroro.Interfaces;
using System;
using System.Collections.Generic;

namespace Selroro.License.Core.Model
{
    public class SignedLicenseModel
    {
        public SignedLicenseModel()
        {
        }

        public SignedLicenseModel(SignedLicenseModel other)
        {
            id = other.id;
            api_key = other.api_key;
            datetime_issue = other.datetime_issue;
            datetime_activation = other.datetime_activation;
            // A new dictionary is made, so changing one model's quotas leaves the other alone. A
            // null other, or a null quota in it, throws.
            device_quota = new Dictionary<SystemCode, int>(other.device_quota);
            state = other.state;
        }

        public int id { get; set; }

        public string api_key { get; set; }

        public DateTime datetime_issue { get; set; }

        public DateTime datetime_activation { get; set; }

        public Dictionary<SystemCode, int> device_quota { get; set; } = new Dictionary<SystemCode, int>();

        public LicenseState state { get; set; }
    }
}
