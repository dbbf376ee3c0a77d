using Selroro.License.Client.Model;
using Selroro.License.Client.Service;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.License;

namespace Selroro.Server.Helper;

/// <summary>
/// Sends an SMS through the licence server's message service, on the shop's licence.
/// </summary>
public static class SmsHelper
{
    public static bool Send(SMSModel m)
    {
        var message = new LicenseMessageModel
        {
            license_id = Licensing.Read().id,
            destination_list = m.destination_list,
            message = m.message
        };

        return new LicenseMessageService().Send(message).error == null;
    }
}
