/*
 * Serializable wrapper around a list of item modifiers, null until set.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class ItemModifierModels
    {
        public System.Collections.Generic.List<ItemModifierModel> modifier { get; set; }
    }
}
