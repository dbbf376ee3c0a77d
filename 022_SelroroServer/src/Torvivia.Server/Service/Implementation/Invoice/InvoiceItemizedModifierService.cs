/*
 * Loads, compares, repairs and persists the modifier rows attached to invoice itemized lines and
 * combo itemized lines. Reads go through the repo filtered by parent id and soft-delete flag. They
 * are then mapped to models and joined in memory against the full item-modifier catalog from
 * ItemModifierService. On edit, Compare marks each modifier Added, Modified, Unchanged or Deleted
 * by matching ids between the stored and incoming lists, and it sets the parent's state too. Save
 * then writes rows, and Delete removes only the rows marked Deleted, so Compare must run before
 * Delete for any removals to happen.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Product.Item;
using System.Linq.Expressions;

namespace Selroro.Server.Service.Implementation.Invoice;

public partial class InvoiceItemizedModifierService
{
    /// <summary>
    /// Repo for the modifier rows themselves; the item-modifier service below supplies the catalog
    /// entries they point to by item_modifier_id.
    /// </summary>
    private readonly InvoiceItemizedModifierRepo _invoiceItemizedModifierRepo;
    private readonly ItemModifierService _itemModifierService;

    public InvoiceItemizedModifierService(InvoiceItemizedModifierRepo invoiceItemizedModifierRepo, ItemModifierService itemModifierService)
    {
        this._invoiceItemizedModifierRepo = invoiceItemizedModifierRepo;
        _itemModifierService = itemModifierService;
    }

    /// <summary>
    /// A null or empty list is a no-op. New rows (id 0) get created_at and existing rows get
    /// updated_at, both in local time, before each row is handed to the repo one at a time.
    /// </summary>
    public void Save(List<InvoiceItemizedModifierModel> list)
    {
        if (list != null && list.Count > 0)
        {
            foreach (InvoiceItemizedModifierModel m in list)
            {
                if (m.id == 0)
                {
                    m.created_at = DateTime.Now;
                }
                else
                {
                    m.updated_at = DateTime.Now;
                }
                _invoiceItemizedModifierRepo.Save(m);
            }
        }
    }

    public void Assign(InvoiceItemizedModel itemized)
    {
        // Uses the default filter (all = false, is_delete = false), so only rows not soft-deleted
        // are attached.
        var itemized_modifier_lst = Read(itemized);
        itemized.invoice_itemized_modifier = itemized_modifier_lst;
    }

    /// <summary>
    /// Looks up by the combo row's id against invoice_combo_itemized_id, not invoice_itemized_id.
    /// </summary>
    public void Assign(InvoiceComboItemizedModel cb_itemized)
    {
        var itemized_modifier_lst = Read(cb_itemized.id);
        cb_itemized.invoice_itemized_modifier = itemized_modifier_lst;
    }

    public void Assign(List<InvoiceComboItemizedModel> cb_itemized_lst)
    {
        if (cb_itemized_lst == null || cb_itemized_lst.Count < 1)
        {
            return;
        }
        // Fetches modifiers for every combo row in one call, then distributes them by
        // invoice_combo_itemized_id instead of querying per row.
        var modifiers = this.Read(cb_itemized_lst, false, false);
        foreach (var itemized in cb_itemized_lst)
        {
            var exist = modifiers.Any(x => x.invoice_combo_itemized_id == itemized.id);
            // Rows with no matching modifiers keep whatever list they already had; it is not
            // cleared or replaced with an empty list.
            if (exist)
            {
                itemized.invoice_itemized_modifier = modifiers.Where(x => x.invoice_combo_itemized_id == itemized.id).ToList();
            }
        }
    }

    public void Assign(List<InvoiceItemizedModel> itemized_lst, bool all = false, bool is_delete = false)
    {
        if (itemized_lst == null || itemized_lst.Count < 1)
        {
            return;
        }
        // One batched read for all rows, grouped in memory by invoice_itemized_id; the all and
        // is_delete flags are passed through unchanged.
        var modifiers = Read(itemized_lst, all , is_delete);
        foreach (var itemized in itemized_lst)
        {
            var exist = modifiers.Any(x => x.invoice_itemized_id == itemized.id);
            if (exist)
            {
                itemized.invoice_itemized_modifier = modifiers.Where(x => x.invoice_itemized_id == itemized.id).ToList();
            }
        }
    }

    public List<InvoiceItemizedModifierModel> Read(InvoiceItemizedModel itemized, bool all = false, bool is_delete = false)
    {
        // With all = true the soft-delete flag is ignored; otherwise it must equal is_delete
        // exactly, so is_delete = true returns only soft-deleted rows.
        var e = all
            ? _invoiceItemizedModifierRepo.Select(x => x.invoice_itemized_id == itemized.id, false)
            : _invoiceItemizedModifierRepo.Select(x => x.invoice_itemized_id == itemized.id && x.is_delete == is_delete, false);

        List<InvoiceItemizedModifierModel> modifier_lst = Reader(e);

        return modifier_lst;
    }

    public List<InvoiceItemizedModifierModel> Read(int itemizedId, bool all = false, bool is_delete = false)
    {
        // Same filtering as the overload above, but the id is matched against
        // invoice_combo_itemized_id.
        var e = all
            ? _invoiceItemizedModifierRepo.Select(x => x.invoice_combo_itemized_id == itemizedId, false)
            : _invoiceItemizedModifierRepo.Select(x => x.invoice_combo_itemized_id == itemizedId && x.is_delete == is_delete, false);

        List<InvoiceItemizedModifierModel> modifier_lst = Reader(e);

        return modifier_lst;
    }

    private InvoiceItemizedModifierModel Reader(InvoiceItemizedModifierEntity e, bool read_once = true)
    {
        // Copies the entity's shared properties into a new model; the catalog modifier is fetched
        // one by one only when read_once is true.
        InvoiceItemizedModifierModel res = new InvoiceItemizedModifierModel();
        res.InitInhertedProperties(e);
        if (read_once)
        {
            res.item_modifier = _itemModifierService.Read(res.item_modifier_id);
        }
        return res;
    }

    private List<InvoiceItemizedModifierModel> Reader(List<InvoiceItemizedModifierEntity> e_lst)
    {
        List<InvoiceItemizedModifierModel> m_lst = new List<InvoiceItemizedModifierModel>();
        // Loads the whole modifier catalog once and joins it in memory. This avoids one lookup per
        // row that Reader(e, true) would do.
        List<ItemModifierModel> all_modifiers = _itemModifierService.Read(true, false).modifier;
        foreach (var e in e_lst)
        {
            var m = Reader(e, false);
            // An item_modifier_id of 0, or one absent from the catalog, leaves item_modifier
            // unset, but the row is still returned.
            if (m.item_modifier_id != 0 && all_modifiers.Any(x => x.id == m.item_modifier_id))
            {
                m.item_modifier = all_modifiers.First(x => x.id == m.item_modifier_id);
            }
            m_lst.Add(m);
        }
        return m_lst;
    }

    public void Compare(InvoiceItemizedModel db_itemized, InvoiceItemizedModel itemized)
    {
        bool is_same = true;
        int count = 0;
        // db_itemized.invoice_itemized_modifier is read without a null check, so the stored side
        // must have a list, even an empty one.
        if (db_itemized.invoice_itemized_modifier.Count > 0)
        {
            foreach (var db_modifier in db_itemized.invoice_itemized_modifier)
            {
                if (itemized.invoice_itemized_modifier != null && itemized.invoice_itemized_modifier.Any(x => x.id == db_modifier.id))
                {
                    var modifier = itemized.invoice_itemized_modifier.FirstOrDefault(x => x.id == db_modifier.id);
                    // Only a change of item_modifier_id counts as a modification; other fields on
                    // a matched modifier are not compared.
                    bool is_item_id_changed = modifier.item_modifier_id != db_modifier.item_modifier_id;
                    if (is_item_id_changed)
                    {
                        modifier.state = ObjectState.Modified;
                        is_same = false;
                    }
                    else
                    {
                        modifier.state = ObjectState.Unchanged;
                    }
                }
                else
                {
                    // A stored modifier missing from the incoming list is kept in the output
                    // marked Deleted, so Delete can later find it there.
                    db_modifier.state = ObjectState.Deleted;
                    var res = new List<InvoiceItemizedModifierModel>();
                    if (itemized.invoice_itemized_modifier != null && itemized.invoice_itemized_modifier.Count > 0)
                    {
                        res = itemized.invoice_itemized_modifier.ToList();
                        // Reinserting at count, the stored index, keeps stored order. For example,
                        // stored [A(5), B(6)] and incoming [B] gives [A Deleted, B] after index 0;
                        // B then matches and becomes Unchanged.
                        res.Insert(count, db_modifier);
                    }
                    else
                    {
                        itemized.invoice_itemized_modifier = new List<InvoiceItemizedModifierModel>();
                        res.Add(db_modifier);
                    }
                    itemized.invoice_itemized_modifier = res;
                    is_same = false;
                }
                count++;
            }
        }
        if (itemized.invoice_itemized_modifier != null)
        {
            foreach (var modifier in itemized.invoice_itemized_modifier)
            {
                // Any incoming id not found in the stored list, including every new row with id 0,
                // is marked Added. Reinserted deleted rows come from the stored list, so they
                // always match and are not re-marked.
                if (!db_itemized.invoice_itemized_modifier.Any(x => x.id == modifier.id))
                {
                    modifier.state = ObjectState.Added;
                    is_same = false;
                }
            }
        }
        // The parent's state is set only when either side has modifiers; with both lists empty,
        // itemized.state is left as the caller set it.
        if ((db_itemized.invoice_itemized_modifier != null && db_itemized.invoice_itemized_modifier.Count > 0)
            || (itemized.invoice_itemized_modifier != null && itemized.invoice_itemized_modifier.Count > 0))
        {
            if (is_same)
            {
                itemized.state = ObjectState.Unchanged;
                return;
            }
            itemized.state = ObjectState.Modified;
        }
    }

    public void Compare(InvoiceComboItemizedModel combo_itemized_db, InvoiceComboItemizedModel combo_itemized)
    {
        bool is_same = true;
        int count = 0;
        // Mirrors the itemized overload above. When both lists are empty, the combo row is
        // explicitly set to Unchanged instead of being left alone.
        if (combo_itemized_db?.invoice_itemized_modifier?.Count > 0)
        {
            foreach (var modifier_db in combo_itemized_db.invoice_itemized_modifier)
            {
                if (combo_itemized.invoice_itemized_modifier != null
                    && combo_itemized.invoice_itemized_modifier.Any(x => x.id == modifier_db.id))
                {
                    var modifier = combo_itemized.invoice_itemized_modifier.FirstOrDefault(x => x.id == modifier_db.id);
                    bool is_item_id_changed = modifier.item_modifier_id != modifier_db.item_modifier_id;
                    if (is_item_id_changed)
                    {
                        modifier.state = ObjectState.Modified;
                        is_same = false;
                    }
                    else
                    {
                        modifier.state = ObjectState.Unchanged;
                    }
                }
                else
                {
                    modifier_db.state = ObjectState.Deleted;
                    var res = new List<InvoiceItemizedModifierModel>();
                    if (combo_itemized.invoice_itemized_modifier != null && combo_itemized.invoice_itemized_modifier.Count > 0)
                    {
                        res = combo_itemized.invoice_itemized_modifier.ToList();
                        res.Insert(count, modifier_db);
                    }
                    else
                    {
                        combo_itemized.invoice_itemized_modifier = new List<InvoiceItemizedModifierModel>();
                        res.Add(modifier_db);
                    }
                    combo_itemized.invoice_itemized_modifier = res;
                    is_same = false;
                }
                count++;
            }
        }
        if (combo_itemized.invoice_itemized_modifier != null)
        {
            foreach (var modifier in combo_itemized.invoice_itemized_modifier)
            {
                if (!combo_itemized_db.invoice_itemized_modifier.Any(x => x.id == modifier.id))
                {
                    modifier.state = ObjectState.Added;
                    is_same = false;
                }
            }
        }
        if ((combo_itemized_db.invoice_itemized_modifier != null && combo_itemized_db.invoice_itemized_modifier.Count > 0)
            || (combo_itemized.invoice_itemized_modifier != null && combo_itemized.invoice_itemized_modifier.Count > 0))
        {
            if (is_same)
            {
                combo_itemized.state = ObjectState.Unchanged;
                return;
            }
            combo_itemized.state = ObjectState.Modified;
            return;
        }
        combo_itemized.state = ObjectState.Unchanged;
    }

    /// <summary>
    /// Stamps one state on the row and on each of its modifiers, for when the whole row is added or
    /// deleted and no per-modifier diff is needed.
    /// </summary>
    public void Compare(InvoiceItemizedModel itemized, ObjectState code)
    {
        itemized.state = code;
        if (itemized.invoice_itemized_modifier != null && itemized.invoice_itemized_modifier.Count > 0)
        {
            foreach (var modifier in itemized.invoice_itemized_modifier)
            {
                modifier.state = code;
            }
        }
    }

    public void Compare(InvoiceComboItemizedModel combo_itemized, ObjectState code)
    {
        combo_itemized.state = code;
        if (combo_itemized.invoice_itemized_modifier != null && combo_itemized.invoice_itemized_modifier.Count > 0)
        {
            foreach (var modifier in combo_itemized.invoice_itemized_modifier)
            {
                modifier.state = code;
            }
        }
    }

    /// <summary>
    /// Appends only new incoming modifiers (id 0) to a copy of the stored list; incoming ones with
    /// an existing id are ignored. If either list is empty, itemized_db is left unchanged.
    /// </summary>
    public void Merge(InvoiceItemizedModel itemized_db, InvoiceItemizedModel itemized)
    {
        if (itemized_db.invoice_itemized_modifier != null && itemized_db.invoice_itemized_modifier.Count > 0)
        {
            List<InvoiceItemizedModifierModel> res = itemized_db.invoice_itemized_modifier.ToList();
            if (itemized.invoice_itemized_modifier != null && itemized.invoice_itemized_modifier.Count > 0)
            {
                foreach (var modifier in itemized.invoice_itemized_modifier)
                {
                    if (modifier.id == 0)
                    {
                        res.Add(modifier);
                    }
                }
                itemized_db.invoice_itemized_modifier = res;
            }
        }
    }

    /// <summary>
    /// Zeroing every id makes the modifiers look new, so Save stamps created_at for them and
    /// Compare marks them Added.
    /// </summary>
    public void StripeId(InvoiceItemizedModel itemized)
    {
        if (itemized.invoice_itemized_modifier == null)
        {
            return;
        }
        foreach (var modifier in itemized.invoice_itemized_modifier)
        {
            modifier.id = 0;
        }
    }

    public void StripeId(InvoiceComboItemizedModel itemized)
    {
        if (itemized.invoice_itemized_modifier == null)
        {
            return;
        }
        foreach (var modifier in itemized.invoice_itemized_modifier)
        {
            modifier.id = 0;
        }
    }

    public void Repair(InvoiceItemizedModel itemized)
    {
        if (itemized.invoice_itemized_modifier == null || itemized.invoice_itemized_modifier.Count < 0)
        {
            return;
        }
        foreach (var modifier in itemized.invoice_itemized_modifier)
        {
            // The parent link is overwritten only when the parent already has an id; for an
            // unsaved parent (id 0) the existing link value stays.
            if (itemized.id != 0)
            {
                modifier.invoice_itemized_id = itemized.id;
            }
            // Each modifier's catalog entry is re-read, or replaced by a blank model when Exist
            // reports it missing.
            modifier.item_modifier = !_itemModifierService.Exist(modifier.item_modifier_id, true) ? modifier.item_modifier = new ItemModifierModel() : _itemModifierService.Read(modifier.item_modifier_id);
        }
        // Drops every modifier whose resolved catalog entry has id 0, which removes those given
        // the blank model when its id keeps the int default of zero.
        itemized.invoice_itemized_modifier = itemized.invoice_itemized_modifier.Where(x => x.item_modifier.id != 0).ToList();
    }

    public void Repair(InvoiceComboItemizedModel itemized)
    {
        if (itemized.invoice_itemized_modifier == null || itemized.invoice_itemized_modifier.Count < 0)
        {
            return;
        }
        foreach (var modifier in itemized.invoice_itemized_modifier)
        {
            if (itemized.id != 0)
            {
                // Same as the itemized Repair, but it writes the combo parent link,
                // invoice_combo_itemized_id.
                modifier.invoice_combo_itemized_id = itemized.id;
            }
            modifier.item_modifier = !_itemModifierService.Exist(modifier.item_modifier_id, true) ? modifier.item_modifier = new ItemModifierModel() : _itemModifierService.Read(modifier.item_modifier_id);
        }
        itemized.invoice_itemized_modifier = itemized.invoice_itemized_modifier.Where(x => x.item_modifier.id != 0).ToList();
    }

    public void Delete(List<InvoiceItemizedModifierModel> list)
    {
        if (list != null && list.Count > 0)
        {
            foreach (InvoiceItemizedModifierModel m in list)
            {
                // Only rows that Compare marked Deleted are removed; rows in any other state in
                // the same list are skipped.
                if (m.state == ObjectState.Deleted)
                {
                    _invoiceItemizedModifierRepo.Delete(m.id, false, DateTime.Now);
                }
            }
        }
    }

    /// <summary>
    /// Returns true if any itemized row on the line has at least one modifier. The loop does not
    /// stop early, and line.invoice_itemized must not be null.
    /// </summary>
    public bool IsModifierAvailable(InvoiceLine line)
    {
        bool has_modifier = false;
        foreach (var itemized in line.invoice_itemized)
        {
            if (itemized.invoice_itemized_modifier != null && itemized.invoice_itemized_modifier.Count > 0)
            {
                has_modifier = true;
            }
        }

        return has_modifier;
    }

    public void Seperate(InvoiceItemizedModel itemized)
    {
        if (itemized.invoice_itemized_modifier == null || itemized.invoice_itemized_modifier.Count < 1)
        {
            return;
        }
    }
}
