/*
 * Version record holding the release channel, the server version, current and target electron and
 * database versions, a changelog, a device list and a timestamp.
 */
using System;
using System.Collections.Generic;

namespace Selroro.Server.Service.Model.Version
{
    public class ServerVersion
    {
        public string channel { get; set; }
        public string selroro_server { get; set; }
        public string selroro_electron_current { get; set; }
        public string selroro_electron_target { get; set; }
        public string selroro_database_current { get; set; }
        public string selroro_database_target { get; set; }
        public string changelog { get; set; }
        public List<Domain.Entities.Device> device { get; set; }
        public DateTime datetime { get; set; }
        public bool is_delete { get; set; } = false;

        /// <summary>
        /// Each new instance takes its channel from the app config's deploy_channel, so a
        /// deserializer that sets channel afterwards overwrites that value.
        /// </summary>
        public ServerVersion()
        {
            channel = Infrastructure.AppDb.config.deploy_channel;
        }
    }
}
