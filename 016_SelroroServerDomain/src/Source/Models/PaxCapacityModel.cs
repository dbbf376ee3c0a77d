/*
 * Model reusing the pax capacity entity unchanged, with a wrapper that holds a list of them under
 * pax_capacity.
 */
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Models
{
    public class PaxCapacityModel : PaxCapacityEntity
    {
    }
    public class PaxCapacityModels
    {
        public List<PaxCapacityModel> pax_capacity { get; set; }
    }
}
