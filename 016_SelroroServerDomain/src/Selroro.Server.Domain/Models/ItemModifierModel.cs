/*
 * Adds nothing to ItemModifierEntity and is marked Serializable.
 */
using Selroro.Server.Domain.Entities;
using System;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class ItemModifierModel : ItemModifierEntity
    {
    }
}
