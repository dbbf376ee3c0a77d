/*
 * Result of a transaction upload, holding the ids of the entries that failed.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using NSwag.Annotations;
using ServiceStack.Text;

namespace Selroro.Server.Migrators;

public class TransactionUploads
{
    public List<int> FailedIds { get; set; }
}
