/*
 * Sends synchronous JSON requests with basic authentication to a REST server described by a
 * RestConnection, blocking on Flurl's async calls. Get, Post and Put each call TestConnection
 * first, so every operation makes a probe request and then the real one. Any failure, whether a
 * failed probe, a non-200 status or an exception, comes back as null from Get and Post and as 0
 * from Put.
 */
namespace Selroro.Bot.Core.Helper
{
    using Flurl.Http;
    using Model;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;

    public static class RestHelper
    {      
        public static string Get(RestConnection conn, string param = null)
        {            
            if (!TestConnection(conn))
            {
                return null;
            }
            try
            {
                // param becomes a query string, so uri "/items" with param "id=3" gives
                // "/items?id=3". Without param, a null conn.uri becomes empty and the request goes
                // to conn.url itself.
                string uri = (param != null) ? conn.uri + "?" + param : conn.uri ?? string.Empty;
                // Flurl's timeout is in seconds, so this waits up to 50 seconds, and GetResult
                // blocks the thread until the body has been read.
                var response = (conn.url + uri)
                    .WithTimeout(50)                            
                    .WithBasicAuth(conn.auth_account, conn.auth_password)
                    .GetAsync(CancellationToken.None, HttpCompletionOption.ResponseContentRead).GetAwaiter().GetResult().ResponseMessage;
                
                if (response.StatusCode == HttpStatusCode.OK)
                    return response.Content.ReadAsStringAsync().Result;
                else
                    return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public static string Post(RestConnection conn, Object data,   object param = null)
        {
            if (!TestConnection(conn))
            {
                return null;
            }
            try
            {
                // Unlike Get, param is appended with no separator, so uri "/items/" with param 7
                // gives "/items/7".
                string uri = param == null? conn.uri ?? string.Empty : string.Format("{0}{1}", conn.uri, param);

                // JObject.FromObject requires data to map to a JSON object. Arrays or primitives
                // throw, and the catch returns null.
                var response = (conn.url + uri)
                              .WithTimeout(50)
                              .WithBasicAuth(conn.auth_account, conn.auth_password)
                              .PostAsync(new StringContent(JObject.FromObject(data).ToString(), Encoding.UTF8, "application/json"),
                              CancellationToken.None, HttpCompletionOption.ResponseContentRead).GetAwaiter().GetResult().ResponseMessage;
                if (response.StatusCode == HttpStatusCode.OK)
                    return response.Content.ReadAsStringAsync().Result;
                else
                    return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public static int Put(RestConnection conn, Object data, object param = null)
        {
            if (!TestConnection(conn))
            {
                return 0;
            }
            try
            {
                string uri = param == null ? conn.uri ?? String.Empty : string.Format("{0}{1}", conn.uri, param);
                var url = conn.url + uri;
                var request = url.WithBasicAuth(conn.auth_account, conn.auth_password).WithTimeout(5);

                var httpContent = new StringContent(JObject.FromObject(data).ToString(), Encoding.UTF8, "application/json");
                var response = request.PutAsync(httpContent, CancellationToken.None, HttpCompletionOption.ResponseContentRead).GetAwaiter().GetResult().ResponseMessage;

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The body must be a plain integer. Any other text makes int.Parse throw,
                    // which the catch turns into 0.
                    return int.Parse(response.Content.ReadAsStringAsync().Result);
                }
                else
                    return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// Sends a GET to a fixed path under conn.url with a 5-second timeout and ignores conn.uri.
        /// It returns true only for status 200, and false for any other status or exception.
        /// </summary>
        private static bool TestConnection(RestConnection s)
        {
            try
            {
                var res = (s.url + "/14658249361254")
                    .WithTimeout(5)
                    .WithBasicAuth(s.auth_account, s.auth_password)
                    .GetAsync(CancellationToken.None, HttpCompletionOption.ResponseContentRead).GetAwaiter().GetResult().ResponseMessage;

                if (res.StatusCode == HttpStatusCode.OK)
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
