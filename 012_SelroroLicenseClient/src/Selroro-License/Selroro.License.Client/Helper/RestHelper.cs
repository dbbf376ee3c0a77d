/*
 * Makes blocking HTTP calls to the configured license server, using basic authentication built
 * from the API id and key in LicenseConfiguration. Post and Get first run Preflight, and they give
 * up at once unless it succeeds. Both turn every exception into null or default(T), so callers see
 * only a missing result and cannot tell an offline server from a refused request. Post uses
 * RestSharp with the configured timeout, while Get uses Flurl and deserializes the JSON straight
 * into T.
 */
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;
using Selroro.License.Client.Enum;
using Selroro.License.Client.Infrastructure.Public;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Net;

namespace Selroro.License.Client.Helper
{
    public class RestHelper
    {
        /// <summary>
        /// Returns the raw body only for status 200 or 202. Any other status, a failed preflight or
        /// an exception gives null, and with preflight on each call makes two round trips.
        /// </summary>
        public static string Post(string uri, object data, string param = null, bool preflight = true)
        {
            //Check Internet Connection and License Server
            if (preflight && !Preflight())
            {
                return null;
            }

            try
            {
                //Make Restful Post
                string post_uri;

                // A non-null param becomes an extra path segment, so uri "auth" with param "7"
                // gives "auth/7".
                if (param != null)
                {
                    post_uri = uri + "/" + param;
                }
                else
                {
                    post_uri = uri ?? "";
                }

                //Main
                var client = new RestClient(LicenseConfiguration.GetServer());
                client.Authenticator = new HttpBasicAuthenticator(LicenseConfiguration.GetApiId(), LicenseConfiguration.GetApiKey());
                var request = new RestRequest(post_uri, Method.POST);
                request.Timeout = LicenseConfiguration.GetApiTimeout();

                // The data object goes through JObject.FromObject into the JSON body, so its
                // public properties are what the server receives.
                request.AddParameter("application/json", JObject.FromObject(data), ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted)
                {
                    return response.Content;
                }

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// On a failed preflight, an HTTP error or bad JSON this returns default(T), which is null
        /// for reference types such as TunnelCredentials.
        /// </summary>
        public static T Get<T>(string uri, string param = null, bool preflight = true)
        {
            //Check Internet Connection and License Server
            if (preflight && !Preflight())
            {
                return default(T);
            }

            try
            {
                //Make Restful Get
                string get_uri;

                if (param != null)
                {
                    get_uri = uri + "/" + param;
                }
                else
                {
                    get_uri = uri ?? "";
                }

                string target = get_uri;

                // GetResult blocks the calling thread until the Flurl call finishes.
                var result = LicenseConfiguration.GetServer()
                    .AppendPathSegment(target)
                    .WithBasicAuth(LicenseConfiguration.GetApiId(), LicenseConfiguration.GetApiKey())
                    .GetJsonAsync<T>()
                    .GetAwaiter()
                    .GetResult();

                return result;
            }
            catch (Exception ex)
            {
                return default(T);
            }
        }
        /// <summary>
        /// Succeeds only when the server's network endpoint answers exactly 200, and any exception
        /// counts as unreachable.
        /// </summary>
        private static bool Preflight()
        {
            try
            {
                var client = new RestClient(LicenseConfiguration.GetServer());
                client.Authenticator = new HttpBasicAuthenticator(LicenseConfiguration.GetApiId(), LicenseConfiguration.GetApiKey());
                var request = new RestRequest("network", Method.GET);
                request.Timeout = LicenseConfiguration.GetApiTimeout();
                IRestResponse response = client.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
