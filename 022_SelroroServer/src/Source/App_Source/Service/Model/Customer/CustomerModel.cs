/*
 * The customer as the service layer passes it: the customer entity with no members added.
 */
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Service.Model.Customer
{
    public class CustomerModel : CustomerEntity
    {
    }
}
