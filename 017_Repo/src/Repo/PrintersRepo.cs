/*
 * Binds the shared repository to PrintersEntity, so every query targets the printers table.
 */
using Migrator.Entity;

namespace Migrator.Repo
{
    public class PrintersRepo : AbstractRepository<PrintersEntity>
    {
        public PrintersRepo()
        {
        }
    }
}
