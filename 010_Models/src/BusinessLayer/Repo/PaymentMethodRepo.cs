/*
 * Provides a repository for PaymentMethod rows through InheritedRepoBase, with no extra queries.
 */
using Microsoft.Extensions.Options;
using Selroro.Payment.Models;
using Selroro.Persistence.Shared;

namespace Selroro.Payment.Repo
{
    public class PaymentMethodRepo : InheritedRepoBase<PaymentMethod>
    {
        public PaymentMethodRepo(IOptions<PaymentExtendedOptions> extOptions)
            : base (extOptions)
        {}
    }
}
