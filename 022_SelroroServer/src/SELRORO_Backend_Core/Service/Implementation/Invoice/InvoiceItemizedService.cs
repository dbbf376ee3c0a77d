/*
 * Reads, compares, merges, normalizes, saves and deletes the itemized entries attached to invoice
 * lines. Entries come from the repository as entities, are turned into models, and then get their
 * modifiers and users from the two child services. Those same child services are called with
 * nearly every compare, repair, save, delete and strip step, so an entry and its children move
 * through states together. Compare diffs a database copy of a line against an incoming one and
 * marks entries and the line with ObjectState values, which Delete then acts on. Repair links
 * entries to their line and resets the line quantity, and Calculate sums entry prices into the
 * line subtotals.
 */
using System.Linq.Expressions;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Interfaces;

namespace Selroro.Server.Service.Implementation.Invoice;

public partial class InvoiceItemizedService
{
    private readonly InvoiceItemizedRepo _invoiceItemizedRepo;

    private readonly InvoiceItemizedModifierService _invoiceItemizedModifierService;
    private readonly InvoiceItemizedUserService _invoiceItemizedUserService;

    public InvoiceItemizedService(InvoiceItemizedRepo invoiceItemizedRepo,
        InvoiceItemizedModifierService invoiceItemizedModifierService,
        InvoiceItemizedUserService invoiceItemizedUserService)
    {
        _invoiceItemizedRepo = invoiceItemizedRepo;

        _invoiceItemizedModifierService = invoiceItemizedModifierService;
        _invoiceItemizedUserService = invoiceItemizedUserService;
    }

    public void Assign(InvoiceLine line)
    {
        // Uses the default flags, so only entries with is_delete false are loaded.
        var read = Read(line);
        line.invoice_itemized = read;
    }

    public void Assign(List<InvoiceLine> inv_ln_list, bool all = false, bool is_delete = false)
    {
        // Returns early on a null list or when every line is a Modifier item, because modifier
        // lines never receive itemized entries.
        if (inv_ln_list == null || inv_ln_list.Count(x => x.item.type != ItemType.Modifier) < 1)
            return;

        // Reads entries for all non-modifier lines in one call, then hands them out by
        // invoice_line_id; a line with no matching entries keeps whatever invoice_itemized it
        // already had.
        var read = Read(inv_ln_list.Where(x => x.item.type != ItemType.Modifier).ToList(), all, is_delete);
        foreach (var ln in inv_ln_list.Where(x => x.item.type != ItemType.Modifier))
            if (read.Any(x => x.invoice_line_id == ln.id))
                ln.invoice_itemized = read.Where(x => x.invoice_line_id == ln.id).ToList();
    }

    public List<InvoiceItemizedModel> Read(InvoiceLine inv_ln, bool all = false, bool is_delete = false)
    {
        // When all is true the is_delete filter is dropped, so both deleted and active entries
        // come back.
        var list = all
            ? _invoiceItemizedRepo.Select(x => x.invoice_line_id == inv_ln.id, false)
            : _invoiceItemizedRepo.Select(x => x.invoice_line_id == inv_ln.id && x.is_delete == is_delete, false);
        return Reader(list, all, is_delete);
    }

    public List<InvoiceItemizedModel> Read(string ids, bool all = false, bool is_delete = false)
    {
        // The line ids arrive as one string and are matched on the invoice_line_id column; users
        // are assigned before modifiers here, the reverse of the order in Reader.
        var list = _invoiceItemizedRepo.Read("invoice_line_id", ids, all, is_delete);
        var model = new List<InvoiceItemizedModel>();
        foreach (var i in list)
        {
            var m = new InvoiceItemizedModel();
            m.InitInhertedProperties(i);
            model.Add(m);
        }

        _invoiceItemizedUserService.Assign(model);
        _invoiceItemizedModifierService.Assign(model);

        return model;
    }

    /// <summary>
    /// With read_once true, each entity's modifiers and users are assigned right away; pass false
    /// to convert without touching the child services.
    /// </summary>
    public InvoiceItemizedModel Reader(InvoiceItemizedEntity e, bool read_once = true)
    {
        var m = new InvoiceItemizedModel();
        m.InitInhertedProperties(e);

        if (read_once)
        {
            _invoiceItemizedModifierService.Assign(m);
            _invoiceItemizedUserService.Assign(m);
        }

        return m;
    }

