/*
 * Loads the groups of several combos in one repository read, matching combo_id against the combos'
 * ids joined with commas, for example "3,7,9".
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Product.Combo
{
    public partial class ComboGroupService
    {
        public List<ComboGroupModel> Read(List<ComboModel> combo_list, bool all = false, bool is_delete = false)
        {
            var list_db = ComboGroupRepo.Read("combo_id", string.Join(",", combo_list.Select(x => x.id)), all, is_delete);
            return Reader(list_db);
        }
    }
}
