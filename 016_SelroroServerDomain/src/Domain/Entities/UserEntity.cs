/*
 * Maps the user table: an auto-increment numeric id separate from the text user_id, plus name,
 * email, password and an int role.
 */
using System;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("user")]
    public class UserEntity: EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public string user_id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public int role { get; set; }
    }
}
