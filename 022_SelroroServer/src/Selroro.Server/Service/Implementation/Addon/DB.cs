/*
 * Reaches the MySQL server behind the selroro connection string and builds the database there.
 * Connections open on the server with no database selected, so CREATE DATABASE can run before the
 * database exists. Init then runs the log schema script and has each repo it finds create its own
 * table. GetDatabaseVersion reads through SchemaVersionRepo, so it needs the table that Init
 * creates.
 */
using System;
using System.Data;
using System.Linq;
using MySqlConnector;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Persistence.Implementation;
using Sentry;
using ServiceStack.OrmLite;

namespace Selroro.Server.Service.Implementation.Addon
{
    public static partial class DB
    {
        /// <summary>
        /// The selroro database: the setting ConnectionStrings:selroro:connectionString, which the environment
        /// variable ConnectionStrings__selroro__connectionString overrides.
        /// </summary>
        public static string ConnectionString()
        {
            // The environment variable wins over the configuration whenever it is set.
            return Environment.GetEnvironmentVariable("ConnectionStrings__selroro__connectionString")
                   ?? ConfigurationHelper.ResolveConfiguration(null)["ConnectionStrings:selroro:connectionString"];
        }

        private static string DatabaseName()
        {
            // The database name is parsed out of the connection string; Init and DatabaseExist
            // both use it.
            return new MySqlConnectionStringBuilder(ConnectionString()).Database;
        }

        /// <summary>
        /// The database server, no database selected.
        /// </summary>
        private static IDbConnection OpenServer()
        {
            // Clearing Database lets the connection open before the database exists.
            // AllowUserVariables is switched on for this connection.
            var builder = new MySqlConnectionStringBuilder(ConnectionString()) { Database = "", AllowUserVariables = true };
            return new OrmLiteConnectionFactory(builder.ConnectionString, MySqlDialect.Provider).Open();
        }

        public static bool DatabaseExist()
        {
            using (var db = OpenServer())
            {
                // True when information_schema lists a schema with that name.
                return db.Single<long>("SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = @name", new { name = DatabaseName() }) > 0;
            }
        }

        /// <summary>
        /// The last script applied to the database, or null when none was.
        /// </summary>
        public static string GetDatabaseVersion()
        {
            var repo = new SchemaVersionRepo();
            // Reads the row whose id is the repo's last row id, cast to int. Returns null when no
            // row comes back.
            return repo.Read((int)repo.LastRowId())?.version;
        }

        /// <summary>
        /// Creates the selroro database with the table of every repo, and the selroro_log schema.
        /// </summary>
        public static bool Init(ref string error)
        {
            try
            {
                using (var db = OpenServer())
                {
                    // The database is created with utf8mb4 as its default character set, and only
                    // when it is missing, so running Init again keeps the existing database.
                    db.ExecuteSql($"CREATE DATABASE IF NOT EXISTS `{DatabaseName()}` DEFAULT CHARACTER SET utf8mb4");
                    // Runs the log schema script held in AppDb.log_db on the same server
                    // connection.
                    db.ExecuteSql(AppDb.log_db);
                }

                // Matches only concrete types in this assembly whose direct base type is built
                // from RepoBase<>. Repos that derive through another class are not matched.
                var repos = typeof(DB).Assembly.GetTypes().Where(t => !t.IsAbstract && t.BaseType is { IsGenericType: true } && t.BaseType.GetGenericTypeDefinition() == typeof(RepoBase<>));
                foreach (var repo in repos)
                {
                    // Each repo is built with its parameterless constructor, and its
                    // CreateTableIfNotExist is invoked by reflection.
                    repo.GetMethod(nameof(RepoBase<object>.CreateTableIfNotExist)).Invoke(Activator.CreateInstance(repo), null);
                }

                return true;
            }
            catch (Exception ex)
            {
                // On failure the message goes back through error and Init returns false. Tables
                // created before the failure stay in place.
                error = ex.Message;
                SentrySdk.CaptureException(ex);
                return false;
            }
        }
    }
}
