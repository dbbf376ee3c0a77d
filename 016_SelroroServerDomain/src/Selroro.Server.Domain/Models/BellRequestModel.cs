/*
 * Pairs a table with a BellRequest code for a bell request.
 */
using Selroro.Server.Domain.Enum.Request.Bell;

namespace Selroro.Server.Domain.Models
{
    public class BellRequestModel
    {
        public TableModel table { get; set; }

        public BellRequest request_code { get; set; }
    }
}
