/*
 * OrmLite mappings for the rule and rule_item tables, where each rule owns its items through
 * rule_id, plus compound models that attach item details and a list of rule items.
 */
using System;
using System.Collections.Generic;
using ServiceStack.DataAnnotations;
using Selroro.Interfaces;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Abstract;

namespace Selroro.Server.Domain.Models
{
    [Alias("rule")]
    public class Rule : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        public string name { get; set; }
        public string alias { get; set; }
        public string code { get; set; }

        /// <summary>
        /// Reference makes this a child list that OrmLite loads and saves through RuleItem.rule_id
        /// rather than a column of its own.
        /// </summary>
        [Reference]
        public List<RuleItem> rule_items { get; set; }

        /// <summary>
        /// Ignore keeps error out of the table, so it only lives in memory.
        /// </summary>
        [Ignore]
        public string error { get; set; }

        /// <summary>
        /// IgnoreOnUpdate keeps the first created_at on later updates; both timestamps default to
        /// the moment the object is constructed.
        /// </summary>
        [IgnoreOnUpdate]
        public DateTime created_at { get; set; } = DateTime.Now;
        public DateTime updated_at { get; set; } = DateTime.Now;
    }

    [Alias("rule_item")]
    public class RuleItem : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        [References(typeof(Rule))]
        public int rule_id { get; set; }

        public string model { get; set; }
        public ApplyingType applying_type { get; set; }
        public CalcType discount_calc_type { get; set; }
        public decimal discount_amount { get; set; }
        public decimal discount_percent { get; set; }
        /// <summary>
        /// A complex property, so OrmLite keeps the whole list in one column.
        /// </summary>
        public List<int> ids { get; set; } // involved ids eg: item ids

        public decimal order_quota { get; set; }

        public DateTime updated_at { get; set; }
        /// <summary>
        /// Left out of inserts; unlike Rule, neither timestamp here has a default value.
        /// </summary>
        [IgnoreOnInsert]
        public DateTime created_at { get; set; }
    }

    //Compound properties, eg for get items related to rule;
    public class RuleItemModel : RuleItem
    {
        public ItemModel item { get; set; }
    }

    //Compound properties, eg for get rule_item for multiple rule;
    public class RuleModel : Rule
    {
        public List<RuleItemModel> rule_item { get; set; }
    }

    public class RuleModels
    {
        public List<RuleModel> rule { get; set; }
    }
}
