/*
 * Holds the assembly-qualified provider type names that PaymentFactory later resolves.
 */
using System.Collections.Generic;

namespace Selroro.Payment.Models
{
    public class PaymentOptions
    {
        public List<string> Providers { get; set; }
    }
}
