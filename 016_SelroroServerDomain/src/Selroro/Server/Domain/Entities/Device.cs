/*
 * Maps one row of the "device" table via ServiceStack attributes, holding a device's identifiers,
 * software version, platform details and creation time.
 */
using System;
using Selroro.Interfaces;
using Selroro.License.Core;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Entities
{
    [Alias("device")]
    public class DeviceEntity : EntityBase
    {
        /// <summary>
        /// The database assigns id on insert.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        public string uid { get; set; }
        public SystemCode type { get; set; }
        public string version { get; set; }
        public string platform { get; set; }
        public string platform_version { get; set; }
        public string device_model { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
