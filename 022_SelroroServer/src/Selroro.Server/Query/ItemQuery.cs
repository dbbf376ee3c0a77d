/*
 * Declares an /items AutoQuery request over item entities, with paging fields.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Query.Abstract;
using ServiceStack;

namespace Selroro.Server.Query;

[Route("/items")]
public class ItemQuery : QueryBase<ItemEntity>
{

}
