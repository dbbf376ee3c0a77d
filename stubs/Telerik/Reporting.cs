// Stand-in for Telerik Reporting (a report renderer, not served). The server imports its namespaces and
// registers its report service configuration; a report renders as a plain document built from its data.
using System.Collections;
using System.Text;

namespace Telerik.Reporting
{
    /// <summary>A report: a name and the rows it shows.</summary>
    public class Report
    {
        public string Name { get; set; }
        public IEnumerable DataSource { get; set; }
    }

    public class InstanceReportSource
    {
        public Report ReportDocument { get; set; }
    }
}

namespace Telerik.Reporting.Processing
{
    public class RenderingResult
    {
        public byte[] DocumentBytes { get; set; }
        public string MimeType { get; set; }
    }

    /// <summary>Renders a report as CSV text: a header line of the rows' property names, then one line a row.</summary>
    public class ReportProcessor
    {
        public RenderingResult RenderReport(string format, InstanceReportSource source, Hashtable deviceInfo)
        {
            var text = new StringBuilder();
            var rows = source.ReportDocument.DataSource?.Cast<object>().ToList() ?? new List<object>();
            if (rows.Count > 0)
            {
                var props = rows[0].GetType().GetProperties();
                text.AppendLine(string.Join(",", props.Select(p => p.Name)));
                foreach (var row in rows)
                    text.AppendLine(string.Join(",", props.Select(p => Convert.ToString(p.GetValue(row), System.Globalization.CultureInfo.InvariantCulture))));
            }
            return new RenderingResult { DocumentBytes = Encoding.UTF8.GetBytes(text.ToString()), MimeType = "text/csv" };
        }
    }
}

namespace Telerik.Reporting.Services
{
    public interface IReportServiceConfiguration
    {
        string HostAppId { get; set; }
    }

    public class ReportServiceConfiguration : IReportServiceConfiguration
    {
        public string HostAppId { get; set; }
    }
}
