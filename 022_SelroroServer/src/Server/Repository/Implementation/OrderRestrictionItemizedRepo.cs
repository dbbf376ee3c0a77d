/*
 * Uses RepoBase for RuleItem, the same entity type that RuleItemRepo also works on.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class OrderRestrictionItemizedRepo : RepoBase<RuleItem>
    {
        public OrderRestrictionItemizedRepo() : base(true) { }
    }
}
