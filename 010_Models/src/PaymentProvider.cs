using Selroro.Payment.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Selroro.Payment.Interfaces
{
    public interface IPaymentProvider
    {
        bool IsPaymentSupported(string paymentMethodCode);

        Task<List<PaymentSource>> ReadPaymentSourcesByUserAsync(int userId);
        Task<PaymentSource> ReadPaymentSourceByIdAsync(int id);
        Task<Charge> CreateChargeAsync(Charge charge);
        Task<Charge> SendChargeToProviderAsync(Charge charge);

        /// <summary>
        /// Creates payment source in the local database
        /// </summary>
        /// <param name="src"></param>
        /// <returns>payment source including ProviderSourceId</returns>
        Task<PaymentSource> CreatePaymentSourceAsync(PaymentSource src);

        /// <summary>
        /// Creates payment source at Stripe
        /// </summary>
        /// <param name="src"></param>
        /// <returns>payment source including card last4, expirty month/year</returns>
        Task<PaymentSource> CreatePaymentSourceInProviderAsync(PaymentSource src);

        Task<PaymentSource> DeletePaymentSourceAsync(PaymentSource src);
        Task<PaymentSource> DeletePaymentSourceInProviderAsync(PaymentSource src);

        Task<bool> ProviderAccountExistsAsync(int userId);
        Task<bool> HasOwnershipAsync(PaymentSource src);
        Task<bool> HasOwnershipAsync(int sourceId, int userId);
        Task<ProviderAccount> ReadOrCreateProviderAccountAsync(int userId, string name, string phoneNumber);
        Task<ProviderAccount> ReadProviderAccountByUserIdAsync(int userId);
        Task<string> CreateAccountInProviderAsync(string name, string phoneNumber);
    }
}
