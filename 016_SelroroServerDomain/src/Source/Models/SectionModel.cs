/*
 * Section model reusing the entity unchanged, with an array wrapper.
 */
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class SectionModel : SectionEntity
    {

    }
    public class SectionModels
    {
        public SectionModel[] section { get; set; }
    }
}
