/*
 * Serializable variant models: a definition extended with attribute and attribute item names and
 * aliases, and a variant holding its definitions and the item entity it belongs to.
 */
using System;
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class VariantDefinitionModel : VariantDefinitionEntity
    {
        public string attribute_name { get; set; }
        public string attribute_alias { get; set; }
        public string attribute_item_name { get; set; }
        public string attribute_item_alias { get; set; }
    }
    [Serializable]
    public class VariantModel : VariantEntity
    {
        public List<VariantDefinitionModel> variant_definition { get; set; }
        public ItemEntity item { get; set; }
    }
}
