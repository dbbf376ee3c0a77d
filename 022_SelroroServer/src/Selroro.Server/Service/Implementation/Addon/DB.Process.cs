using System;
using Selroro.Bot.Core.Model;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Model.Version;

namespace Selroro.Server.Service.Implementation.Addon
{
    public static partial class DB
    {
        /// <summary>
        /// The bot's database install: creates the database and the tables of this server (Init), then
        /// records the server's target database version when the database is not at it yet. Answers
        /// with the database version reached, or the error met.
        /// </summary>
        public static Install Process(Install cmd, ServerVersion version)
        {
            var error = string.Empty;
            if (!Init(ref error))
            {
                cmd.error = error;
                return cmd;
            }

            var current = GetDatabaseVersion();
            if (!string.IsNullOrEmpty(version.selroro_database_target) && version.selroro_database_target != current)
            {
                new SchemaVersionRepo().Create(new SchemaVersionEntity
                {
                    version = version.selroro_database_target,
                    datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                });
                current = GetDatabaseVersion();
            }

            cmd.db_version = current;
            return cmd;
        }
    }
}
