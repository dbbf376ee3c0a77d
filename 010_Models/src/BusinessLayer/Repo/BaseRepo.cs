/*
 * Registers a repository for Charge rows using the shared MySQL setup in InheritedRepoBase.
 */
using Microsoft.Extensions.Options;
using Selroro.Payment.Models;
using Selroro.Persistence.Shared;
using ServiceStack.OrmLite;

namespace Selroro.Payment.Repo
{
    public class ChargeRepo : InheritedRepoBase<Charge>
    {
        public ChargeRepo(IOptions<PaymentExtendedOptions> extOptions)
        : base(extOptions)
        {}
    }
}
