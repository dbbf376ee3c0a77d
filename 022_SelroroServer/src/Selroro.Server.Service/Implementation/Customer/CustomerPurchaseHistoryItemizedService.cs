/*
 * Loads the itemized lines of customer purchases and works out how much of each line is still
 * available. For a single purchase, it subtracts the quantities already spent, taken from the
 * spend histories that CustomerSpendHistoryService returns for that purchase, and attaches item
 * details from ItemService. For a list of purchases, it fetches all the lines in one read and
 * hands each purchase its own lines. Saving and deleting pass straight to the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Selroro.Interfaces;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Service.Implementation.Product.Item;
using Microsoft.Extensions.Configuration;

namespace Selroro.Server.Service.Implementation.Customer
{
    public partial class CustomerPurchaseHistoryItemizedService
    {
        private readonly CustomerSpendHistoryService _customerSpendHistoryService;
        private readonly CustomerPurchaseHistoryItemizedRepo _customerPurchaseHistoryItemizedRepo;
        private readonly ItemService _itemService;





        public CustomerPurchaseHistoryItemizedService(CustomerSpendHistoryService customerSpendHistoryService, CustomerPurchaseHistoryItemizedRepo customerPurchaseHistoryItemizedRepo, ItemService itemService)
        {
            this._customerSpendHistoryService = customerSpendHistoryService;
            this._customerPurchaseHistoryItemizedRepo = customerPurchaseHistoryItemizedRepo;
            this._itemService = itemService;


        }

        /// <summary>
        /// Replaces the purchase's itemized list with freshly read lines that include available
        /// quantities.
        /// </summary>
        public void Assign(CustomerPurchaseHistoryModel model)
        {
            var result = Read(model);
            model.customer_purchase_itemized = result;
        }

        public void Assign(List<CustomerPurchaseHistoryModel> pur_lst)
        {
            // A null or empty list returns early, leaving nothing to fetch.
            if (pur_lst == null || pur_lst.Count <1 )
            {
                return;
            }
            List<CustomerPurchaseHistoryItemizedModel> item_lst = Read(pur_lst,false, false );
            
            foreach (CustomerPurchaseHistoryModel pur in pur_lst)
            {
                // Purchases with no matching lines keep whatever itemized list they already had.
                if (item_lst.Any(x=>x.customer_purchase_id == pur.id))
                {
                    pur.customer_purchase_itemized = item_lst.Where(x => x.customer_purchase_id == pur.id).ToList();
                }
                
            }
        }

        public List<CustomerPurchaseHistoryItemizedModel> Read(CustomerPurchaseHistoryModel pur)
        {
            List<CustomerSpendHistoryModel> spend_lst = _customerSpendHistoryService.Read(pur, false , false);
            // Itemized spends from all spend histories of the purchase are flattened into one
            // sequence for the per-line sums.
            IEnumerable<CustomerSpendHistoryItemizedModel> spend_itm_lst = spend_lst.SelectMany(x => x.customer_spend_itemized);

            List<CustomerPurchaseHistoryItemizedEntity> e_lst = _customerPurchaseHistoryItemizedRepo.Read("customer_purchase_id",pur.id);
            
            List<CustomerPurchaseHistoryItemizedModel> pur_itm_lst = new List<CustomerPurchaseHistoryItemizedModel>();
            foreach (CustomerPurchaseHistoryItemizedEntity e in e_lst)
            {
                CustomerPurchaseHistoryItemizedModel m = new CustomerPurchaseHistoryItemizedModel();
                m.InitInhertedProperties(e);
                m.item = _itemService.Read(m.item_id);

                // Spends are matched to lines by item_id alone, so lines that share an item each
                // subtract the same total.
                decimal spent= spend_itm_lst.Where(x => x.item_id == m.item_id).Sum(x=>x.quantity);

                // For example, a line of 10 with spends of 3 and 2 on its item leaves 5 available;
                // the line also takes the purchase's datetime.
                m.available_quantity = m.quantity - spent;
               m.datetime = pur.datetime;
                pur_itm_lst.Add(m);
            }

            return pur_itm_lst;
        }


        /// <summary>
        /// With basic left true, only the stored fields are copied; otherwise the item details are
        /// loaded as well.
        /// </summary>
        private CustomerPurchaseHistoryItemizedModel Reader(CustomerPurchaseHistoryItemizedEntity e, bool basic = true)
        {
            CustomerPurchaseHistoryItemizedModel m = new CustomerPurchaseHistoryItemizedModel();
            m.InitInhertedProperties(e);
            if (basic)
            {
                return m;
            }

            m.item = _itemService.Read(m.item_id);                  
            return m;
        }

        /// <summary>
        /// Null or empty input gives an empty list; each line gets its item loaded, even though
        /// Reader(e) runs in basic mode.
        /// </summary>
        private List<CustomerPurchaseHistoryItemizedModel> Reader(List<CustomerPurchaseHistoryItemizedEntity> e_lst)
        {
         

            List<CustomerPurchaseHistoryItemizedModel> m_lst = new List<CustomerPurchaseHistoryItemizedModel>();
            if (e_lst == null || e_lst.Count <1)
            {
                return m_lst;
            }

            foreach (CustomerPurchaseHistoryItemizedEntity e in e_lst)
            {
                CustomerPurchaseHistoryItemizedModel m = Reader(e);
                m.item = _itemService.Read(m.item_id);
                m_lst.Add(m);
            }

            return m_lst;
        }
      
       

        public int Save(CustomerPurchaseHistoryItemizedModel m)
        {
            _customerPurchaseHistoryItemizedRepo.Save(m);
            return m.id;
        }

        public void Save(List<CustomerPurchaseHistoryItemizedModel> list)
        {
            _customerPurchaseHistoryItemizedRepo.SaveAll(list);
        }

        /// <summary>
        /// Only the itemized rows already attached to the model are deleted, one at a time by id.
        /// The purchase row itself is left alone, and a null or empty list does nothing.
        /// </summary>
        public void Delete(CustomerPurchaseHistoryModel m)
        {
            if (m.customer_purchase_itemized != null && m.customer_purchase_itemized.Count > 0)
            {
                foreach (var e in m.customer_purchase_itemized)
                {
                    _customerPurchaseHistoryItemizedRepo.Delete(e.id);
                }
            }
           
        }
    }
}
