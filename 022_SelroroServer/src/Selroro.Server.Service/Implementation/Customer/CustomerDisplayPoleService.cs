/*
 * Declares an empty customer-namespace service class whose parameterless constructor does nothing.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Customer
{
    public class CustomerDisplayPoleService
    {
        public CustomerDisplayPoleService()
        {

        }

    }
}
