/*
 * Reads customer groups through a repository and treats rows flagged as deleted as absent. Lookup
 * by id filters the non-deleted set in memory, while the existence check passes its combined
 * condition to the repository.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Interfaces;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Microsoft.Extensions.Configuration;
using Selroro.Server.Domain.Abstract;

namespace Selroro.Server.Service.Implementation.Customer
{
    public class CustomerGroupService
    {
        private readonly CustomerGroupRepo _customerGroupRepo;

        public CustomerGroupService(CustomerGroupRepo customerGroupRepo)
        {
            this._customerGroupRepo = customerGroupRepo;
        }

        public IEnumerable<CustomerGroup> Read()
        {
            return _customerGroupRepo.Select(x => x.is_delete == false);
        }

        public CustomerGroup Read(int id)
        {
            // Returns null when no non-deleted group has this id.
            var _return = Read().FirstOrDefault(x => x.id == id);
            return _return;
        }

        public bool Exist(int id)
        {
            return _customerGroupRepo.Exist(x=>x.is_delete==false && x.id==id);
        }

    }
}
