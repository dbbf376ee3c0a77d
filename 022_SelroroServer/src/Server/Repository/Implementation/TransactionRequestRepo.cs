using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Persistence.Extensions;
using Status = Selroro.Server.Domain.Abstraction.Status;

namespace Selroro.Server.Persistence.Implementation
{
    public class TransactionRequestRepo : RepoBase<TransactionRequest>
    {
       public TransactionRequestRepo() : base(true) { }
    }
}
