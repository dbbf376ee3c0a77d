/*
 * Combo item that carries the item entity it refers to, for returning both together.
 */
using System;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class ComboItemModel : ComboItemEntity
    {
        public ItemEntity item { get; set; }
    }//class ends
}//namespace ends
