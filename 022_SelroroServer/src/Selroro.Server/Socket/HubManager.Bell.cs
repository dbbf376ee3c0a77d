/*
 * Pushes a "Bell" message holding the called table, which TableService rereads from the request's
 * table id.
 */
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Layout;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void Bell(BellRequestModel m, TableService tableService)
    {
        Push("Bell", new BellModel { table = tableService.Read(m.table.id) });
    }
}
