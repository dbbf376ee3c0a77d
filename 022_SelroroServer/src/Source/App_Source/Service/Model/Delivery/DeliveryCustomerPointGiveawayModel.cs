/*
 * Builds a point-giveaway record for a customer: it takes the customer's id, marks the record
 * registered and not deleted, and stamps its creation time from the local clock.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Service.Model.Customer;
using System;

namespace Selroro.Server.Service.Model.Delivery
{
    public class DeliveryCustomerPointGiveawayModel : DeliveryCustomerPointGiveawayEntity
    {
        public DeliveryCustomerPointGiveawayModel(CustomerModel m)
        {
            customer_id = m.id;
            register = true;
            datetime_create = DateTime.Now;
            is_delete = false;
        }
    }
}
