/*
 * Adds an image string and lists for purchase history, coupon purchases and addresses to the
 * customer entity, so they travel with its fields. Each property only reads or writes its private
 * field.
 */
using System.Collections.Generic;

using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Model.Customer
{
    public class CustomerMiscModel: CustomerEntity
    {
        string _image;
        /// <summary>
        /// None of the list fields is set here, so each one stays null until a caller assigns it.
        /// </summary>
        List<CustomerPurchaseHistoryItemizedModel> _purchase;
        List<CouponPurchaseItemizedModel> _coupon;
        List<CustomerAddressModel> _address_list;

        public string image { get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        public List<CustomerPurchaseHistoryItemizedModel> purchase
        {
            get
            {
                return _purchase;
            }
            set
            {
                _purchase = value;
            }
        }

        public List<CouponPurchaseItemizedModel> coupon
        {
            get
            {
                return _coupon;
            }
            set {
                _coupon = value;
            }
        }
        public List<CustomerAddressModel> address_list
        {
            get
            {
                return _address_list;
            }
            set
            {
                _address_list = value;
            }
        }

    }
}