    public List<InvoiceItemizedModel> Reader(List<InvoiceItemizedEntity> e_lst, bool all = false,
        bool is_delete = false)
    {
        var list = new List<InvoiceItemizedModel>();
        foreach (var entity in e_lst)
        {
            // Reader is called with read_once left true, so each entry's children are assigned
            // here and the list-level Assign calls below then run over the whole list as well.
            var entity_model = Reader(entity);
            list.Add(entity_model);
        }
        _invoiceItemizedModifierService.Assign(list, all, is_delete);
        _invoiceItemizedUserService.Assign(list, all, is_delete);

        return list;
    }

    /// <summary>
    /// Walks the database entries in order and tracks the current position in code, while added
    /// records whether any entry was added, deleted or modified.
    /// </summary>
    public void Compare(InvoiceLine db_line, InvoiceLine line)
    {
        var added = false;
        var code = 0;
        foreach (var db_itm in db_line.invoice_itemized)
        {
            if (line.invoice_itemized.Any(x => x.id == db_itm.id))
            {
                var itm = line.invoice_itemized.FirstOrDefault(x => x.id == db_itm.id);
                // The entry is reset to Unchanged before the child Compare calls, so the Modified
                // check below reflects only what those calls set; the entry's own fields are not
                // compared here.
                itm.state = ObjectState.Unchanged;
                _invoiceItemizedModifierService.Compare(db_itm, itm);
                _invoiceItemizedUserService.Compare(db_itm, itm);
                if (itm.state == ObjectState.Modified) added = true;
            }
            else
            {
                // A missing entry is marked Deleted and put back into the incoming list at its
                // database position so that Delete can find it later. For example, database
                // [A,B,C] against incoming [A,C] gives B at code 1, and the list becomes
                // [A,B(Deleted),C].
                db_itm.state = ObjectState.Deleted;
                var list = new List<InvoiceItemizedModel>();
                _invoiceItemizedModifierService.Compare(db_itm, ObjectState.Deleted);
                _invoiceItemizedUserService.Compare(db_itm, ObjectState.Deleted);

                if (line.invoice_itemized != null && line.invoice_itemized.Count > 0)
                {
                    list = line.invoice_itemized.ToList();
                    list.Insert(code, db_itm);
                }
                else
                {
                    list.Add(db_itm);
                }

                line.invoice_itemized = list;
                added = true;
            }

            code++;
        }

        // A second pass marks as Added every incoming entry whose id is absent from the database
        // copy, including new entries with id 0. Entries reinserted above carry database ids, so
        // they are skipped here.
        foreach (var itm in line.invoice_itemized)
            if (!db_line.invoice_itemized.Any(x => x.id == itm.id))
            {
                itm.state = ObjectState.Added;
                _invoiceItemizedModifierService.Compare(itm, ObjectState.Added);
                _invoiceItemizedUserService.Compare(itm, ObjectState.Added);

                added = true;
            }

        if (added)
        {
            // The line quantity becomes the absolute difference between the two quantities:
            // database 2 and incoming 5 gives 3, and database 5 and incoming 2 also gives 3.
            if (line.quantity == db_line.quantity)
            {
                line.state = ObjectState.Modified;
            }
            else if (line.quantity > db_line.quantity)
            {
                line.quantity -= db_line.quantity;
                line.state = ObjectState.Modified;
            }
            else if (line.quantity < db_line.quantity)
            {
                line.quantity = db_line.quantity - line.quantity;
                line.state = ObjectState.Modified;
            }
            else
            {
                line.state = ObjectState.Modified;
            }
        }
        else
        {
            // With no entry added, deleted or modified, the line is marked Unchanged whatever its
            // other fields hold.
            line.state = ObjectState.Unchanged;
        }
    }

    /// <summary>
    /// Applies one state to the line, to each of its entries and to their children, for example
    /// Deleted for a whole line.
    /// </summary>
    public void Compare(InvoiceLine line, ObjectState code)
    {
        line.state = code;
        foreach (var itm in line.invoice_itemized)
        {
            itm.state = code;
            _invoiceItemizedModifierService.Compare(itm, code);
            _invoiceItemizedUserService.Compare(itm, code);
        }
    }

