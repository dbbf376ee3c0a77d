/*
 * Loads combo items in one repository read each: for itemized invoice combo lines by item id, or
 * for combo groups by group id.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Product.Combo
{
    public partial class ComboItemService
    {
        private List<ComboItemModel> Read(List<InvoiceComboItemizedModel> cb_itemized_list, bool all = false, bool is_delete = false)
        {
            // Distinct keeps the id list short when several invoice lines use the same combo item.
            var ids = string.Join(",", cb_itemized_list.Select(x => x.combo_item_id).Distinct());
            return Reader(_comboItemRepo.Read("id", ids, all, is_delete));
        }

        private List<ComboItemModel> Read(List<ComboGroupModel> cb_grp_list, bool all = false, bool is_delete = false)
        {
            var ids = string.Join(",", cb_grp_list.Select(x => x.id));
            return Reader(_comboItemRepo.Read("combo_group_id", ids, all, is_delete));
        }
    }
}
