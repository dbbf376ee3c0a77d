/*
 * Binds the shared repository to PaymentMethodsEntity, so every query targets the payment_method
 * table.
 */
using Migrator.Entity;

namespace Migrator.Repo
{
    public class PaymentMethodsRepo : AbstractRepository<PaymentMethodsEntity>
    {
        public PaymentMethodsRepo()
        {
        }
    }
}
