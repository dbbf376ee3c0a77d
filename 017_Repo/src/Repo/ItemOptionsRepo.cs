/*
 * Binds the shared repository to ItemOptionsEntity, so every query targets the item_options table.
 */
using Migrator.Entity;

namespace Migrator.Repo
{
    public class ItemOptionsRepo : AbstractRepository<ItemOptionsEntity>
    {
        public ItemOptionsRepo()
        {
        }
    }
}