    /// <summary>
    /// Appends only the incoming entries with id 0 to the database line's list. The database line
    /// receives a new list object only when at least one such entry exists.
    /// </summary>
    public void Merge(InvoiceLine line_db, InvoiceLine line)
    {
        var list = line_db.invoice_itemized.ToList();
        if (line.invoice_itemized == null || line.invoice_itemized.Count < 1)
            return;
        var count = line.invoice_itemized.Count(x => x.id == 0);
        if (count <= 0)
            return;

        foreach (var itm in line.invoice_itemized.Where(x => x.id == 0))
            list.Add(itm);
        line_db.invoice_itemized = list;
    }

    /// <summary>
    /// New entries (id 0) are not added to an existing line; they go onto a fresh copy of the line
    /// that is appended to the invoice's lines.
    /// </summary>
    public void Merge(Domain.Entities.Invoice invoice_db, InvoiceLine line)
    {
        if (line.invoice_itemized != null && line.invoice_itemized.Count > 0)
        {
            var m_list = new List<InvoiceItemizedModel>();
            foreach (var itm in line.invoice_itemized)
                if (itm.id == 0)
                    m_list.Add(itm);

            if (m_list.Count <= 0) return;
            if (line.uom_type == UomType.Amount)
            {
                var n_line = new InvoiceLine(line);
                n_line.invoice_itemized = m_list;
                // Repair sets the copy's quantity from its entries: the entry count for non-weight
                // lines, or 1 for weight lines.
                Repair(n_line);
                var lines = invoice_db.invoice_line.ToList();
                lines.Add(n_line);
                invoice_db.invoice_line = lines;
            }
            else
            {
                // For non-amount lines, weight is set explicitly on the copy after the copy
                // constructor runs.
                var n_line = new InvoiceLine(line)
                {
                    weight = line.weight
                };
                n_line.invoice_itemized = m_list;
                Repair(n_line);
                var lines = invoice_db.invoice_line.ToList();
                lines.Add(n_line);
                invoice_db.invoice_line = lines;
            }
        }
    }

    public void Save(List<InvoiceItemizedModel> list)
    {
        var code = 0;
        if (list != null && list.Count > 0)
            foreach (var i in list)
            {
                // A new entry (id 0) gets created_at and an existing one gets updated_at, both in
                // local time.
                if (i.id == 0) i.created_at = DateTime.Now;
                else i.updated_at = DateTime.Now;

                _invoiceItemizedRepo.Save(i);

                // The children are repaired after the repository Save of the entry and before the
                // children themselves are saved.
                _invoiceItemizedModifierService.Repair(i);
                _invoiceItemizedUserService.Repair(i);

                _invoiceItemizedModifierService.Save(i.invoice_itemized_modifier.ToList());
                _invoiceItemizedUserService.Save(i.invoice_itemized_user.ToList());
            }
    }

    public void Repair(InvoiceLine line)
    {
        if (line.invoice_itemized == null || line.invoice_itemized.Count <= 0)
            return;

        // For non-weight lines the quantity equals the number of entries, so three entries give
        // quantity 3.
        if (line.uom_type != UomType.Weight)
        {
            var code = 0;
            foreach (var itm in line.invoice_itemized)
            {
                _invoiceItemizedModifierService.Repair(itm);
                _invoiceItemizedUserService.Repair(itm);

                // Each entry is linked to the line's id, and a remark that is not empty is
                // trimmed.
                itm.invoice_line_id = line.id;
                if (!string.IsNullOrEmpty(itm?.remark)) itm.remark = itm.remark?.Trim();

                code++;
            }

            line.quantity = code;
        }
        else
        {
            foreach (var itm in line.invoice_itemized)
            {
                itm.invoice_line_id = line.id;
                _invoiceItemizedModifierService.Repair(itm);
                _invoiceItemizedUserService.Repair(itm);
                if (!string.IsNullOrEmpty(itm?.remark)) itm.remark = itm.remark?.Trim();
            }

            // A weight line always ends with quantity 1, whatever the number of entries.
            line.quantity = decimal.One;
        }
    }

    public void Pending(InvoiceLine line)
    {
        if (line.invoice_itemized == null || line.invoice_itemized.Count <= 0)
            return;

        // Flags every entry as pending; a null or empty list is left alone.
        foreach (var itm in line.invoice_itemized) itm.pending = true;
    }

