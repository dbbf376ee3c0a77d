/*
 * Maps a row of the users table. user_id is a text column, separate from the auto-incremented
 * integer id that Read(int) and Delete look up.
 */
using ServiceStack.DataAnnotations;

namespace Migrator.Entity
{
    [Alias("users")]
    public class UsersEntity
    {
        public string user_id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string password { get; set; }

        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int role { get; set; }
        public int is_delete { get; set; }
    }
}
