/*
 * Holds an item modifier repository received through constructor injection, but declares no
 * actions itself. Unlike most sibling controllers, it carries no ApiExplorerSettings attribute.
 */
#region

using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Layout;

#endregion

namespace Selroro.Server.Controllers;

public class ModifierController : AuthBaseController
{
    private readonly ItemModifierRepo _itemModifierRepo;

    public ModifierController(ItemModifierRepo itemModifierRepo)
    {
        _itemModifierRepo = itemModifierRepo;
    }
}
