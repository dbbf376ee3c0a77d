using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Discount;

/// <summary>
/// The discounts of an invoice line (the line keeps its own list as well).
/// </summary>
public class InvoiceLineDiscountService
{
    private readonly InvoiceLineDiscountRepo _invoiceLineDiscountRepo;

    public InvoiceLineDiscountService(InvoiceLineDiscountRepo invoiceLineDiscountRepo)
    {
        _invoiceLineDiscountRepo = invoiceLineDiscountRepo;
    }
}
