/*
 * Binds the shared repository to TablesEntity, so every query targets the tables table.
 */
using Migrator.Entity;

namespace Migrator.Repo
{
    public class TablesRepo : AbstractRepository<TablesEntity>
    {

        public TablesRepo()
        {

        }
    }
}
