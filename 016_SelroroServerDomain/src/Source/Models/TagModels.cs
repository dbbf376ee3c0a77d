using System.Collections.Generic;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class TagModel : TagEntity
    {

    }
    public class TagModels
    {
        public List<TagModel> tag { get; set; }
        public long count_all { get; set; }
    }
}
