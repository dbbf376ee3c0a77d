/*
 * Rings a bell by handing the request and the table service to the hub manager, which does the
 * work.
 */
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Domain.Models;
using Selroro.Server.Socket;

namespace Selroro.Server.Service.Implementation.Bell;

public class BellService
{
    private readonly TableService _tableService;

    public BellService(TableService tableService)
    {
        _tableService = tableService;
    }
    
    public void Ring(BellRequestModel m)
    {
        HubManager.Bell(m, _tableService);
    }
}
