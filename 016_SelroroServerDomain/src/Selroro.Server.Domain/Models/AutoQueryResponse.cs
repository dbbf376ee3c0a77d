/*
 * A generic query result: a page of data, an error text, and a total count.
 */
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    public class AutoQueryResponse<T>
    {
        public List<T> data { get; set; }
        public string error { get; set; }
        /// <summary>
        /// A long total, which can be larger than the number of entries in data.
        /// </summary>
        public long count_all { get; set; }
    }
}
