/*
 * Loads and stores invoice discounts. Assign fills discount_list for many invoices from one repo
 * read, and Save replaces an invoice's stored rows with its current list.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Discount;
using Invoice = Selroro.Server.Domain.Entities.Invoice;

/// <summary>
/// The discounts of an invoice (coupons and the like), one invoice_discount row each.
/// </summary>
public class InvoiceDiscountService
{
    private readonly InvoiceDiscountRepo _invoiceDiscountRepo;

    public InvoiceDiscountService(InvoiceDiscountRepo invoiceDiscountRepo)
    {
        _invoiceDiscountRepo = invoiceDiscountRepo;
    }

    public void Assign(List<Invoice> inv_lst)
    {
        if (inv_lst == null || inv_lst.Count < 1) { return; }

        // One read covers all the invoices, by their ids joined with commas.
        var e_lst = _invoiceDiscountRepo.Read("invoice_id", string.Join(",", inv_lst.Select(x => x.id)));
        foreach (var inv in inv_lst)
        {
            // Invoices with no stored discounts keep whatever discount_list they already had.
            if (e_lst.Any(x => x.invoice_id == inv.id))
            {
                inv.discount_list = e_lst.Where(x => x.invoice_id == inv.id).Select(Reader).ToList();
            }
        }
    }

    public void Save(Invoice invoice)
    {
        // Every stored row of the invoice is deleted before its list is written, so Save replaces
        // rather than adds. A null list leaves the invoice with no rows.
        _invoiceDiscountRepo.Delete("invoice_id", invoice.id, true);
        if (invoice.discount_list == null) { return; }

        foreach (var m in invoice.discount_list)
        {
            // Each row is written anew, so its creation time is the time of this save.
            _invoiceDiscountRepo.Save(new InvoiceDiscountEntity
            {
                invoice_id = invoice.id,
                name = m.name,
                discount_calc_type = m.discount_calc_type,
                discount_percent = m.discount_percent,
                discount_amount = m.discount_amount,
                datetime_create = DateTime.Now
            });
        }
    }

    /// <summary>
    /// Copies the four discount fields only; the row's id and invoice_id are not carried onto the
    /// model.
    /// </summary>
    private InvoiceDiscount Reader(InvoiceDiscountEntity e)
    {
        return new InvoiceDiscount
        {
            name = e.name,
            discount_calc_type = e.discount_calc_type,
            discount_percent = e.discount_percent,
            discount_amount = e.discount_amount
        };
    }
}
