/*
 * Holds process-wide settings in static fields: a default-stores switch, a connection string and a
 * license id, which callers set before reading them.
 */
using System;

namespace Selroro.Core.Infrastructure
{
    public static class CoreConfiguration
    {
        public static bool DEFAULT_STORES = false;
        private static string connection_string;
        private static int license_id;

        public static void SetConnectionString(string new_conn_str)
        {
            connection_string = new_conn_str;
        }

        public static string GetConnectionString()
        {
            // Null or empty throws, so SetConnectionString must run first; the license id instead
            // reads 0 when never set.
            if (string.IsNullOrEmpty(connection_string)) { throw new Exception("Connection string was Empty"); }
            return connection_string;
        }

        public static void SetLicenseId(int license_id)
        {
            CoreConfiguration.license_id = license_id;
        }

        public static int GetLicenseId()
        {
            return CoreConfiguration.license_id;
        }
    }
}
