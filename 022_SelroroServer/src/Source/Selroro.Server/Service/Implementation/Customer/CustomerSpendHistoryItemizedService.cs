/*
 * Loads, stamps and deletes the itemized rows that belong to a customer spend history record.
 * Assign attaches stored rows to a single spend, or to a whole list of spends in one batch read.
 * Save first runs Repair, so every row points at its parent spend and is marked live, then writes
 * them all in one SaveAll call. Rows are mapped from entities to models by copying inherited
 * properties.
 */
using System.Linq.Expressions;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Customer;

public partial class CustomerSpendHistoryItemizedService
{
    private readonly CustomerSpendIHistoryItemizedRepo _customerSpendIHistoryItemizedRepo;

    public CustomerSpendHistoryItemizedService(CustomerSpendIHistoryItemizedRepo customerSpendIHistoryItemizedRepo)
    {
        _customerSpendIHistoryItemizedRepo = customerSpendIHistoryItemizedRepo;
    }

    public void Assign(CustomerSpendHistoryModel spend)
    {
        var spend_itemized_lst = Read(spend);
        spend.customer_spend_itemized = spend_itemized_lst;
    }

    /// <summary>
    /// Reads the itemized rows for the whole list at once and matches them to each spend by
    /// customer_spend_id. A spend with no matching row keeps whatever list it already had.
    /// </summary>
    public void Assign(List<CustomerSpendHistoryModel> spend_lst)
    {
        if (spend_lst == null)
        {
            return;
        }

        var customer_spent_itm_lst = Read(spend_lst); 
        foreach (var spend in spend_lst)
        {
            if (customer_spent_itm_lst.Any(x => x.customer_spend_id == spend.id))
            {
                spend.customer_spend_itemized = customer_spent_itm_lst.Where(x => x.customer_spend_id == spend.id).ToList();
            }
        }
    }
    
    public void Save(CustomerSpendHistoryModel model)
    {
        // Repair must run before saving so that each row carries the parent's id, which means the
        // parent needs its id before this is called.
        Repair(model);
        if (model.customer_spend_itemized != null && model.customer_spend_itemized.Count > 0)
        {
            _customerSpendIHistoryItemizedRepo.SaveAll(model.customer_spend_itemized);
        }
    }
    
    private List<CustomerSpendHistoryItemizedModel> Read(CustomerSpendHistoryModel spend, bool all = false, bool is_delete = false)
    {
        // With all set, both deleted and live rows come back. Otherwise only rows whose is_delete
        // equals the given flag are returned, and the flag defaults to live rows.
        var customer_spent_itm_lst = all ? _customerSpendIHistoryItemizedRepo.Select(x => x.customer_spend_id == spend.id) : _customerSpendIHistoryItemizedRepo.Select(x => x.customer_spend_id == spend.id && x.is_delete == is_delete);
        return Reader(customer_spent_itm_lst);
    }

    private CustomerSpendHistoryItemizedModel Reader(CustomerSpendIHistoryItemizedEntity e, bool basic = true)
    {
        var m_spend_itm = new CustomerSpendHistoryItemizedModel();
        m_spend_itm.InitInhertedProperties(e);
        return m_spend_itm;
    }
    
    private List<CustomerSpendHistoryItemizedModel> Reader(List<CustomerSpendIHistoryItemizedEntity> e_lst)
    {
        var m_spend_lst = new List<CustomerSpendHistoryItemizedModel>();
        // Null or empty input yields an empty list rather than null, so callers can enumerate the
        // result directly.
        if (e_lst == null || e_lst.Count < 1)
        {
            return m_spend_lst;
        }
        foreach (var e in e_lst)
        {
            m_spend_lst.Add(Reader(e));
        }
        return m_spend_lst;
    }
    
    public void Repair(CustomerSpendHistoryModel model)
    {
        if (model.customer_spend_itemized != null && model.customer_spend_itemized.Count > 0)
        {
            foreach (var itm in model.customer_spend_itemized)
            {
                itm.customer_spend_id = model.id;
                itm.is_delete = false;
            }
        }
    }

    public void Delete(CustomerSpendHistoryModel model)
    {
        if (model.customer_spend_itemized != null && model.customer_spend_itemized.Count > 0)
        {
            foreach (var itm in model.customer_spend_itemized)
            {
                _customerSpendIHistoryItemizedRepo.Delete(itm.id);
            }
        }
    }
}
