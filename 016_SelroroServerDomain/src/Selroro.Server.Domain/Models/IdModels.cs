/*
 * A list of ids, starting empty, with a separate long count_all.
 */
using ServiceStack.DataAnnotations;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class IdModels
    {
        public List<int> ids { get; set; }
        public long count_all { get; set; }

        public IdModels()
        {
            this.ids = new List<int>();
        }
    }
}
