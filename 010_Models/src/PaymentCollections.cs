/*
 * Declares an empty concrete class inside the Interfaces namespace.
 */
using Selroro.Payment.Models;

namespace Selroro.Payment.Interfaces
{
    public class IPaymentCollections
    {
    }
}
