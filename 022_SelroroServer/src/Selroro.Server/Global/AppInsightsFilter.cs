/*
 * Sits in the Application Insights telemetry processor chain. It drops request telemetry for
 * SignalR connect calls whose response code is "0" and passes every other item on. The next
 * processor is given at construction, and each item that is kept goes to it unchanged.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Selroro.Server.Global
{
    public class AppInsightsFilter : ITelemetryProcessor
    {
        private ITelemetryProcessor Next { get; set; }

        public AppInsightsFilter(ITelemetryProcessor next)
        {
            // next will point to the next TelemetryProcessor in the chain.
            Next = next;
        }

        public void Process(ITelemetry item)
        {
            // To filter out an item, just return
            if (IsFiltered(item))
            {
                return;
            }

            // Send everything else to the next processor
            Next.Process(item);
        }

        /// <summary>
        /// The operation name is lower-cased before the prefix test, so "GET
        /// /hubs/signalr/connect?transport=x" matches. An item with a null name, a name that does
        /// not match, or a type other than RequestTelemetry is always kept.
        /// </summary>
        static bool IsFiltered(ITelemetry item)
        {
            if (item.Context.Operation.Name != null)
            {
                var url = item.Context.Operation.Name.ToLower();

                if (url.StartsWith("get /hubs/signalr/connect"))
                {
                    RequestTelemetry req;

                    var t = item as RequestTelemetry;

                    if (t != null)
                    {
                        req = t;
                        // The response code is compared as a string, so "0" is dropped while "200"
                        // or "101" on the same connect route is still sent on.
                        return req.ResponseCode.Equals("0", System.StringComparison.OrdinalIgnoreCase);
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
    }
}
