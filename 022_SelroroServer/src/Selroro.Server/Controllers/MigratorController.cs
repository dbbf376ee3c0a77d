/*
 * Starts customer and transaction sync jobs over GET endpoints. Both customer routes call the same
 * identity migrator method and return its summary: the upgrade route passes null for the ids,
 * while the sync route forwards the ids from the request. The transaction route calls the static
 * TransactionManager and answers 200 OK once it returns.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Migrators;
using Selroro.Server.Service;


namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class MigratorController : AuthBaseController
{
    private readonly IdentityMigrator _identityMigrator;

    public MigratorController(IdentityMigrator identityMigrator)
    {
        _identityMigrator = identityMigrator;
    }

    [HttpGet]
    [Route("api/migrator/upgrade-crm")]
    public CustomerSyncSummary UpgradeCrm()
    {
        var result = _identityMigrator.SyncCustomersToCloud(null);
        return result;
    }

    [HttpGet]
    [Route("api/migrator/sync-customers")]
    public CustomerSyncSummary UpgradeCustomers(SyncRequest request)
    {
        var result = _identityMigrator.SyncCustomersToCloud(request.ids);
        return result;
    }

    [HttpGet]
    [Route("api/migrator/sync-transaction")]
    public IActionResult SyncTransactions()
    {
        TransactionManager.SyncTransactions();
        return Ok();
    }
}
