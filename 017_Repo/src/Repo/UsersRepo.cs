/*
 * Binds the shared repository to UsersEntity, so every query targets the users table.
 */
using Migrator.Entity;


namespace Migrator.Repo
{
    public class UsersRepo : AbstractRepository<UsersEntity>
    {

        public UsersRepo()
        {
        }
    }
}
