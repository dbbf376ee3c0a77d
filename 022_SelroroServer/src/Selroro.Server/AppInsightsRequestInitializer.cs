/*
 * Application Insights initializer that marks request telemetry with a 4xx response code as
 * successful, so client errors are not counted as failures.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Selroro.Server {
    public class AppInsightsRequestInitializer : ITelemetryInitializer
	{
		public void Initialize(ITelemetry telemetry)
		{
			if ((telemetry as RequestTelemetry) is RequestTelemetry requestTelemetry)
			{
				int responseCode;

				if (!int.TryParse(requestTelemetry.ResponseCode, out responseCode))
					return;

				// For example, 404 is marked successful, while 500 keeps its existing Success
				// value.
				if (responseCode >= 400 && responseCode < 500)
					requestTelemetry.Success = true;
			}
		}
	}
}
