/*
 * Fetches tunnel credentials from the server and keeps them in static state for the rest of the
 * process.
 */
using System;
using Selroro.License.Domain.Models;
using Selroro.License.Client.Helper;

namespace Selroro.License.Client.Service
{
    public static class TunnelClient
    {
        private const string URI = "/v3/tunnels/get-credentials";

        /// <summary>
        /// Starts as an empty object, so GetTunnelCredentials never returns null.
        /// </summary>
        private static TunnelCredentials _credentials = new TunnelCredentials();
        public static TunnelCredentials GetTunnelCredentials()
        {
            try
            {
                // The cache is reused only when both account and password are set; otherwise the
                // server is asked again.
                if (!String.IsNullOrEmpty(_credentials.auth_account) && !String.IsNullOrEmpty(_credentials.auth_password))
                {
                    return _credentials;
                }

                // A failed fetch gives null here, so the next line throws and the catch returns
                // the previous, possibly empty, cached value.
                TunnelCredentials credentials = RestHelper.Get<TunnelCredentials>(URI);

                // A reply with no account never overwrites the cache.
                if (String.IsNullOrEmpty(credentials.auth_account))
                {
                    return _credentials;
                }

                _credentials = credentials;
                return _credentials;
            }
            catch
            {
                return _credentials;
            }
        }
    }
}
