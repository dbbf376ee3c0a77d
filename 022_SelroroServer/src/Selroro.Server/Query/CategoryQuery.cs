/*
 * Declares a /categories AutoQuery request over category entities, with paging fields.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Query.Abstract;
using ServiceStack;

namespace Selroro.Server.Query;

[Route("/categories")]
public class CategoryQuery : QueryBase<CategoryEntity>
{

}
