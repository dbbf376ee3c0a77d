// Stand-in for the Telerik Report Server and the client that V3ReportsService calls (neither is in the first
// commit, and a report server can't be had here). With no report server there is no token, no category and
// no report: V3ReportsService answers an empty list with the error "failed to request report server token".
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Selroro.Server.Helper
{
    public class TelerikUserToken
    {
        public string access_token { get; set; }
    }

    public class TelerikReportCategory
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class TelerikReportParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class TelerikReportInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<TelerikReportParameter> Parameters { get; set; }
    }

    public class TelerikReportsResponse
    {
        public List<string> Errors { get; set; } = new List<string>();
        public List<TelerikReportInfo> ReportInfos { get; set; }
    }

    public static class TelerikReportServerClient
    {
        public static Task<TelerikUserToken> GetTokenAsync() => Task.FromResult(new TelerikUserToken());

        public static Task<List<TelerikReportCategory>> GetReportCategoriesAsync(string token) =>
            Task.FromResult(new List<TelerikReportCategory>());

        public static Task<List<TelerikReportInfo>> GetReportInfosByCategoryIdAsync(string token, string categoryId) =>
            Task.FromResult(new List<TelerikReportInfo>());

        public static Task<byte[]> GetReportLatestRevisionAsync(string token, string reportId) =>
            Task.FromResult(new byte[0]);

        public static Task SaveReportAsync(byte[] report, string name) => Task.CompletedTask;

        public static Task<IEnumerable<TelerikReportParameter>> GetReportParameters(string token, string reportId) =>
            Task.FromResult<IEnumerable<TelerikReportParameter>>(new List<TelerikReportParameter>());
    }
}

namespace Selroro.Server.Extensions
{
    using Selroro.Server.Helper;

    public static class TelerikReportParameterExtensions
    {
        public static List<TelerikReportParameter> Fill(this List<TelerikReportParameter> parameters) => parameters;
    }
}
