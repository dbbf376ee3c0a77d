/*
 * Pairs a list of T in data with a separate integer CountAll.
 */
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class ObjectsResponse<T>
    {
        public List<T> data { get; set; }
        public int CountAll { get; set; }
    }
}
