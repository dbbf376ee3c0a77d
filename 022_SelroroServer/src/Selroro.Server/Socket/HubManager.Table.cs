/*
 * Pushes the tables as tableService reads them to the hub clients and to Redis.
 */
using Selroro.Server.Service.Implementation.Layout;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void PushTable(TableService tableService)
    {
        Push("Table", tableService.Read());
    }
}
