/*
 * Gives RepoBase access to SyncInv rows and adds no members beyond a constructor that passes true.
 */
namespace Selroro.Server.Persistence.Implementation
{
    using Selroro.Server.Domain.Entities;
    using Selroro.Server.Persistence.Abstract;


    public class TransactionRepo : RepoBase<SyncInv>
    {

        public TransactionRepo() : base(true)
        {
        }
    }

}
