/*
 * Binds the generic RepoBase operations to PaymentMethodEntity and adds no members of its own.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Persistence.Implementation
{
    
    public class PaymentMethodRepo : RepoBase<PaymentMethodEntity>
    {
        public PaymentMethodRepo() : base(true) { }
    }
}
