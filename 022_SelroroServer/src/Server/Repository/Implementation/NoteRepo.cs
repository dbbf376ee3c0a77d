/*
 * Finds the id of a live note that matches the given text exactly, opening a short-lived
 * connection for the single query.
 */
using System.Linq;
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;
using ServiceStack.OrmLite;

namespace Selroro.Server.Persistence.Implementation
{
    public class NoteRepo : RepoBase<Note>
    {

        public int FindRowByNote(string note)
        {
            // When _stores is false, the search is also limited to the current _store_id. The note
            // text is sent as the @note parameter.
            var query = _stores ? $"SELECT id FROM {ReadDatabaseTableName<Note>()} WHERE note = @note AND is_delete = 0" : $"SELECT id FROM {ReadDatabaseTableName<Note>()} WHERE note = @note AND is_delete = 0 AND store_id = {_store_id}";
            int value;
            using (var db = DbConnection().Open())
            {
                value = db.Single<int>(query, new { note });
            }
            return value;
        }

        public NoteRepo() : base(true)
        {
        }
    }
}
