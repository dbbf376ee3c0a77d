/*
 * Maps customer point-giveaway records between repository entities and service models, passing
 * create, update, existence and delete calls to a repository held per service object. Create and
 * Update both end in Save, differing only in what they reset or check first.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Model.Customer;
using Selroro.Server.Service.Model.Delivery;
using SelroRo.Extension.StringExtension;
using ServiceStack.Common.Extensions;
using System;

namespace Selroro.Server.Service.Implementation.Delivery
{
    public class DeliveryCustomerPointGiveawayService
    {
        private readonly DeliveryCustomerPointGiveawayRepo repo = new();

        public DeliveryCustomerPointGiveawayService() { }

        public DeliveryCustomerPointGiveawayModel Read(CustomerModel cust) 
        {
            // Only rows not flagged deleted and belonging to this customer match, and the result
            // goes straight to Reader.
            var entity = repo.Select(e => e.is_delete == false && e.customer_id == cust.id).ark();
            return Reader(entity);
        }

        public DeliveryCustomerPointGiveawayModel Reader(DeliveryCustomerPointGiveawayEntity e)
        {
            DeliveryCustomerPointGiveawayModel m = new();
            m.InitInhertedProperties(e);
            return m;
        }

        public DeliveryCustomerPointGiveawayModel Create(DeliveryCustomerPointGiveawayModel m) 
        {
            // Any caller-supplied id is overwritten with 0, and the creation time is stamped in
            // local time.
            m.id = 0;
            m.datetime_create = DateTime.Now;
            Save(m);
            return m;
        }

        public DeliveryCustomerPointGiveawayModel Update(DeliveryCustomerPointGiveawayModel m) 
        {
            // An unknown id returns null without saving, so callers must check the result.
            if (Exist(m.id) is false)
                return null;
            
            Save(m);
            return m;
        }

        public DeliveryCustomerPointGiveawayModel Save(DeliveryCustomerPointGiveawayModel m)
        {
            repo.Save(m);
            return m;
        }

        public bool Exist(int id, bool all = false) =>
            repo.Exist(id, all);

        public bool Exist(CustomerModel cust) =>
            repo.Exist(e => e.customer_id == cust.id);

        public bool Delete(int id, bool hard_delete = false) =>
            repo.Delete(id, hard_delete);

    }
}
