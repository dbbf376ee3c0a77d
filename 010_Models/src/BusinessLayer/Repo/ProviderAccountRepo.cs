/*
 * Provides a repository for ProviderAccount rows through InheritedRepoBase, adding no queries of
 * its own.
 */
using Microsoft.Extensions.Options;
using Selroro.Payment.Models;
using Selroro.Persistence.Shared;
using ServiceStack.OrmLite;

namespace Selroro.Payment.Repo
{
    public class ProviderAccountRepo : InheritedRepoBase<ProviderAccount>
    {
        public ProviderAccountRepo(IOptions<PaymentExtendedOptions> extOptions)
            : base(extOptions)
        { }
    }
}
