/*
 * Wraps a list of TableModel under table.
 */
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class TableModels
    {
        public List<TableModel> table { get; set; }
    }
}
