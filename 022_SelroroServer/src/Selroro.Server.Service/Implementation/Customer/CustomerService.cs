/*
 * Reads customers from a repository the service creates itself, and copies entity fields onto
 * models.
 */
using System.Linq;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Model.Customer;

namespace Selroro.Server.Service.Implementation.Customer
{
    public class CustomerService
    {
        private readonly CustomerRepo customerRepo = new CustomerRepo();

        public CustomerService()
        {
        }

        public CustomerModels Read(bool is_delete)
        {
            var list = customerRepo.Read(is_delete).Select(Reader).ToList();
            // count_all is the size of the list just read, not a separate count query.
            return new CustomerModels { customer = list, count_all = list.Count };
        }

        public CustomerModel Read(int id, bool is_delete)
        {
            // Returns null when no customer with that id has the requested deletion state.
            var e = customerRepo.Select(x => x.id == id && x.is_delete == is_delete).FirstOrDefault();
            return e == null ? null : Reader(e);
        }

        /// <summary>
        /// Exist only counts customers that are not deleted.
        /// </summary>
        public bool Exist(int id) =>
            customerRepo.Exist(x => x.is_delete == false && x.id == id);

        private static CustomerModel Reader(Domain.Entities.CustomerEntity e)
        {
            var m = new CustomerModel();
            m.InitInhertedProperties(e);
            return m;
        }
    }
}
