/*
 * Thin model over the customer address entity that adds only a parameterless constructor.
 */
using Selroro.Server.Domain.Entities;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Models
{
    public class CustomerAddressModel : CustomerAddressEntity
    {

        public CustomerAddressModel() { }
    }
}
