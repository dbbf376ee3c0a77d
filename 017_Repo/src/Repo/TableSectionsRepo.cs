/*
 * Binds the shared repository to TableSectionsEntity, so every query targets the table_sections
 * table.
 */
using Migrator.Entity;

namespace Migrator.Repo
{
    public class TableSectionsRepo : AbstractRepository<TableSectionsEntity>
    {

        public TableSectionsRepo()
        {

        }
    }
}
