/*
 * Exposes item modifiers under api/ItemOption, with POST updating, PUT creating and DELETE
 * removing through ItemModifierService. Each action turns the service's boolean result into an
 * int: 0 on failure, otherwise the modifier's id for POST and PUT, and 1 for DELETE.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Product.Item;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class ItemOptionController : AuthBaseController
{
    private readonly ItemModifierService _itemModifierService;
    
    public ItemOptionController(ItemModifierService itemModifierService)
    {
        _itemModifierService = itemModifierService;
    }

    [Route("api/ItemOption")]
    [HttpPost]
    public int Post(ItemModifierModel modifier)
    {
        var res = _itemModifierService.Update(modifier);
        if (res == false)
        {
            return 0;
        }

        return modifier.id;
    }
    [Route("api/ItemOption")]
    [HttpPut]
    public int Put(ItemModifierModel modifier)
    {
        var res = _itemModifierService.Create(modifier);
        if (res == false)
        {
            return  0;
        }

        return modifier.id;
    }

    [Route("api/ItemOption")]
    [HttpDelete]
    public int Delete(string id)
    {
        // int.Parse throws a FormatException for a non-numeric id.
        var res = _itemModifierService.Delete(int.Parse(id));
        return res != false ? 1 : 0;
    }
}
