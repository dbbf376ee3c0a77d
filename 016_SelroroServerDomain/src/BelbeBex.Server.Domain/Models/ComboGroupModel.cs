/*
 * Combo group that adds its list of combo items to the stored group entity.
 */
using System;
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class ComboGroupModel : ComboGroupEntity
    {

        public List<ComboItemModel> combo_item { get; set; }
    }//class ends
}//namespace ends
