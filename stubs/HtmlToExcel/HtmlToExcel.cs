// Stand-in for the HTML-to-Excel engine that Selroro.HtmlToExcel.Excel.Converting.HtmlToExcel names (an
// outside product; 015 holds only decompiled fragments of it). The HTML is read with AngleSharp and the
// workbook written with ClosedXML: one worksheet, the headings and paragraphs as one-cell rows, each table
// row as a row of cells, numbers as numbers.
using System.Globalization;
using AngleSharp.Html.Parser;
using ClosedXML.Excel;

namespace Selroro.HtmlToExcel.Excel.Converting
{
    public class HtmlToExcel
    {
        private static string _licenseCode;

        public static void SetLicenseCode(string code)
        {
            _licenseCode = code;
        }

        public byte[] Convert(string html)
        {
            var document = new HtmlParser().ParseDocument(html);
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add(string.IsNullOrWhiteSpace(document.Title) ? "Sheet1" : document.Title.Trim());
            int row = 1;
            foreach (var element in document.QuerySelectorAll("h1,h2,h3,h4,h5,h6,p,tr"))
            {
                if (element.LocalName != "tr" && element.ParentElement?.Closest("td,th") != null)
                    continue;
                var cells = element.LocalName == "tr" ? element.Children.Where(c => c.LocalName is "td" or "th").ToList() : new() { element };
                int column = 1;
                foreach (var cell in cells)
                {
                    string text = cell.TextContent.Trim();
                    var target = sheet.Cell(row, column);
                    if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var number))
                        target.Value = number;
                    else
                        target.Value = text;
                    if (cell.LocalName is "th" or "h1" or "h2" or "h3" or "h4" or "h5" or "h6")
                        target.Style.Font.Bold = true;
                    column += int.TryParse(cell.GetAttribute("colspan"), out var span) && span > 1 ? span : 1;
                }
                row++;
            }
            using var stream = new MemoryStream();
            workbook.SaveAs(stream);
            return stream.ToArray();
        }
    }
}
