/*
 * Maps sync_node, whose key column is sync_node_id. The configuration is persisted only as
 * conf_json text; config is excluded from the table.
 */
using Selroro.Server.Domain.Models;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Alias("sync_node")]
    public class Node
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("sync_node_id")]
        public int id { get; set; }
        public int node_store_id { get; set; }
        public string conf_json { get; set; }

        [Ignore]
        public ConfigModel config { get; set; }
        /// <summary>
        /// Node does not derive from EntityBase, so it declares its own is_delete and has no
        /// store_id.
        /// </summary>
        public bool is_delete { get; set; }
    }
}
