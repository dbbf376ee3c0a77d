/*
 * Adds optional page and limit fields to AutoQuery request types.
 */
using ServiceStack;

namespace Selroro.Server.Query.Abstract;

public class QueryBase<T> : QueryDb<T>
{
    public int? page { get; set; }
    public int? limit { get; set; }
}
