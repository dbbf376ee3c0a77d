/*
 * Serializable wrapper around a list of devices.
 */
using Selroro.Server.Domain.Entities;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
	public class DeviceModels
	{
        public List<Device> device { get; set; }
	}
}
