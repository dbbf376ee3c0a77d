/*
 * Connection settings for a REST call: url, uri, and an account name and password.
 */
namespace Selroro.Bot.Core.Model
{
    public class RestConnection
    {
        public string url { get; set; }
        public string uri { get; set; }
        public string auth_account { get; set; }
        public string auth_password { get; set; }
    }
}
