namespace Migrator.Global
{
    public static class DBConfig
    {
        public static readonly string _log_dbname = "selroro_log";
        public static readonly string _dbname = "selroro";
        public static readonly string _server = "localhost";
        public static readonly string _username = "root";
        public static readonly string _password = "\"password\"";
    }
}
