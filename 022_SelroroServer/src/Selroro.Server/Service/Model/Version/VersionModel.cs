/*
 * Holds one version record: a channel, a server version, current and target versions for the
 * electron client and the database, a list of DeviceModel entries, a timestamp and a delete flag.
 * Every property only reads or writes its backing field. The constructor alone does work, seeding
 * channel from the configured deploy channel.
 */
using Selroro.Server.Domain.Models;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Service.Model.Version
{
    public class VersionModel
    {
        string __channel;
        string __selroro_server;
        string __selroro_electron_current;
        string __selroro_electron_target;
        string __selroro_database_current;
        string __selroro_database_target;

        /// <summary>
        /// Never created here, so device stays null until a caller assigns a list.
        /// </summary>
        List<DeviceModel> __device;
        /// <summary>
        /// Left at default(DateTime) until set, just as is_delete starts false.
        /// </summary>
        DateTime __datetime;
        bool __is_delete;

        public VersionModel()
        {
            // The string is read once per construction, so later changes to the configured deploy
            // channel do not reach existing models, and callers may still overwrite channel
            // afterwards.
            channel = Cache.Storage.config.deploy_channel;
        }

        public string channel { get => __channel; set => __channel = value; }
        public string selroro_server { get => __selroro_server; set => __selroro_server = value; }
        public string selroro_electron_current { get => __selroro_electron_current; set => __selroro_electron_current = value; }
        public string selroro_electron_target { get => __selroro_electron_target; set => __selroro_electron_target = value; }
        public string selroro_database_current { get => __selroro_database_current; set => __selroro_database_current = value; }
        public string selroro_database_target { get => __selroro_database_target; set => __selroro_database_target = value; }

        public List<DeviceModel> device { get => __device; set => __device = value; }
        public DateTime datetime { get => __datetime; set => __datetime = value; }
        public bool is_delete { get => __is_delete; set => __is_delete = value; }
    }
}
