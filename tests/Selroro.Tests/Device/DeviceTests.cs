/*
 * Tests DeviceService against a device quota the tests expect to be full, and the
 * AuthenticationFilter that refuses requests by device id. One test registers through the service
 * and finds the device refused and not saved. The other writes a device row directly with
 * DeviceRepo, then sees the service report it over quota, leave it out of the list, and the filter
 * refuse it. Refusal runs the filter on a bare HttpContext and returns the reason phrase set on
 * the 401 response.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Caching.Memory;
using Selroro.Interfaces;
using Selroro.Server.Attribute;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Device;
using Xunit;

namespace Selroro.Tests.Device
{
    /// <summary>Device registration against the licence's device quota (0 unlicensed) and the request authentication that rests on it.</summary>
    [Collection("Database")]
    public class DeviceTests
    {
        private readonly DeviceRepo _repo = new DeviceRepo();
        /// <summary>
        /// The service has its own repo and a new MemoryCache for each test instance.
        /// </summary>
        private readonly DeviceService _service = new DeviceService(new DeviceRepo(), new MemoryCache(new MemoryCacheOptions()));

        [Fact]
        public void Registering_a_device_past_the_quota_is_refused_and_nothing_is_saved()
        {
            var uid = Guid.NewGuid().ToString("N");

            var device = _service.Create(new Server.Domain.Entities.Device { uid = uid, type = SystemCode.POS });

            Assert.Equal(ErrorCode.DEVICE_LICENSE_QUOTA_EXCEEDED, device.error.code);
            Assert.False(_repo.Exist(x => x.uid == uid));
            // A device with no uid is refused with DEVICE_UID_NOT_AVAILABLE instead.
            Assert.Equal(ErrorCode.DEVICE_UID_NOT_AVAILABLE, _service.Create(new Server.Domain.Entities.Device { type = SystemCode.POS }).error.code);
        }

        [Fact]
        public void A_registered_device_past_the_quota_is_hidden_and_its_requests_refused()
        {
            var uid = Guid.NewGuid().ToString("N");
            // Saved through the repo rather than the service, so the row exists even though it is
            // past the quota.
            _repo.Save(new Server.Domain.Entities.Device { uid = uid, type = SystemCode.KDS });

            Assert.Equal(ErrorCode.DEVICE_LICENSE_QUOTA_EXCEEDED, _service.Read(uid).error.code);
            // The device list read with refresh: true leaves this device out as well.
            Assert.DoesNotContain(_service.Read(refresh: true).device, x => x.uid == uid);

            var filter = new AuthenticationFilter(_service);
            // Each kind of refusal has its own reason phrase: POS0011 for a stored device past the
            // quota, POS0015 for an unknown uid, and POS0010 when the header is missing.
            Assert.Equal("POS0011", Refusal(filter, uid));
            Assert.Equal("POS0015", Refusal(filter, Guid.NewGuid().ToString("N")));
            Assert.Equal("POS0010", Refusal(filter, null));
        }

        private static string Refusal(AuthenticationFilter filter, string deviceId)
        {
            var http = new DefaultHttpContext();
            // The header is set only when an id is given, so passing null tests a request with no
            // device id.
            if (deviceId != null) http.Request.Headers["selroro-device-id"] = deviceId;
            // A minimal context is enough for the filter: empty route data, descriptor, filter
            // list and arguments, and a null controller.
            var context = new ActionExecutingContext(new ActionContext(http, new RouteData(), new ActionDescriptor()),
                new List<IFilterMetadata>(), new Dictionary<string, object>(), null);

            filter.OnActionExecuting(context);

            // A refusal must be a ContentResult with status 401. The reason phrase is read from
            // the response feature of the same HttpContext.
            Assert.Equal(401, Assert.IsType<ContentResult>(context.Result).StatusCode);
            return http.Features.Get<IHttpResponseFeature>().ReasonPhrase;
        }
    }
}
