/*
 * Manages rules and their child rule items through a list endpoint and endpoints to create, update
 * and delete them. Reads go through the rule manager, while existence checks and saves go through
 * the rule repository and item removals through the rule item repository. Create accepts only new
 * objects. Update first deletes stored items that the incoming rule no longer lists, and delete
 * removes every item before removing the rule itself.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Domain.Shared;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Extensions;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service;
using Selroro.Server.Service.Implementation;
using Selroro.Server.Utils;
using Sentry;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class RuleController : AuthBaseController
    {
        private readonly RuleRepo _ruleRepo;
        private readonly RuleManager _ruleManager;
        private readonly RuleItemRepo _ruleItemRepo;

        public RuleController(RuleRepo ruleRepo, RuleManager ruleManager, RuleItemRepo ruleItemRepo) {
            _ruleRepo = ruleRepo;
            _ruleManager = ruleManager;
            _ruleItemRepo = ruleItemRepo;
        }

        [Route("api/rules")]
        [HttpGet]
        public async Task<IActionResult> GetAsync()
        {
            var response = new ObjectsResponse<Rule>();

            response.data = (await _ruleManager.GetAllAsync()).ToList();

            return new OkObjectResult(response);
        }

        [Route("api/rules/rule")]
        [HttpPut]
        public async Task<IActionResult> CreateAsync(Rule rule)
        {
            // A non-zero id on the rule or on any of its items marks an existing object, so the
            // request gets a 422 response and must use the POST update route instead.
            if (rule.id != 0 || rule.rule_items.Any(x => x.id != 0))
                return new UnprocessableEntityObjectResult(rule.AddError("use update api if the object id is not null or empty"));

            await _ruleRepo.SaveAsync(rule, true);

            return new OkObjectResult(rule);
        }


        [Route("api/rules/rule")]
        [HttpPost]
        public async Task<IActionResult> UpdateAsync(Rule rule)
        {

            if (!_ruleRepo.Exist(rule.id))
                return new NotFoundObjectResult(rule.AddError("the object is not found"));

            var currentRule = await _ruleManager.GetByIdAsync(rule.id);

            // Stored items missing from the request are deleted: stored items 1, 2 and 3 with
            // incoming items 1 and 3 delete item 2, and the save then handles the incoming list.
            foreach (var item in currentRule.rule_items)
            {
                if (!rule.rule_items.Any(x => x.id == item.id))
                    await _ruleItemRepo.DeleteAsync(item.id);
            }

            // The deletion pass runs before the save, so removed items are already gone when the
            // incoming rule is written.
            await _ruleRepo.SaveAsync(rule, true);

            return new OkObjectResult(rule);
        }

        [Route("api/rules/{id:int}")]
        [HttpDelete]
        public async Task<IActionResult> DeleteAsync(int id)
        {
            // A placeholder Rule carries the id so that a not-found response can be built with
            // AddError even though nothing has been loaded.
            var rule = new Rule
            {
                id = id
            };

            if (!_ruleRepo.Exist(rule.id))
                return new NotFoundObjectResult(rule.AddError("the object is not found"));

            // The stored rule replaces the placeholder so that its items are known and the full
            // deleted rule can be returned in the response.
            rule = await _ruleManager.GetByIdAsync(rule.id);

            // Each item is deleted through the item repository before the rule itself is removed.
            foreach (var item in rule.rule_items)
            {
                await _ruleItemRepo.DeleteAsync(item.id);
            }

            await _ruleRepo.DeleteAsync(rule.id);

            return new OkObjectResult(rule);
        }

    }
}
