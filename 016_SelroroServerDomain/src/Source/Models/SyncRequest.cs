/*
 * Sync request carrying ids as one string rather than a list.
 */
namespace Selroro.Server.Domain.Models
{
    public class SyncRequest
    {
        public string ids { get; set; }
    }
}
