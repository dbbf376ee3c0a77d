/*
 * Declares an empty controller hidden from API explorer; it has no actions.
 */
using Selroro.Server.Controllers.Abstract;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class InventoryController : AuthBaseController
    {
    }
}
