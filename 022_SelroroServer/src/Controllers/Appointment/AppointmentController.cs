/*
 * Exposes appointment reads, create, update and delete over HTTP, handing each call to the
 * injected AppointmentService and answering 0 when a route id cannot be parsed.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Appointment;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class AppointmentController(AppointmentService appointmentService) : AuthBaseController
{
    private readonly AppointmentService _appointmentService = appointmentService;

    [Route("api/Appointment/Month/{id}")]
    [HttpGet]
    public object ReadByMonth(string id)
    {
        // Parsing follows the server's current culture, and an unparseable segment returns 0
        // rather than an error status, so callers must tell 0 apart from a real result.
        if (DateTime.TryParse(id, out DateTime reservationDate))
            return _appointmentService.Read(reservationDate);
        return 0;
    }


    [Route("api/Appointment/{id}")]
    [HttpGet]
    public object Read(string id)
    {
        if (int.TryParse(id, out int reservationId))
            return _appointmentService.Read(reservationId);

        return 0;
    }

    /// <summary>
    /// Here POST maps to Update and PUT to Create, and the service's int result is returned
    /// unchanged.
    /// </summary>
    [Route("api/Appointment")]
    [HttpPost]
    public int Update(AppointmentModel m) => _appointmentService.Update(m);

    [Route("api/Appointment")]
    [HttpPut]
    public int Create(AppointmentModel m) => _appointmentService.Create(m);

    [Route("api/Appointment/{id}")]
    [HttpDelete]
    public int Remove(string id)
    {
        if (int.TryParse(id, out int reservationId))
            return _appointmentService.Delete(reservationId);

        return 0;
    }
}
