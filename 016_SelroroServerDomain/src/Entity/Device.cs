/*
 * Maps the device table, recording a device's uid, its SystemCode type, the app version and
 * platform details. The datetime_create initializer runs under both constructors, so every new
 * object is stamped with local time when it is built.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Enum.Request;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("device")]
    public class Device:EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string uid { get; set; }
        public SystemCode type { get; set; }
        public string version { get; set; }
        public string platform { get; set; }
        public string platform_version { get; set; }
        public string device_model { get; set; }
        public DateTime datetime_create { get; set; } = DateTime.Now;
        /// <summary>
        /// Ignore keeps this out of the table, so the error model can travel with the object but is
        /// never stored.
        /// </summary>
        [Ignore]
        public ErrorModel error { get; set; }

        
        public Device()
        {

        }

        /// <summary>
        /// Copies only the version, and the request's device code into type; uid, the platform
        /// fields and id stay at their defaults.
        /// </summary>
        public Device(ControlRequest req)
        {
            this.version = req.version;
            this.type = req.device;
        }
    }
}
