using Selroro.Server.Service.Implementation.i18n;

namespace Selroro.Server.Domain.Entities
{
    public static class InvoiceLineTakeOut
    {
        /// <summary>
        /// Puts the take-away text at the head of the remark of each take-out unit of the line (mark),
        /// or takes it off, so that the kitchen sees which units leave the shop.
        /// </summary>
        public static void ProcessTakeOut(this InvoiceLine line, bool mark)
        {
            var tag = TranslationService.Translate("take_away");

            foreach (var itemized in line.invoice_itemized)
            {
                if (!itemized.is_take_out) { continue; }

                var remark = itemized.remark ?? string.Empty;
                var tagged = remark.StartsWith(tag);

                if (mark && !tagged)
                {
                    itemized.remark = string.IsNullOrEmpty(remark) ? tag : tag + " " + remark;
                }
                else if (!mark && tagged)
                {
                    itemized.remark = remark.Substring(tag.Length).Trim();
                }
            }
        }
    }
}
