/*
 * Exposes operation history through the operation manager. It offers a GET for the latest
 * operation, a GET for closed operations, and a POST that saves an operation model and returns the
 * integer the manager yields.
 */
#region

using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Implementation.Kitchen;
using Selroro.Server.Service.Implementation.Layout;
using Selroro.Server.Service.Implementation.Payment;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.User;

#endregion

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class OperationAuthController : AuthBaseController
{
    private readonly OperationManager _operationManager;

    public OperationAuthController(OperationManager operationManager)
    {
        _operationManager = operationManager;
    }

    [HttpGet]
    [Route("api/Operation")]
    public OperationHistoryModel Read()
    {
        return _operationManager.FindLatestOperation();
    }

    [HttpGet]
    [Route("api/Operation/All")]
    public OperationHistoryModels ReadAll()
    {
        // The false argument goes to FindClosedOperations as is, and this route has no parameter
        // that could change it.
        return _operationManager.FindClosedOperations(false);
    }

    [HttpPost]
    [Route("api/Operation")]
    public int Process(OperationHistoryModel model)
    {
        // Whatever integer Save returns is sent back unchanged as the response body.
        return _operationManager.Save(model);
    }
}
