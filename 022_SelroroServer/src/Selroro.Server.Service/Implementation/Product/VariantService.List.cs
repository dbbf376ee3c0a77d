/*
 * Loads variants only for items of PARENT type, in one repository read by item id; other items
 * contribute no ids.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Service.Implementation.Product;

public partial class VariantService
{
    private List<VariantModel> Read(List<ItemModel> itm_lst)
    {
        var ids = string.Join(",", itm_lst.Where(x => x.type == ItemType.PARENT).Select(x => x.id));
        return Reader(_variantRepo.Read("item_id", ids));
    }
}
