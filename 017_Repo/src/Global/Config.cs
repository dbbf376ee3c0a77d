/*
 * Holds connection settings that are read once when the type initializes. Server, username and
 * password come from Migrator__-prefixed environment variables, with built-in fallbacks; both
 * database names are fixed.
 */
namespace Migrator.Global
{
    public static class DBConfig
    {
        public static readonly string _log_dbname = "selroro_log";
        public static readonly string _dbname = "selroro";
        public static readonly string _server = Environment.GetEnvironmentVariable("Migrator__server") ?? "localhost";
        public static readonly string _username = Environment.GetEnvironmentVariable("Migrator__username") ?? "root";
        public static readonly string _password = Environment.GetEnvironmentVariable("Migrator__password") ?? "\"password\"";
    }
}
