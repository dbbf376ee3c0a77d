/*
 * Top of the combo tree: a combo holds groups, and each group holds its items.
 */
using System;
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class ComboModel : ComboEntity
    {
        public List<ComboGroupModel> combo_group { get; set; }
    }//class ends
}//namespace ends
