/*
 * Manages devices with PUT create, POST update, GET list, GET by uid and DELETE by uid, each
 * delegated to DeviceProcessService. Every action except the list first asks CompanyHelper for the
 * company. When the company's id is 0, the action returns a new DeviceModel carrying the
 * CompanyNotAuthorize error and never reaches the service.
 */
using System.Web.Http;
using Selroro.Enum;
using Selroro.Error;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Device")]
    public class DeviceController : BaseController
    {
        /// <summary>
        /// Web API creates a controller per request, so this service instance and any state it
        /// holds last only for that request.
        /// </summary>
        private readonly DeviceProcessService deviceProcessService = new DeviceProcessService();


        public DeviceController()
        {
        }

        [HttpPut]
        [Route("")]
        public DeviceModel Create(DeviceModel device)
        {
            // Failure comes back as a normal model with its error field set rather than as an HTTP
            // error status, so callers must check that field.
            if (CompanyHelper.GetCompany(false).id == 0)
            {
                DeviceModel deviceModel = new DeviceModel();
                deviceModel.error = ErrorHelper.Select(ErrorCode.CompanyNotAuthorize);
                return deviceModel;
            }

            return deviceProcessService.Create(device);
        }

        [Route("")]
        [HttpPost]
        public DeviceModel Update(DeviceModel device)
        {
            if (CompanyHelper.GetCompany(false).id == 0)
            {
                DeviceModel deviceModel = new DeviceModel();
                deviceModel.error = ErrorHelper.Select(ErrorCode.CompanyNotAuthorize);
                return deviceModel;
            }

            return deviceProcessService.Update(device);
        }

        [HttpGet]
        [Route("")]
        public DeviceModels Read()
        {
            // Passes false for both flags and, unlike the other actions, skips the company id
            // check.
            var response = deviceProcessService.Read(false, false);
            return response;
        }

        [Route("{uid}")]
        [HttpGet]
        public DeviceModel ReadByUid(string uid)
        {
            if (CompanyHelper.GetCompany(false).id == 0)
            {
                var deviceModel = new DeviceModel();
                deviceModel.error = ErrorHelper.Select(ErrorCode.CompanyNotAuthorize);
                return deviceModel;
            }

            return deviceProcessService.ReadByCompany(uid);
        }

        [Route("{uid}")]
        [HttpDelete]
        public DeviceModel Delete(string uid)
        {
            if (CompanyHelper.GetCompany(false).id == 0)
            {
                var deviceModel = new DeviceModel();
                deviceModel.error = ErrorHelper.Select(ErrorCode.CompanyNotAuthorize);
                return deviceModel;
            }

            var response = deviceProcessService.Delete(uid);
            return response;
        }
    }
}
