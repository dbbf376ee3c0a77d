/*
 * Declares a service whose only member is a privately created CustomerService.
 */
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Model.Customer;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public class InvoiceItemizedMiscService
    {
        private readonly CustomerService customerService = new CustomerService();
    }
}
