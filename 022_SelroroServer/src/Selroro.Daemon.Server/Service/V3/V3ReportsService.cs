/*
 * Collects report templates for one category name from the report server. It gets an access token,
 * lists the categories and keeps those whose name matches. For each report in a kept category it
 * saves the latest revision under the report's name, fetches and fills its parameters, and adds
 * the report to the response.
 */
using Selroro.Server.Extensions;
using Selroro.Server.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Selroro.Server.Service.V3
{
    public class V3ReportsService
    {
        public async Task<TelerikReportsResponse> DownloadReportTemplatesAsync(string reportCategoryName)
        {
            TelerikReportsResponse reportResponse = new TelerikReportsResponse();
            List<TelerikReportInfo> reports = new List<TelerikReportInfo>();

            TelerikUserToken userToken = await TelerikReportServerClient.GetTokenAsync();

            // An empty token adds an error message to the response. The calls below still go ahead
            // with the same token.
            if (string.IsNullOrEmpty(userToken.access_token))
            {
                reportResponse.Errors.Add("failed to request report server token");
            }

            var reportCategories = await TelerikReportServerClient.GetReportCategoriesAsync(userToken.access_token);

            // The name match ignores case. If several categories share the name, each one adds its
            // reports.
            foreach (var reportCategory in reportCategories.Where(x => x.Name.Equals(reportCategoryName, System.StringComparison.OrdinalIgnoreCase)))
            {
                var reportInfos = await TelerikReportServerClient.GetReportInfosByCategoryIdAsync(userToken.access_token, reportCategory.Id);
                foreach (var reportInfo in reportInfos)
                {
                    var report = await TelerikReportServerClient.GetReportLatestRevisionAsync(userToken.access_token, reportInfo.Id);
                    TelerikReportServerClient.SaveReportAsync(report, reportInfo.Name);

                    var parameters = await TelerikReportServerClient.GetReportParameters(userToken.access_token, reportInfo.Id);
                    // The fetched parameters are turned into a list and passed through Fill before
                    // being attached to the report info.
                    reportInfo.Parameters = parameters.ToList().Fill();
                    reports.Add(reportInfo);
                }
            }
            reportResponse.ReportInfos = reports;

            return reportResponse;
        }
    }
}
