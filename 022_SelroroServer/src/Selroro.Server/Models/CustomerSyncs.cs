/*
 * Customer sync summary of counts and ids; nothing here keeps the counts and the lists in step.
 */
using System.Collections.Generic;
using Selroro.Server.Migrators;
namespace Selroro.Server.Migrators;

public class CustomerSyncSummary
{
    public int all_count { get; set; }

    public int failed_count { get; set; }

    public List<int> ids { get; set; }

    public List<int> failed_ids { get; set; }
}
