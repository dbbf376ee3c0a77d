/*
 * Reports the server version. It takes the entry assembly's informational version without the
 * build metadata. When the internet is reachable and offline mode is off, it posts this to the
 * license server and returns the reply, adding the deploy channel and the current database
 * version. Otherwise it fills those fields itself. Any exception is sent to Sentry, and whatever
 * was filled so far is returned.
 */
using Flurl;
using Flurl.Http;
using Selroro.Server.Domain.Types;
using Selroro.Server.Global;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.Addon;
using Selroro.Server.Service.Model.Version;
using Selroro.Server.Utils;
using Sentry;
using System.Reflection;

namespace Selroro.Server.Service.Implementation.Version
{
    public class VersionService
    {
        public ServerVersion Read()
        {
            ServerVersion o_m = new ServerVersion();

            try
            {
                string assy_version = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if (!string.IsNullOrEmpty(assy_version))
                {
                    // Drops everything after '+', so "1.2.3+abc" becomes "1.2.3".
                    assy_version = assy_version.Split('+')[0];
                }
                o_m.selroro_server = assy_version;

                if (MiscUtils.Internet() && !AppDb.config.offline_mode)
                {
                    var lic_server_resp = Global.Config.LICENSE_SVR_API.AppendPathSegment("Control/Version").PostJsonAsync(o_m).ReceiveJson<ServerVersion>();

                    // Blocks the calling thread until the license server replies.
                    var s_m = lic_server_resp.GetAwaiter().GetResult();

                    s_m.channel = AppDb.config.deploy_channel;
                    s_m.selroro_database_current = DB.GetDatabaseVersion();
                    return s_m;
                }
                else
                {
                    o_m.channel = AppDb.config.deploy_channel;
                    // With no server to ask, the target database version is set to the current
                    // one.
                    o_m.selroro_database_current = o_m.selroro_database_target = DB.GetDatabaseVersion();
                    o_m.datetime = System.DateTime.Now;
                    return o_m;
                }
            }
            catch (System.Exception ex)
            {
                SentrySdk.CaptureException(ex);
                // The returned object may carry only selroro_server, or nothing, depending on
                // where the exception happened.
                return o_m;
            }
        }
    }
}
