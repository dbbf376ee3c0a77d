/*
 * Keeps the record of how much of a customer's purchased package contents each invoice used, and
 * works out from it what is still available. Process writes a spend row for each purchase
 * referenced by the invoice's customer_spend entries and saves their itemized rows through the
 * itemized service. Reading returns spend models with itemized rows attached in one batch. Assign
 * uses those rows to subtract spent quantities from purchase itemized rows. Void deletes every
 * live spend of an invoice along with its itemized rows.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Customer;
using Invoice = Selroro.Server.Domain.Entities.Invoice;

public partial class CustomerSpendHistoryService
{
    private readonly CustomerSpendHistoryRepo _customerSpendHistoryRepo;
    private readonly CustomerSpendHistoryItemizedService _customerSpendHistoryItemizedService;

    public CustomerSpendHistoryService(CustomerSpendHistoryRepo customerSpendHistoryRepo, CustomerSpendHistoryItemizedService customerSpendHistoryItemizedService)
    {
        _customerSpendHistoryRepo = customerSpendHistoryRepo;
        _customerSpendHistoryItemizedService = customerSpendHistoryItemizedService;
    }

    public void Assign(List<CustomerPurchaseHistoryModel> pur_lst)
    {
        if (pur_lst == null || pur_lst.Count < 1)
        {
            return;
        }

        var spend_lst = Read(pur_lst);
        foreach (var pur in pur_lst)
        {
            foreach (var pur_itm in pur.customer_purchase_itemized)
            {
                // Each purchase row takes its parent's datetime. Its available quantity is the
                // purchased quantity minus every spent quantity with the same item_id, across all
                // spends loaded for the list, so 10 purchased with spends of 3 and 2 leaves 5.
                pur_itm.datetime = pur.datetime;
                pur_itm.available_quantity = pur_itm.quantity - spend_lst
                    .SelectMany(x => x.customer_spend_itemized).Where(x => x.item_id == pur_itm.item_id).Select(x => x.quantity)
                    .Sum();
            }
        }
    }

    private CustomerSpendHistoryModel Reader(CustomerSpendHistoryEntity e, bool basic = true)
    {
        var m_spend = new CustomerSpendHistoryModel();
        
        m_spend.InitInhertedProperties(e);
        // With basic left at true, only the spend's own fields are copied. The list overload
        // relies on this and attaches itemized rows for all spends in a single Assign call instead
        // of one read per spend.
        if (basic)
        {
            return m_spend;
        }
        _customerSpendHistoryItemizedService.Assign(m_spend);

        return m_spend;
    }
    
    private List<CustomerSpendHistoryModel> Reader(List<CustomerSpendHistoryEntity> e_lst)
    {
        var m_spend_lst = new List<CustomerSpendHistoryModel>();
        if (e_lst == null)
        {
            return m_spend_lst;
        }

        foreach (var e in e_lst)
        {
            m_spend_lst.Add(Reader(e));
        }
        _customerSpendHistoryItemizedService.Assign(m_spend_lst);
        return m_spend_lst;
    }
    
    public List<CustomerSpendHistoryModel> Read(CustomerPurchaseHistoryModel pur, bool all = false, bool is_delete = false)
    {
        var spend_lst = all ? _customerSpendHistoryRepo.Select(x => x.customer_purchase_id == pur.id) : _customerSpendHistoryRepo.Select(x => x.customer_purchase_id == pur.id && x.is_delete == is_delete);
        return Reader(spend_lst);
    }
    
    public List<CustomerSpendHistoryModel> Read(Invoice invoice, bool all = false, bool is_delete = false)
    {
        var spend_lst = all ? _customerSpendHistoryRepo.Select(x => x.invoice_id == invoice.id) : _customerSpendHistoryRepo.Select(x => x.invoice_id == invoice.id && x.is_delete == is_delete);
        return Reader(spend_lst);
    }

    public void Process(Invoice invoice)
    {
        if (invoice.customer_spend != null && invoice.customer_spend.Count > 0)
        {
            var customer_purchase_id_arr = invoice.customer_spend.Select(x => x.customer_purchase_id).ToArray();

            foreach (var customer_purchase_id in customer_purchase_id_arr)
            {
                var spend = new CustomerSpendHistoryModel(invoice, customer_purchase_id);

                // Each spend gets only the invoice's customer_spend entries for its own purchase
                // id. Create must run before the itemized Save so that Repair can stamp the rows
                // with the new spend id.
                spend.customer_spend_itemized = invoice.customer_spend.Where(x => x.customer_purchase_id == customer_purchase_id).ToList();
                Create(spend);
                _customerSpendHistoryItemizedService.Save(spend);
            }
        }
    }
    
    public void Void(Invoice invoice)
    {
        var history_lst = Read(invoice);
        foreach (var history in history_lst)
        {
            Delete(history);
        }
    }

    public int Create(CustomerSpendHistoryModel model)
    {
        // Clearing the id hands the model to the repository with id 0. The id read back after Save
        // is what the itemized rows are then linked to.
        model.id = 0;
        _customerSpendHistoryRepo.Save(model);
        return model.id;
    }
    
    public void Repair(Invoice invoice)
    {
        if (invoice.customer_spend != null && invoice.customer_spend.Count > 0)
        {
            foreach (var itm in invoice.customer_spend)
            {
                // Resets the id and deletion flag of every spend entry on the invoice, so the
                // entries reach the next save with id 0 and not marked deleted.
                itm.id = 0;
                itm.is_delete = false;
            }
        }
    }
    
    public int Delete(CustomerSpendHistoryModel model)
    {
        _customerSpendHistoryRepo.Delete(model.id);
        _customerSpendHistoryItemizedService.Delete(model);
        return model.id;
    }
}
