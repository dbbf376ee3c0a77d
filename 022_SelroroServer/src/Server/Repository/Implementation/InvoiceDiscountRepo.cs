/*
 * Repository of invoice discount rows, built on RepoBase with its constructor flag set to true.
 */
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Persistence.Implementation
{
    public class InvoiceDiscountRepo : RepoBase<InvoiceDiscountEntity>
    {
        public InvoiceDiscountRepo() : base(true) { }
    }
}
