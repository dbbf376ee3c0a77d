/*
 * Customer lookups and sign-up for the delivery app, over a CustomerRepo instance of its own.
 * Lookups by Facebook id, WeChat id or phone number return the first matching customer, or null
 * when none matches. The Facebook and WeChat lookups skip deleted rows; the phone lookup can be
 * asked for deleted rows instead. Register refuses an empty phone number or one already in use,
 * then saves the customer and reads it back by phone.
 */
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Model.Customer;

namespace Selroro.Server.Service.Implementation.Delivery
{
    public class DeliveryCustomerService
    {
        /// <summary>
        /// The repo is created here, not injected.
        /// </summary>
        private readonly CustomerRepo customerRepo = new CustomerRepo();

        public DeliveryCustomerService()
        {
        }

        /// <summary>
        /// is_delete must match exactly, so passing true returns only deleted customers.
        /// </summary>
        public CustomerModel Read(string phone_no, bool is_delete = false) =>
            Reader(customerRepo.Select(x => x.is_delete == is_delete && x.phone_no == phone_no).FirstOrDefault());

        public CustomerModel ReadByFacebookId(string facebook_id) =>
            Reader(customerRepo.Select(x => x.is_delete == false && x.facebook_id == facebook_id).FirstOrDefault());

        public CustomerModel ReadByWechatId(string wechat_id) =>
            Reader(customerRepo.Select(x => x.is_delete == false && x.wechat_id == wechat_id).FirstOrDefault());

        /// <summary>
        /// Lookup by id with no delete filter.
        /// </summary>
        public CustomerModel Get(int id) =>
            Reader(customerRepo.Read(id));

        public bool Exist(string phone_no) =>
            customerRepo.Exist(x => x.is_delete == false && x.phone_no == phone_no);

        public CustomerResponseModel Register(DeliveryRegisterRequestModel req)
        {
            // A null customer or an empty phone fails, and so does a phone held by a customer that
            // is not deleted; a deleted customer's phone can register again.
            if (string.IsNullOrEmpty(req.customer?.phone_no) || Exist(req.customer.phone_no))
            {
                return new CustomerResponseModel(CustomerResponseStatus.Failure);
            }

            // The id is zeroed so the save is not tied to an existing row's id.
            req.customer.id = 0;
            customerRepo.Save(req.customer);

            var r = new CustomerResponseModel(CustomerResponseStatus.Suceess);
            // Read back by phone, which finds the customer that is not deleted, so the payload
            // holds the stored row.
            r.payload = Read(req.customer.phone_no);
            return r;
        }

        private static CustomerModel Reader(CustomerEntity e)
        {
            // A missing row becomes null, and the lookups return that null as it is.
            if (e == null)
            {
                return null;
            }

            var m = new CustomerModel();
            m.InitInhertedProperties(e);
            return m;
        }
    }
}
