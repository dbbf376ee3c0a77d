/*
 * Binds the generic RepoBase operations to UiControlData and adds no members of its own.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
   
    public class UiControlRepo : RepoBase<UiControlData>
    {
        public UiControlRepo() : base(true) { }
    }
}
