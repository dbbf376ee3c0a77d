/*
 * Gives RepoBase access to TransactionRequest rows and adds nothing beyond a constructor that
 * passes true.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using Status = Selroro.Server.Domain.Enum.Status;

namespace Selroro.Server.Persistence.Implementation
{
    public class TransactionRequestRepo : RepoBase<TransactionRequest>
    {
       public TransactionRequestRepo() : base(true) { }
    }
}
