/*
 * Reads every tag not flagged as deleted and returns them inside a TagModels wrapper. Each entity
 * becomes a model by copying its inherited properties.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using ServiceStack;
using System.Collections.Generic;

namespace Selroro.Server.Service.Implementation
{
    public class TagService
    {
        readonly TagRepo _tagRepo;
        IAutoQueryDb Query { get; set; }
        public TagService(TagRepo tagRepo)
        {
            _tagRepo = tagRepo;
        }
        public TagModels Read()
        {
            TagModels l_e = new TagModels();

            List<TagEntity> le_e = _tagRepo.Select(x => !x.is_delete);
            List<TagModel> le_e2 = Reader(le_e);

            l_e.tag = le_e2;
            return l_e;
        }
        public List<TagModel> Reader(IEnumerable<TagEntity> list_e)
        {
            List<TagModel> list_e2 = new List<TagModel>();
            // A null list_e throws here, because foreach does not accept a null sequence.
            foreach (TagEntity e in list_e)
                list_e2.Add(Reader(e));
            return list_e2;
        }
        public TagModel Reader(TagEntity e)
        {
            TagModel m = new TagModel();
            m.InitInhertedProperties(e);
            return m;
        }
    }
}
