/*
 * Holds payment method names as strings on an instance.
 */
namespace Selroro.Server.Domain.Types
{
    public class PaymentMethodType
    {
        /// <summary>
        /// An instance field, not a const, so reading it needs an instance, and each instance can
        /// change its own value.
        /// </summary>
        public string STRIPE = "STRIPE";
    }
}
