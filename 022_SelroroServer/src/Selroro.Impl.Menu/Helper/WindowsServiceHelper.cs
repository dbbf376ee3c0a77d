/*
 * Stops or starts a Windows service chosen by partial name and reports success as a bool. Each
 * method takes the first listed service whose lowercased name contains the given text, sends the
 * command, then waits for the target status. Any exception in that block returns false.
 */
using System.ServiceProcess;

namespace Selroro.Server.Helper;

public static class WindowsServiceHelper
{
    public static bool Stop(string service_name, int timeout_milliseconds = 10000)
    {
        var services = ServiceController.GetServices();
        try
        {
            // Only the service name is lowercased, so the argument must be lowercase: "spool" can
            // match "Spooler", but "Spool" matches nothing.
            if (services.Any(x => x.ServiceName.ToLower().Contains(service_name)))
            {
                var service = services.First(x => x.ServiceName.ToLower().Contains(service_name));
                var timeout = TimeSpan.FromMilliseconds(timeout_milliseconds);
                service.Stop();
                // A wait that passes the default 10000 ms, or 10 seconds, throws and ends in the
                // catch.
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                return service.Status == ServiceControllerStatus.Stopped ? true : false;
            }
            return false;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public static bool Start(string serviceName, int timeout = 10000)
    {
        var services = ServiceController.GetServices();
        try
        {
            if (services.Any(x => x.ServiceName.ToLower().Contains(serviceName)))
            {
                var service = services.First(x => x.ServiceName.ToLower().Contains(serviceName));
                // A service that is already running returns true without a start or a wait.
                if (service.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(timeout));
                return service.Status == ServiceControllerStatus.Running ? true : false;
            }
            return false;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
}
