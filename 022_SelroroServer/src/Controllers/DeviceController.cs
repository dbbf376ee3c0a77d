/*
 * Exposes device endpoints that pass creates, updates, reads and deletes to a device service, plus
 * a bulk delete that works on the database directly through the device repository's connection.
 * Each action except the list read first loads the licensing record. When that record's id is 0,
 * the action answers with an error object and never calls the service. All actions are hidden from
 * API explorer listings.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Device;
using Selroro.Server.Service.Implementation.License;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selroro.Interfaces;
using ServiceStack.OrmLite;

namespace Selroro.Server.Controllers
{
    public class DeviceController : BaseController
    {
        private readonly DeviceService _deviceService;
        private readonly DeviceRepo _deviceRepo;

        public DeviceController(DeviceService deviceService, DeviceRepo deviceRepo)
        {
            _deviceService = deviceService;
            _deviceRepo = deviceRepo;
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/device")]
        [HttpPut]
        public Device Create(Device device)
        {
            // An id of 0 means no license. The returned Device carries only the error, with its
            // other fields left at their defaults.
            var licensing = Licensing.Read();
            if (licensing.id == 0)
                return new Device() { error = ErrorHelper.Select(ErrorCode.LICENSE_NOT_FOUND)};
            return _deviceService.Create(device);
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/device")]
        [HttpPost]
        public Device Update(Device device)
        {
            var licensing = Licensing.Read();
            if (licensing.id == 0)
                return new Device() { error = ErrorHelper.Select(ErrorCode.LICENSE_NOT_FOUND) };
            return _deviceService.Update(device);
        }

        /// <summary>
        /// Unlike the other actions, the list read runs without a licensing check.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/device")]
        [HttpGet]
        public DeviceModels Read()
        {
            return _deviceService.Read();
        }

        /// <summary>
        /// The {uid} segment arrives as a string and goes to the service's string overload of Read.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/device/{uid}")]
        [HttpGet]
        public Device ReadByUid(string uid)
        {
            var licensing = Licensing.Read();
            if (licensing.id == 0)
                return new Device() { error = ErrorHelper.Select(ErrorCode.LICENSE_NOT_FOUND) };
            return _deviceService.Read(uid);
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/device/{uid}")]
        [HttpDelete]
        public Device Delete(string uid)
        {
            var licensing = Licensing.Read();
            if (licensing.id == 0)
                return new Device() { error = ErrorHelper.Select(ErrorCode.LICENSE_NOT_FOUND) };
            return _deviceService.Delete(uid);
        }

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("api/v3/devices")]
        [HttpDelete]
        public async Task<ActionResult<ResponseResult<List<Device>>>> DeleteAllAsync()
        {
            ResponseResult<List<Device>> res = new ResponseResult<List<Device>>();

            // A missing license still produces HTTP 200 through Ok, so callers must check error in
            // the body.
            var licensing = Licensing.Read();
            if (licensing.id == 0)
            {
                res.error = ErrorHelper.Select(ErrorCode.LICENSE_NOT_FOUND);
                return Ok(res);
            }

            // This action opens its own connection from the repository rather than going through
            // the service. The using block disposes the connection only after both the delete and
            // the Get call have run.
            using (var db = await _deviceRepo.DbConnection().OpenAsync())
            {
                // OrmLite's DeleteAllAsync removes every row of the Device table in one call.
                await db.DeleteAllAsync<Device>();

                // Get is called with all three flags true once the rows are gone, while the
                // connection is still open. Its return value is discarded.
                _deviceService.Get(true, true, true);
            }

            // Success is reported as an empty list, not the deleted devices.
            res.data = new List<Device>();
            return Ok(res);
        }
    }
}
