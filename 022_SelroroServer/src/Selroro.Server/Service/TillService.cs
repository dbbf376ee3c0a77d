using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service;

/// <summary>The till under the name Startup registers; its work stands in OperationManager.</summary>
public class TillService
{
    private readonly OperationManager _operationManager;

    public TillService(OperationManager operationManager)
    {
        _operationManager = operationManager;
    }

    public int Process(TillModel m) => _operationManager.ProcessTill(m);
}
