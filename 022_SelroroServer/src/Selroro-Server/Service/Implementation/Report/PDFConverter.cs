/*
 * Lays out the HTML report written for a GUID as plain text lines in a PDF beside it, with no
 * styles or images. Headings, paragraphs and table rows are visited in document order, and each
 * takes one line of fixed height. A new page starts when the cursor passes the bottom margin.
 */
using System.IO;
using System.Linq;
using AngleSharp.Html.Parser;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using Selroro.Server.Global;

namespace Selroro.Server.Service.Implementation.Report
{
    // Converts a rendered report (media/report/{GUID}.html) to media/report/{GUID}.pdf: headings and
    // paragraphs as lines, each table row as a line of cells, on as many A4 pages as it takes.
    public class PDFConverter
    {
        private const double Margin = 40, LineHeight = 14;

        public int Convert(string GUID)
        {
            string html = Location.TempReport(GUID + ".html");
            if (!File.Exists(html))
                return 0;

            var document = new HtmlParser().ParseDocument(File.ReadAllText(html));
            var normal = new XFont("DejaVu Sans", 9);
            var bold = new XFont("DejaVu Sans", 9, XFontStyle.Bold);

            using (var pdf = new PdfDocument())
            {
                PdfPage page = null;
                XGraphics gfx = null;
                double y = 0;

                foreach (var element in document.QuerySelectorAll("h1,h2,h3,h4,h5,h6,p,tr"))
                {
                    // Headings and paragraphs inside a table cell are skipped, since their text is
                    // already drawn as part of the row.
                    if (element.LocalName != "tr" && element.ParentElement?.Closest("td,th") != null)
                        continue;

                    // Example on an A4 page, 842 points high: lines start at y = 40, 54, … while y
                    // stays at or below 802. So 55 lines fit, the last at 796, before the previous
                    // graphics is disposed and a new page is added.
                    if (page == null || y > page.Height.Point - Margin)
                    {
                        gfx?.Dispose();
                        page = pdf.AddPage();
                        gfx = XGraphics.FromPdfPage(page);
                        y = Margin;
                    }

                    if (element.LocalName == "tr")
                    {
                        var cells = element.Children.Where(c => c.LocalName == "td" || c.LocalName == "th").ToList();
                        // Cells share the text width equally, and Max avoids dividing by zero for
                        // a row without td or th. Example: (595 − 80) / 5 cells gives 103 points
                        // per cell.
                        double width = (page.Width.Point - 2 * Margin) / System.Math.Max(cells.Count, 1);
                        for (int i = 0; i < cells.Count; i++)
                            gfx.DrawString(cells[i].TextContent.Trim(), cells[i].LocalName == "th" ? bold : normal, XBrushes.Black,
                                new XRect(Margin + i * width, y, width, LineHeight), XStringFormats.TopLeft);
                    }
                    else
                    {
                        gfx.DrawString(element.TextContent.Trim(), element.LocalName == "p" ? normal : bold, XBrushes.Black,
                            new XRect(Margin, y, page.Width.Point - 2 * Margin, LineHeight), XStringFormats.TopLeft);
                    }

                    y += LineHeight;
                }

                // A report with nothing to draw still gets one blank page, because PDFsharp cannot
                // save a document without pages.
                if (page == null)
                    pdf.AddPage();

                gfx?.Dispose();
                pdf.Save(Location.TempReport(GUID + ".pdf"));
            }

            return 1;
        }
    }
}
