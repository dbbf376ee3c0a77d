/*
 * Binds the generic RepoBase operations to PaymentCurrencyEntity and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class PaymentCurrencyRepo : RepoBase<PaymentCurrencyEntity>
    {
        public PaymentCurrencyRepo() : base(true) { }
    }
}