    public void Delete(List<InvoiceItemizedModel> list)
    {
        if (list != null)
            foreach (var itm in list)
            {
                // Deleted entries are removed through the repository with the current time, and
                // any child modifiers and users they have go to the child Delete methods.
                if (itm.state == ObjectState.Deleted)
                {
                    _invoiceItemizedRepo.Delete(itm.id, false, DateTime.Now);
                    if (itm.invoice_itemized_modifier != null && itm.invoice_itemized_modifier.Count > 0)
                        _invoiceItemizedModifierService.Delete(itm.invoice_itemized_modifier.ToList());
                    if (itm.invoice_itemized_user != null && itm.invoice_itemized_user.Count > 0)
                        _invoiceItemizedUserService.Delete(itm.invoice_itemized_user.ToList());
                    continue;
                }

                // Modified entries stay in place, but their existing modifiers and users go to the
                // child Delete methods. Added and Unchanged entries are not touched.
                if (itm.state == ObjectState.Modified)
                {
                    if (itm.invoice_itemized_modifier != null && itm.invoice_itemized_modifier.Count > 0)
                        _invoiceItemizedModifierService.Delete(itm.invoice_itemized_modifier.ToList());
                    if (itm.invoice_itemized_user != null && itm.invoice_itemized_user.Count > 0)
                        _invoiceItemizedUserService.Delete(itm.invoice_itemized_user.ToList());
                }
            }
    }

    /// <summary>
    /// Sums the entries' prices into the line. Example: entries at 10 (take-out) and 15, with
    /// prices before discount of 12 and 15, give a subtotal of 25, a subtotal_before_discount of 27
    /// and a subtotal_without_takeout of 15.
    /// </summary>
    public void Calculate(InvoiceLine line)
    {
        var subtotal = 0m;
        var subtotal_before_discount = 0m;
        var subtotal_without_takeout = 0m;
        foreach (var itm in line.invoice_itemized)
        {
            subtotal += itm.actual_price;
            subtotal_before_discount += itm.actual_price_before_discount;
            if (!itm.is_take_out)
                subtotal_without_takeout += itm.actual_price;
        }
        line.subtotal = subtotal;
        line.subtotal_before_discount = subtotal_before_discount;
        line.subtotal_without_takeout = subtotal_without_takeout;

        // Only a percentage discount above zero recomputes discount_amount, as 27 - 25 = 2 in the
        // example above; any other discount leaves discount_amount as it was.
        if (line.discount_calc_type == CalcType.Percentage && line.discount_percent > 0)
        {
            line.discount_amount = line.subtotal_before_discount - line.subtotal;
        }

    }

    /// <summary>
    /// Sets every entry id and its children's ids to 0, so later steps that test for id 0 (Merge,
    /// Seperate, Save) treat them as new.
    /// </summary>
    public void StripId(InvoiceLine line)
    {
        if (line.invoice_itemized == null || line.invoice_itemized.Count < 1)
            return;
        foreach (var itm in line.invoice_itemized)
        {
            itm.id = 0;
            _invoiceItemizedModifierService.StripeId(itm);
            _invoiceItemizedUserService.StripId(itm);
        }
    }

    /// <summary>
    /// Keeps only the entries belonging to customer_id; if none match, the line is left with an
    /// empty list rather than null.
    /// </summary>
    public void Strip(InvoiceLine line, int customer_id)
    {
        if (line.invoice_itemized == null || line.invoice_itemized.Count < 1)
            return;
        var m_list = new List<InvoiceItemizedModel>();
        foreach (var itm in line.invoice_itemized)
            if (itm.customer_id == customer_id)
                m_list.Add(itm);

        line.invoice_itemized = m_list;
    }

    /// <summary>
    /// Combine InvoiceLine with InvoiceItemized.
    /// </summary>
    /// <param name="itemizeds">List of InvoiceItemized Object.</param>
    /// <param name="line">InvoiceLine Object.</param>
    public InvoiceLine Combine(List<InvoiceItemizedModel> itemizeds, InvoiceLine line)
    {
        // The returned copy always has a non-null invoice_itemized list, and that list is a new
        // one rather than the caller's.
        var n_line = new InvoiceLine(line);
        var i_iz_list = new List<InvoiceItemizedModel>();
        n_line.invoice_itemized = i_iz_list;

        if (itemizeds == null || itemizeds.Count < 1)
            return n_line;

        foreach (var iz in itemizeds)
            i_iz_list.Add(iz);

        n_line.invoice_itemized = i_iz_list;
        return n_line;
    }

