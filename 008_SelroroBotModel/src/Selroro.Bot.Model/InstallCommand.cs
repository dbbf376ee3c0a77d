/*
 * Carries the data for one install request as settable properties with no logic: target system,
 * channel, version, repository item, config file paths, version pairs and an error slot.
 */
using System;
using Selroro.Repo;

namespace Selroro.Bot.Model
{
    public class InstallCommand
    {
        public Interfaces.SystemCode system { get; set; }
        public Interfaces.Channel channel { get; set; }
        public string version { get; set; }
        public bool is_latest { get; set; }
        public RepoItem item { get; set; }

        public string remote_config_file { get; set; }
        public string local_config_file { get; set; }

        /// <summary>
        /// These use System.Version, so they compare component by component as numbers, unlike the
        /// string version fields.
        /// </summary>
        public Version current_version { get; set; }
        public Version latest_version { get; set; }

        public Version current_db_version { get; set; }
        public Version target_db_version { get; set; }

        public SelroroVersion selroro_version { get; set; }

        public Interfaces.ErrorModel error { get; set; }
        public string device_version { get; set; }
    }
}
