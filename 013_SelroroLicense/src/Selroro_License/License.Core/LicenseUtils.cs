/*
 * Returns new quota records made with QuotaModel's copy constructor, each with its expiry reset to
 * DateTime.MinValue, so the caller's records keep their own expiry values.
 */
using System;
using System.Collections.Generic;
using Selroro.License.Core.Model;

namespace Selroro.License.Core
{
    public static class LicenseUtils
    {
        public static List<QuotaModel> Purify(IEnumerable<QuotaModel> quotas)
        {
            var  result = new List<QuotaModel>();
            foreach (var item in quotas)
            {
                var x = new QuotaModel(item);
                x.datetime_expiry = DateTime.MinValue;
                result.Add(x);
            }
            return result;
        }
    }
}
