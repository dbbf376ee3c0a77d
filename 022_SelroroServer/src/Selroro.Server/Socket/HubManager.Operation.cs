/*
 * Pushes the latest operation history from OperationManager as an "Operation" message.
 */
using Selroro.Server.Service;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void PushOperation(OperationManager operationManager)
    {
        Push("Operation", operationManager.FindLatestOperation());
    }
}
