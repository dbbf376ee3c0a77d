/*
 * Fills a report template with the sales data read for a request and writes the result as an HTML
 * file named by a new GUID. The converters in this folder look up the same GUID to turn that file
 * into Excel or PDF. Returns the GUID, or an empty string when no template can be found.
 */
using System;
using System.IO;
using System.Linq;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Service.Implementation.Sale;

namespace Selroro.Server.Service.Implementation.Report
{
    // Renders a report template (Handlebars HTML: the request's template content, else its file under
    // resource/templates) with the sales of the request's date range into media/report/{GUID}.html.
    public class HtmlRenderEngine
    {
        private readonly SaleService _saleService;

        public HtmlRenderEngine(SaleService saleService)
        {
            _saleService = saleService;
        }

        public string Render(ReportRequest req)
        {
            string template = req.template.content;
            if (String.IsNullOrEmpty(template))
            {
                // Only reached when the request has no inline content; the first file with that
                // name anywhere below the templates folder wins.
                string file = Directory.GetFiles(Location.Templates(), req.template.filename, SearchOption.AllDirectories).FirstOrDefault();
                if (file == null)
                    return string.Empty;

                template = File.ReadAllText(file);
            }

            var masterdata = _saleService.Initialize(req).Read();

            string GUID = Guid.NewGuid().ToString();
            File.WriteAllText(Location.TempReport(GUID + ".html"), TextRenderHelper.Do(template, masterdata));

            return GUID;
        }
    }
}
