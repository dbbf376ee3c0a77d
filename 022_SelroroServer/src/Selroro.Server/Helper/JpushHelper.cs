using Flurl;
using Flurl.Http;
using Selroro.Server.Infrastructure;
using Sentry;

namespace Selroro.Server.Helper;

/// <summary>
/// Push notification to one device through JPush's push API, with the shop's JPush app key and master key.
/// The push server is the setting Jpush__Server.
/// </summary>
public static class JpushHelper
{
    public static bool Push(string registrationId, string alert, string title = null)
    {
        if (string.IsNullOrEmpty(registrationId))
        {
            return false;
        }

        try
        {
            (Environment.GetEnvironmentVariable("Jpush__Server") ?? "https://api.jpush.cn")
                .AppendPathSegment("v3/push")
                .WithBasicAuth(AppDb.config.jpush_appkey, AppDb.config.jpush_masterkey)
                .PostJsonAsync(new
                {
                    platform = "all",
                    audience = new { registration_id = new[] { registrationId } },
                    notification = new { alert, android = new { alert, title } }
                }).GetAwaiter().GetResult();
            return true;
        }
        catch (Exception e)
        {
            SentrySdk.CaptureException(e);
            return false;
        }
    }
}
