/*
 * Binds the shared repository to CategoriesEntity, so every query targets the categories table.
 */
using Migrator.Entity;


namespace Migrator.Repo
{
    public class CategoriesRepo : AbstractRepository<CategoriesEntity>
    {

        public CategoriesRepo()
        {
        }
    }
}
