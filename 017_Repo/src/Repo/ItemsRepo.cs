/*
 * Binds the shared repository to ItemsEntity, so every query targets the items table.
 */
using Migrator.Entity;

namespace Migrator.Repo
{
    public class ItemsRepo : AbstractRepository<ItemsEntity>
    {
        public ItemsRepo()
        {
        }
    }
}
