/*
 * Loads price rules through RuleRepo and removes deleted rule items from each rule before
 * returning it. GetAllAsync skips deleted rules. GetByIdAsync filters on id alone and returns null
 * when no rule matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service
{
    /// <summary>Price rules with their live rule items.</summary>
    public class RuleManager
    {
        private readonly RuleRepo _ruleRepo;

        public RuleManager(RuleRepo ruleRepo)
        {
            _ruleRepo = ruleRepo;
        }

        public async Task<IEnumerable<Rule>> GetAllAsync(CancellationToken token = default)
        {
            var rules = await _ruleRepo.Load(token, x => !x.is_delete);
            rules.ForEach(Repair);

            return rules;
        }

        public async Task<Rule> GetByIdAsync(int id, CancellationToken token = default)
        {
            var rule = (await _ruleRepo.Load(token, x => x.id == id)).FirstOrDefault();
            if (rule != null) Repair(rule);

            return rule;
        }

        private static void Repair(Rule rule)
        {
            // A null item list becomes an empty list, so callers can loop over rule_items without
            // a null check.
            rule.rule_items = (rule.rule_items ?? new List<RuleItem>()).Where(x => !x.is_delete).ToList();
        }
    }
}
