/*
 * Holds process-wide settings that every request reads: the server base address, the API id and
 * key used for basic authentication, and the timeout. Values are read only when each request is
 * built, so the public setters must run before the first call. The getters are internal to this
 * library.
 */
using System;

namespace Selroro.License.Client.Infrastructure.Public
{
    public static class LicenseConfiguration
    {
        /// <summary>
        /// Milliseconds, applied to the RestSharp requests in RestHelper.Post and Preflight.
        /// </summary>
        static int api_timeout = 5000; //in milisecond
        static string server;
        static string api_key;
        static string api_id;

        public static void SetServer(string new_server)
        {
            server = new_server;
        }

        public static void SetApiKey(string new_api_key)
        {
            api_key = new_api_key;
        }

        public static void SetApiId(string new_api_id)
        {
            api_id = new_api_id;
        }

        public static void SetApiTimeout(int timeout)
        {
            api_timeout = timeout;
        }

        internal static int GetApiTimeout()
        {
            return api_timeout;
        }

        internal static string GetServer()
        {
            // A null or empty server falls back to the built-in default address.
            if (String.IsNullOrEmpty(server))
            {
                return "https://license.example/api/";
            }

            return server;
        }

        internal static string GetApiKey()
        {
            return api_key;
        }

        internal static string GetApiId()
        {
            return api_id;
        }
    }
}
