/*
 * Model over GtoEntity that adds nothing to it.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Models
{
    public class GtoModel : GtoEntity
    {
    }
}
