/*
 * Records package sales as customer purchase history, so that a customer's package contents can
 * later be looked up and drawn down. Process writes one history row for each invoice that has a
 * customer and at least one package line. It then expands every package into itemized rows, merged
 * by item. Read and GetAvailableItemizedByCustomerId rebuild models from stored rows and rely on
 * the itemized service's Assign to attach their itemized lists. Void reverses an invoice by
 * deleting each of its histories together with their itemized rows.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Customer;
using Invoice = Selroro.Server.Domain.Entities.Invoice;

public class CustomerPurchaseHistoryService
{
    private readonly CustomerPurchaseHistoryRepo _customerPurchaseHistoryRepo;
    private readonly CustomerPurchaseHistoryItemizedService _customerPurchaseHistoryItemizedService;

    public CustomerPurchaseHistoryService(CustomerPurchaseHistoryRepo customerPurchaseHistoryRepo, CustomerPurchaseHistoryItemizedService customerPurchaseHistoryItemizedService)
    {
        _customerPurchaseHistoryRepo = customerPurchaseHistoryRepo;
        _customerPurchaseHistoryItemizedService = customerPurchaseHistoryItemizedService;
    }

    /// <summary>
    /// Loads the customer's non-deleted histories and attaches itemized rows to each. It then
    /// flattens them and keeps only rows whose available_quantity is above zero, so fully used
    /// items drop out of the result.
    /// </summary>
    public List<CustomerPurchaseHistoryItemizedModel> GetAvailableItemizedByCustomerId(int customerId)
    {
        var histories = _customerPurchaseHistoryRepo.Select(x => x.customer_id == customerId && !x.is_delete);
        var m_histories = new List<CustomerPurchaseHistoryModel>();
        foreach (var history in histories)
        {
            var m_history = new CustomerPurchaseHistoryModel();
            m_history.InitInhertedProperties(history);
            _customerPurchaseHistoryItemizedService.Assign(m_history);
            m_histories.Add(m_history);
        }

        return m_histories.SelectMany(x => x.customer_purchase_itemized).Where(x => x.available_quantity > 0).ToList();
    }
    
    public List<CustomerPurchaseHistoryModel> Read(Invoice invoice)
    {
        var history_lst = _customerPurchaseHistoryRepo.Read(invoice);
        var m_history_lst = new List<CustomerPurchaseHistoryModel>();
        foreach (var history in history_lst)
        {
            var m_history = new CustomerPurchaseHistoryModel();
            m_history.InitInhertedProperties(history);
            _customerPurchaseHistoryItemizedService.Assign(m_history);
            m_history_lst.Add(m_history);
        }

        return m_history_lst;
    }
    
    public void Process(Invoice invoice)
    {
        var itemizedList = new List<CustomerPurchaseHistoryItemizedModel>();
        // Invoices with customer_id 0 get no history, and neither do invoices without any package
        // line.
        if (invoice.customer_id == 0)
        {
            return;
        }

        if (!invoice.invoice_line.Any(x => x.item.type == ItemType.Package))
        {
            return;
        }

        var history = new CustomerPurchaseHistoryModel(invoice);
        Create(history);
        // Create reads the id back from the model after saving. An id still at 0 leaves no parent
        // to link itemized rows to, so nothing more is written.
        if (history.id == 0)
        {
            return;
        }

        foreach (var line in invoice.invoice_line)
        {
            if (line.item.type != ItemType.Package)
            {
                continue;
            }

            var package_items = line.item.package.package_item.ToList();
            foreach (var package_item in package_items)
            {
                var m_itemized = new CustomerPurchaseHistoryItemizedModel(history.id, line, package_item);

                // Items repeated across packages or lines are merged by item_id. If two package
                // lines both hold item 7, with quantities 2 and 3, one itemized row with quantity
                // 5 is saved.
                if (itemizedList.Any(x => x.item_id == m_itemized.item_id))
                {
                    var model = itemizedList.FirstOrDefault(x => x.item_id == m_itemized.item_id);
                    model.quantity += m_itemized.quantity;
                }
                else
                {
                    itemizedList.Add(m_itemized);
                }
            }
        }

        if (itemizedList.Count > 0)
        {
            _customerPurchaseHistoryItemizedService.Save(itemizedList);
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

    public int Create(CustomerPurchaseHistoryModel model)
    {
        _customerPurchaseHistoryRepo.Save(model);
        return model.id;
    }
    
    /// <summary>
    /// Removes the history row by id, then hands the model to the itemized service so its itemized
    /// rows go too.
    /// </summary>
    private int Delete(CustomerPurchaseHistoryModel m)
    {
        _customerPurchaseHistoryRepo.Delete(m.id);
        _customerPurchaseHistoryItemizedService.Delete(m);
        return m.id;
    }
}