    /// <summary>
    /// Keeps only unsaved entries (id 0) and drops the persisted ones from the line.
    /// </summary>
    public void Seperate(InvoiceLine line)
    {
        if (line.invoice_itemized == null || line.invoice_itemized.Count < 1)
            return;
        var m_list = new List<InvoiceItemizedModel>();
        foreach (var itm in line.invoice_itemized)
            if (itm.id == 0)
                m_list.Add(itm);

        line.invoice_itemized = m_list;
        return;
    }

    public bool Exist(int id, bool all = false)
    {
        return _invoiceItemizedRepo.Exist(id, all);
    }

    public bool Equal(InvoiceItemizedModel m_source, InvoiceItemizedModel m_target, bool price = false,
        bool state = false, bool remark = false, bool is_print_modifier = false)
    {
        var status = true;
        // The filtering below reassigns lists on the new objects s and t, not on m_source and
        // m_target.
        var s = new InvoiceItemizedModel(m_source);
        var t = new InvoiceItemizedModel(m_target);

        // When is_print_modifier is set, only modifiers whose item_modifier has is_print true take
        // part in the comparison.
        if (is_print_modifier)
        {
            if (t.invoice_itemized_modifier != null)
                t.invoice_itemized_modifier =
                    t.invoice_itemized_modifier.Where(x => x.item_modifier.is_print == true).ToList();
            if (s.invoice_itemized_modifier != null)
                s.invoice_itemized_modifier =
                    s.invoice_itemized_modifier.Where(x => x.item_modifier.is_print == true).ToList();
        }

        // compare through invoice_itemized_modifier
        if (s.invoice_itemized_modifier == null || s.invoice_itemized_modifier.Count < 1)
        {
            // When neither side has modifiers, remark, prices and state are each compared only if
            // their flag is set; a flag that is false always counts as a match.
            if (t.invoice_itemized_modifier == null || t.invoice_itemized_modifier.Count < 1)
                if (s.remark == t.remark || !remark)
                {
                    if (s.actual_price == t.actual_price && s.actual_price_before_discount == t.actual_price_before_discount || !price)
                    {
                        if (s.state == t.state || !state)
                            status = true;
                        else
                            status = false;
                    }
                    else
                    {
                        status = false;
                    }
                }
                else
                    status = false;
            else
                status = false;
        }
        else
        {
            // When the source has modifiers, the target must have the same number, and each source
            // modifier must match a target one on item_modifier_id (and on state, if state is
            // set). Order does not matter, and remark, price and state are not checked in this
            // branch.
            if (t.invoice_itemized_modifier == null || t.invoice_itemized_modifier.Count < 1)
                status = false;
            else if (s.invoice_itemized_modifier.Count != t.invoice_itemized_modifier.Count)
                status = false;
            else
                foreach (var mod_source in s.invoice_itemized_modifier)
                    if (!t.invoice_itemized_modifier.Any(x =>
                            x.item_modifier_id == mod_source.item_modifier_id && (x.state == mod_source.state || !state)))
                    {
                        status = false;
                        break;
                    }
        }

        // compare through item discount
        if ((s.discount_amount > 0 || s.discount_percent > 0 || t.discount_amount > 0 || t.discount_percent > 0))
        {
            bool amountCheck = s.discount_amount == t.discount_amount;
            bool percentCheck = s.discount_percent == t.discount_percent;
            bool calcCheck = s.discount_calc_type == t.discount_calc_type;

            if (!amountCheck || !percentCheck || !calcCheck)
            {
                status = false;
            }
        }

        return status;
    }

    /// <summary>
    /// Returns only the entries whose is_delete is true, as a new list.
    /// </summary>
    public List<InvoiceItemizedModel> Filter(List<InvoiceItemizedModel> list)
    {
        var result = new List<InvoiceItemizedModel>();
        foreach (var itm in list)
            if (itm.is_delete)
                result.Add(itm);
        return result;
    }
}
