/*
 * Wraps the table that a bell event concerns.
 */
namespace Selroro.Server.Domain.Models
{
    public class BellModel
    {
        public TableModel table { get; set; }
    }
}
