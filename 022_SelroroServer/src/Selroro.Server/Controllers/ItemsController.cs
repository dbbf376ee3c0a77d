/*
 * Computes discounted prices for the whole item list given an invoice. It clones the item list,
 * groups the invoice lines by the rule on each line's item, and for each known rule appends a
 * Repricing from each rule item to the items it covers, along with the total quantity ordered
 * under that rule. It then walks the lines again and counts in repricing.used how often each
 * item's repricing amount was actually charged. An empty invoice, or one where no line carries a
 * rule, returns the clone without repricing.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Selroro.Domain.Shared;
using Selroro.Interfaces;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Extensions;
using Selroro.Server.Service;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Product.Item;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ItemsController : AuthBaseController
    {
        private readonly RuleManager _ruleManager;
        private readonly ItemService _itemService;
        private readonly InvoiceProcessService _invoiceProcessService;
        
        public ItemsController(RuleManager ruleManager,ItemService itemService,
            InvoiceProcessService invoiceProcessService)
        {
            _ruleManager = ruleManager;
            _itemService = itemService;
            _invoiceProcessService = invoiceProcessService;
        }

        [Route("api/v3/items/get-repricing")]
        [HttpPost]
        public async Task<IActionResult> GetItemsDiscountedPriceAsync(Invoice invoice)
        {
            ObjectsResponse<ItemModel> res = new();
            // Every repricing below is appended to items in this cloned list, which is what the
            // response returns.
            res.data = _itemService.Get().item.Clone();
            if (invoice.invoice_line == null || invoice.invoice_line.Count == 0)
            {
                return Ok(res);
            }
            // Ensure runs before any line's item is read, and its result replaces the request's
            // invoice.
            invoice = _invoiceProcessService.Ensure(invoice);
            
            if (invoice.invoice_line.All(x => x.item.rule_id == 0))
            {
                return Ok(res);
            }
            
            // Maps each nonzero rule id to the summed quantity of its lines; e.g. rule 7 lines
            // with quantities 2 and 3 plus a rule 9 line with quantity 1 give {7: 5, 9: 1}.
            var selectedRuleDicts = invoice.invoice_line.Where(x => x.item.rule_id != 0).GroupBy(x => x.item.rule_id).ToDictionary(x => x.Key, y => y.Sum(z => z.quantity));
            
            var rules = await _ruleManager.GetAllAsync(); 
             
            foreach (var selectedRuleItem in selectedRuleDicts)
            {
                // Rule ids the rule manager does not return are skipped; Single then throws if it
                // returns more than one rule with the same id.
                if (rules.All(x => x.id != selectedRuleItem.Key))
                {
                    continue;
                }
                
                var rule = rules.Single(x => x.id == selectedRuleItem.Key);
                foreach (var ruleItem in rule.rule_items)
                {
                    // ALL reprices every item; INCLUSIVE reprices only items whose category_id or
                    // id is in ruleItem.ids, per model "category" or "item"; EXCLUSIVE reprices
                    // the rest. INCLUSIVE or EXCLUSIVE with any other model string adds nothing.
                    if (ruleItem.applying_type == ApplyingType.ALL)
                    {
                        res.data.ForEach(x => { 
                            x.Append(new Repricing(
                                ruleItem.discount_calc_type,
                                ruleItem.discount_amount,
                                ruleItem.discount_percent,
                                ruleItem.order_quota), selectedRuleItem.Value);
                        });
                    }
                    else if (ruleItem.applying_type == ApplyingType.INCLUSIVE && ruleItem.model == "category")
                    {
                        res.data.Where(x => ruleItem.ids.Contains(x.category_id))
                        .ToList().ForEach(x => {
                            x.Append(new Repricing(
                                ruleItem.discount_calc_type,
                                ruleItem.discount_amount,
                                ruleItem.discount_percent,
                                ruleItem.order_quota), selectedRuleItem.Value);
                        });
                    }
                    else if (ruleItem.applying_type == ApplyingType.INCLUSIVE && ruleItem.model == "item")
                    {
                        res.data.Where(x => ruleItem.ids.Contains(x.id))
                            .ToList().ForEach(x => { 
                                x.Append(new Repricing(
                                    ruleItem.discount_calc_type,
                                    ruleItem.discount_amount,
                                    ruleItem.discount_percent,
                                    ruleItem.order_quota), selectedRuleItem.Value);
                            });
                        
                    }
                    else if (ruleItem.applying_type == ApplyingType.EXCLUSIVE && ruleItem.model == "category")
                    {
                        res.data.Where(x => !ruleItem.ids.Contains(x.category_id))
                        .ToList().ForEach(x => {
                            x.Append(new Repricing(
                                ruleItem.discount_calc_type,
                                ruleItem.discount_amount,
                                ruleItem.discount_percent,
                                ruleItem.order_quota), selectedRuleItem.Value);
                        });
                    }
                    else if (ruleItem.applying_type == ApplyingType.EXCLUSIVE && ruleItem.model == "item")
                    {
                        res.data.Where(x => !ruleItem.ids.Contains(x.id))
                            .ToList().ForEach(x => { 
                                x.Append(new Repricing(
                                    ruleItem.discount_calc_type,
                                    ruleItem.discount_amount,
                                    ruleItem.discount_percent,
                                    ruleItem.order_quota), selectedRuleItem.Value);
                            });
                    }
                    
                }
            }
            
            
            foreach (var line in invoice.invoice_line)
            {
                // Single throws unless exactly one cloned item matches the line's item_id.
                var item = res.data.Single(x => x.id == line.item_id);
                if (item.repricing != null)
                {
                    // A combo line counts at most one use, when its combo_actual_price equals the
                    // repricing amount.
                    if (line.item.type == ItemType.combo)
                    {
                        if (line.combo_actual_price == item.repricing.amount)
                        {
                            item.repricing.used++;
                        }
                        continue;
                    }
                    
                    //when not combo
                    if (line.invoice_itemized == null)
                    {
                        continue;
                    }

                    if (line.invoice_itemized?.Count == 0)
                    {
                        continue;
                    }
                    // Each itemized entry charged exactly the repricing amount counts once; e.g.
                    // amount 90 and itemized prices 90, 100, 90 add 2 to used.
                    item.repricing.used += line.invoice_itemized.Count(x =>
                        x.actual_price == item.repricing.amount &&
                        line.item.id == item.id);
                }
            }

            return Ok(res);
        }
    }
}
