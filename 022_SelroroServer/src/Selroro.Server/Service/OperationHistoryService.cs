using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service;

/// <summary>The business day (operation history) under the name Startup registers; its work stands in OperationManager.</summary>
public class OperationHistoryService
{
    private readonly OperationManager _operationManager;

    public OperationHistoryService(OperationManager operationManager)
    {
        _operationManager = operationManager;
    }

    public int Save(OperationHistoryModel model) => _operationManager.Save(model);

    public OperationHistoryModel Read() => _operationManager.FindLatestOperation();
}
