/*
 * Declares a contract for enabled payment method codes and an API key.
 */
using System.Collections.Generic;

namespace Selroro.Payment.Interfaces
{
    public interface IPaymentOptions
    {
        List<string> EnabledPaymentMethods { get; set; }
        string ApiKey { get; set; }
    }
}
