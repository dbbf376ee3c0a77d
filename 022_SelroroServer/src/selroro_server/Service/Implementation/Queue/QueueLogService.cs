/*
 * Wraps QueueLogRepo for queue log records; only the constructor and Create are public. Create
 * saves a model as a new record, while Read maps a stored entity to a model only if it exists and
 * is not deleted.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Queue
{
    public class QueueLogService
    {
        private readonly QueueLogRepo repo = new QueueLogRepo();
               

        public QueueLogService()
        {
        }

        /// <summary>
        /// Returns null when the id is missing or deleted; the existence check excludes deleted
        /// records.
        /// </summary>
        private QueueLogModel Read(int id)
        {
            if (Exist(id, false))
            {
                return Map(repo.FirstOrDefault(p => p.id == id && p.is_delete != true));
            }
            return null;
        }

        private QueueLogModel Map(QueueLogEntity id)
        {
            QueueLogModel m = new QueueLogModel();
            m.InitInhertedProperties(id);
            return m;
        }

        public QueueLogModel Create(QueueLogModel m)
        {
            // Any incoming id is discarded before saving.
            m.id = 0;
           repo.Save(m);
            return m;
        }

        private QueueLogModel Update(QueueLogModel m)
        {
            // Saves only when the id exists, counting deleted records, and returns null otherwise.
            if (Exist(m.id, true))
            {
                repo.Save(m);
                return m;
            }
            return null;
        }

        private bool Exist(int id, bool includeDeleted)
        {
            return repo.Exist(id, includeDeleted);
        }

        private bool Delete(int id, bool isDelete)
        {
            return repo.Delete(id, isDelete);
        }
        
    }

}
