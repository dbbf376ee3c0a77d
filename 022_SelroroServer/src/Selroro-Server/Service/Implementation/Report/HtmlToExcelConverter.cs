/*
 * Turns the HTML report that HtmlRenderEngine wrote for a GUID into an Excel workbook beside it.
 */
using System.IO;
using Selroro.Server.Global;
using ExcelConverter = Selroro.HtmlToExcel.Excel.Converting.HtmlToExcel;

namespace Selroro.Server.Service.Implementation.Report
{
    // Converts a rendered report (media/report/{GUID}.html) to media/report/{GUID}.xlsx with the HTML-to-Excel engine.
    public class HtmlToExcelConverter
    {
        public int Convert(string GUID)
        {
            string html = Location.TempReport(GUID + ".html");
            // Returns 0 when no rendered report exists for the GUID, and 1 once the workbook is
            // written.
            if (!File.Exists(html))
                return 0;

            byte[] xlsx = new ExcelConverter().Convert(File.ReadAllText(html));
            File.WriteAllBytes(Location.TempReport(GUID + ".xlsx"), xlsx);

            return 1;
        }
    }
}
