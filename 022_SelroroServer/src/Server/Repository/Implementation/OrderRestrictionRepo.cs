/*
 * Gives RepoBase access to Rule rows and shares that type with RuleRepo.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Persistence.Implementation
{
    
    public class OrderRestrictionRepo : RepoBase<Rule>
    {
        public OrderRestrictionRepo() : base(true) { }
    }
}
