/*
 * Lists, creates, updates and deletes sections through SectionRepo. Read turns each stored entity
 * into a SectionModel, and Update checks that the section exists before saving. Create and Update
 * return the section's id, and Delete returns 1 or 0 instead of a bool.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Layout
{
    public class SectionService
    {
        private readonly SectionRepo _sectionRepo;

        public SectionService(SectionRepo sectionRepo)
        {
            _sectionRepo = sectionRepo;
        }

        public SectionModels Read()
        {
            List<SectionEntity> list_e = _sectionRepo.Read(false);

            SectionModels sections = new SectionModels();
            sections.section = list_e.Select(Reader).ToArray();
            return sections;
        }

        private SectionModel Reader(SectionEntity e)
        {
            SectionModel m = new SectionModel();
            m.InitInhertedProperties(e);
            return m;
        }

        public int Create(SectionModel m)
        {
            // The id is reset to 0 before Create, so any id the caller sent is not kept.
            m.id = 0;
            return (int)_sectionRepo.Create(m);
        }

        public int Update(SectionModel m)
        {
            if (!Exist(m.id))
            {
                // Nothing is saved when no section has this id; 0 is returned in place of an id.
                return 0;
            }

            _sectionRepo.Save(m);
            return m.id;
        }

        public bool Exist(int id)
        {
            return _sectionRepo.Exist(id, false);
        }

        public int Delete(int id)
        {
            // 1 when the repo reports a deletion, otherwise 0.
            return _sectionRepo.Delete(id) ? 1 : 0;
        }
    }
}
