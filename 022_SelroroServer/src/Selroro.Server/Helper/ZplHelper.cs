using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Helper;

public class ZplHelper
{
    /// <summary>A label's ZPL: the printer's template with the invoice, item, itemized unit and "n/total" filled in.</summary>
    public string Render(string template, Invoice invoice, ItemModel item, InvoiceItemizedModel itemized, string index)
    {
        return TextRenderHelper.Do(template, new { invoice, item, itemized, index });
    }
}
