/*
 * Loads, diffs, saves and prices the component items of combo invoice lines. Read turns stored
 * entities into models and fills in each component's combo item and modifiers; Assign attaches
 * those lists only to lines whose item is a combo. Compare diffs an incoming line against the
 * stored one and sets an ObjectState on each component, its modifiers and the line. Delete and
 * Save then act on those states and ids. Repair, StripeId, Pending and Merge prepare lines before
 * saving, and Calculate derives the combo line's subtotal and discount from the component prices.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Product.Combo;
using System;
using System.Collections.Generic;
using System.Linq;
using Selroro.Interfaces;

namespace Selroro.Server.Service.Implementation.Invoice
{

    public partial class InvoiceComboItemizedService
    {

        #region Attributes

        private readonly InvoiceComboItemizedRepo _invoiceComboItemizedRepo;
        private readonly ComboItemService _comboItemService;
        private readonly InvoiceItemizedModifierService _invoiceItemizedModifierService;

        #endregion

        #region Constructors

        public InvoiceComboItemizedService(InvoiceComboItemizedRepo invoiceComboItemizedRepo, ComboItemService comboItemService, InvoiceItemizedModifierService invoiceItemizedModifierService)
        {
            _invoiceComboItemizedRepo = invoiceComboItemizedRepo;
            _comboItemService = comboItemService;
            _invoiceItemizedModifierService = invoiceItemizedModifierService;
        }

        #endregion

        #region Operational Funtion

        /// <summary>
        /// Only combo lines are touched. The line's list is always replaced, with an empty list
        /// when no live rows exist, because Read is called with its defaults.
        /// </summary>
        public void Assign(InvoiceLine line)
        {
            if (line.item.type != Domain.Types.ItemType.Combo)
            {
                return;
            }
            List<InvoiceComboItemizedModel> list = Read(line);
            line.invoice_combo_itemized = list;
        }

        public void Assign(List<InvoiceLine> inv_line_list, bool all = false, bool is_delete = false)
        {
            // Returns on a null list or when no line is a combo, so the read below never runs
            // without work to do.
            if (inv_line_list == null || inv_line_list.Count(x => x.item.type == Domain.Types.ItemType.Combo) < 1)
            {
                return;
            }

            List<InvoiceComboItemizedModel> list = Read(inv_line_list, all, is_delete);

            // Rows are matched to lines by invoice_line_id. A combo line with no matching row
            // keeps whatever list it already had.
            foreach (var ln in inv_line_list.Where(x => x.item.type == Domain.Types.ItemType.Combo))
            {
                if (list.Any(x => x.invoice_line_id == ln.id))
                {
                    ln.invoice_combo_itemized = list.Where(x => x.invoice_line_id == ln.id).ToList();
                }
            }
        }

        /// <summary>
        /// With all set, rows are returned whatever their is_delete flag. Otherwise only rows whose
        /// flag equals is_delete are returned, so the defaults give only rows not marked deleted.
        /// </summary>
        public List<InvoiceComboItemizedModel> Read(InvoiceLine inv_ln, bool all = false, bool is_delete = false)
        {
            var list_e = all ? _invoiceComboItemizedRepo.Select(x => x.invoice_line_id == inv_ln.id):_invoiceComboItemizedRepo.Select(x => x.invoice_line_id == inv_ln.id && x.is_delete == is_delete);
            var list = Reader(list_e);
            return list;
        }

        /// <summary>
        /// With read_once left true, each entity's combo item and modifiers are looked up one at a
        /// time. Passing false returns only the copied properties.
        /// </summary>
        private InvoiceComboItemizedModel Reader(InvoiceComboItemizedEntity e, bool read_once = true)
        {
            var m = new InvoiceComboItemizedModel();
            m.InitInhertedProperties(e);

            if (read_once)
            {
                m.combo_item = _comboItemService.Read(m.combo_item_id);
                _invoiceItemizedModifierService.Assign(m);
            }
           
            return m;
        }

        private List<InvoiceComboItemizedModel> Reader(List<InvoiceComboItemizedEntity> list_e)
        {
            var list = new List<InvoiceComboItemizedModel>();

            // Null or empty input gives an empty list, never null, so callers can iterate the
            // result directly.
            if (list_e == null || list_e.Count < 1)
            {
                return list;
            }

            foreach (var e in list_e)
            {
                list.Add(this.Reader(e));
            }

            _comboItemService.Assign(list);
            _invoiceItemizedModifierService.Assign(list);
            return list;
        }

        /// <summary>
        /// Both lines' component lists must be non-null, because the loops and Any calls use them
        /// directly. Example: stored ids [5,7] and incoming [5,9]. Id 5 is compared through its
        /// modifiers. Id 7 is marked Deleted and inserted at index 1 of a copy of the incoming
        /// list, giving [5,7,9]. The second loop marks 9 as Added, and the line ends as Updated.
        /// </summary>
        public void Compare(InvoiceLine db_line, InvoiceLine line)
        {
            bool has_changes = false;
            int count = 0;

            foreach (var combo_itm_db in db_line.invoice_combo_itemized)
            {
                // if current invoice_combo_itemized id exists in source, do compare state change ====================
                if (line.invoice_combo_itemized.Any(x => x.id == combo_itm_db.id))
                {
                    // Any just confirmed that a match exists, so FirstOrDefault returns it here.
                    var combo_item = line.invoice_combo_itemized.FirstOrDefault(x => x.id == combo_itm_db.id);
                    _invoiceItemizedModifierService.Compare(combo_itm_db, combo_item);
                    // A matched component counts as a change only if its state is not Unchanged
                    // after the modifier comparison.
                    if (combo_item.state != ObjectState.Unchanged)
                    {
                        has_changes = true;
                    }
                }
                // else set then as deleted ==============================================
                else
                {
                    combo_itm_db.state = ObjectState.Deleted;
                    List<InvoiceComboItemizedModel> itm_list = new List<InvoiceComboItemizedModel>();
                    _invoiceItemizedModifierService.Compare(combo_itm_db, ObjectState.Deleted);

                    if (line.invoice_combo_itemized != null && line.invoice_combo_itemized.Count > 0)
                    {
                        // Count is this component's position in the stored list, so a deleted
                        // component is put back near where it sat in the stored order.
                        itm_list = line.invoice_combo_itemized.ToList();
                        itm_list.Insert(count, combo_itm_db);
                    }
                    else
                    {
                        itm_list.Add(combo_itm_db);
                    }

                    // The line gets a new list, so Delete can later find the deleted component on
                    // it. This is safe inside the loop because the loop walks the stored list.
                    line.invoice_combo_itemized = itm_list;
                    has_changes = true;
                }

                count++;
            }

            // next verify if source has new items not existed in db record
            foreach (var combo_item in line.invoice_combo_itemized)
            {
                // Deleted components re-inserted above exist in the stored list, so this loop
                // never marks them Added.
                if (!db_line.invoice_combo_itemized.Any(x => x.id == combo_item.id))
                {
                    combo_item.state = ObjectState.Added;
                    _invoiceItemizedModifierService.Compare(combo_item, ObjectState.Added);
                    has_changes = true;
                }
            }

            if (has_changes)
            {
                line.state = ObjectState.Updated;
            }
            else
            {
                line.state = ObjectState.Unchanged;
            }
        }

        /// <summary>
        /// Sets one state on the line, on every component and, through the modifier service, on
        /// their modifiers. The component list must not be null.
        /// </summary>
        public void Compare(InvoiceLine line, ObjectState code)
        {
            line.state = code;
            foreach (var combo_itm in line.invoice_combo_itemized)
            {
                combo_itm.state = code;
                _invoiceItemizedModifierService.Compare(combo_itm, code);
            }
        }
        
        public void Save(List<InvoiceComboItemizedModel> list)
        {
            if (list == null || list.Count < 1)
            {
                return;
            }

            foreach (var ic in list)
            {
                // An id of 0 marks a component that has not been stored yet, so it gets
                // created_at. A stored component gets updated_at instead.
                if (ic.id == 0)
                {
                    ic.created_at = DateTime.Now;
                }
                else
                {
                    ic.updated_at = DateTime.Now;
                }

                _invoiceComboItemizedRepo.Save(ic);
                // The modifiers are repaired against the component just saved, and only then saved
                // themselves.
                _invoiceItemizedModifierService.Repair(ic);

                if (ic.invoice_itemized_modifier != null)
                {
                    _invoiceItemizedModifierService.Save(ic.invoice_itemized_modifier?.ToList());
                }
            }
        }

        public void Create()
        {
            return;
        }

        public void Update()
        {
            return;
        }

        /// <summary>
        /// Components marked Deleted are soft-deleted, with a timestamp, together with all their
        /// modifiers. For Updated components, only the modifier list goes to the modifier service.
        /// Added and Unchanged components are skipped.
        /// </summary>
        public void Delete(List<InvoiceComboItemizedModel> list)
        {
            if (list == null || list.Count < 1)
            {
                return;
            }

            foreach (var ic in list)
            {
                if (ic.state == ObjectState.Deleted)
                {
                    _invoiceComboItemizedRepo.Delete(ic.id, hard_delete: false, datetime_now: DateTime.Now);
                    if (ic.invoice_itemized_modifier != null && ic.invoice_itemized_modifier.Count > 0)
                    {
                        _invoiceItemizedModifierService.Delete(ic.invoice_itemized_modifier.ToList());
                    }
                }
                else if (ic.state == ObjectState.Updated && ic.invoice_itemized_modifier != null && ic.invoice_itemized_modifier.Count > 0)
                {
                    _invoiceItemizedModifierService.Delete(ic.invoice_itemized_modifier.ToList());
                }
            }
        }

        public void Exist()
        {
            return;
        }

        /// <summary>
        /// Zeroing the ids of the components and their modifiers makes Save treat them as new rows,
        /// taking the created_at branch.
        /// </summary>
        public void StripeId(InvoiceLine l)
        {
            if (l.invoice_combo_itemized == null)
            {
                return;
            }

            foreach(var ici in l.invoice_combo_itemized)
            {
                ici.id = 0;
                _invoiceItemizedModifierService.StripeId(ici);
            }
        }

        public void Repair(InvoiceLine line)
        {

            if (line.invoice_combo_itemized == null || line.invoice_combo_itemized.Count<1)
            {
                return;
            }

            // Once a line has components, its quantity is forced to 1. A line with no components
            // is returned from above with its quantity untouched.
            line.quantity = 1M;

            foreach (var ici in line.invoice_combo_itemized)
            {
                // Each component is linked to the line's id and its combo item is reloaded by
                // combo_item_id, so stale or missing combo item data is replaced.
                ici.invoice_line_id = line.id;
                ici.combo_item = _comboItemService.Read(ici.combo_item_id);
                _invoiceItemizedModifierService.Repair(ici);
                if (!string.IsNullOrEmpty(ici?.remark))
                {
                    ici.remark = ici.remark?.Trim();
                }
            }
        }

        public void Pending(InvoiceLine line)
        {
            if (line.invoice_combo_itemized == null || line.invoice_combo_itemized.Count < 1)
            {
                return;
            }

            foreach (var ci in line.invoice_combo_itemized)
            {
                ci.pending = true;
            }
        }

        /// <summary>
        /// Returns without change when the line has no components. Otherwise it appends a repaired
        /// copy, with quantity 1, to the invoice's lines. The invoice's line list must be non-null,
        /// because ToList is called on it.
        /// </summary>
        public void Merge(Domain.Entities.Invoice invoice_db, InvoiceLine line)
        {
            if (line.invoice_combo_itemized == null || line.invoice_combo_itemized.Count < 1)
            {
                return;
            }

            InvoiceLine ln = new InvoiceLine(line);
            ln.quantity = 1M;
            this.Repair(ln);

            // The line list is rebuilt and reassigned rather than added to in place.
            List<InvoiceLine> mer = invoice_db.invoice_line.ToList();
            mer.Add(ln);
            invoice_db.invoice_line = mer;
        }

        /// <summary>
        /// The component list must not be null. Example: item price 10, line combo_actual_price 0
        /// and components priced 2 and 3 give a subtotal of 15. A 10% discount on a discountable
        /// item makes discount_amount 1.50 and subtotal 13.50. A fixed discount of 20 brings the
        /// subtotal down to 0, never below.
        /// </summary>
        public void Calculate(InvoiceLine line, Domain.Entities.Invoice invoice = null)
        {
            decimal combo_component_sum_total = 0M;
            decimal subtotal = 0M;
            foreach (var ici in line.invoice_combo_itemized)
            {
                combo_component_sum_total += ici.combo_actual_price;
            }

            // withdraw item base price if combo actual price is 0
            if (line.combo_actual_price == 0M)
            {
                // The local subtotal keeps the pre-discount value, because line.subtotal is
                // overwritten by the discount steps below.
                subtotal = line.subtotal = line.item.price + combo_component_sum_total;
            }
            else
            {
                subtotal = line.subtotal = line.combo_actual_price + combo_component_sum_total;
            }

            // criteria for discount for combo
            if (line.discount_percent == 0M && line.discount_amount == 0M)
            {
                if (line.item.discount_calc_type == CalcType.Percentage)
                {
                    line.discount_calc_type = CalcType.Percentage;
                    line.discount_percent = line.item.discount_percent;
                }
                else if (line.item.discount_calc_type == CalcType.FixedAmount && line.item.discount_amount > 0)
                {
                    line.discount_calc_type = CalcType.FixedAmount;
                    line.discount_amount = line.item.discount_amount;
                }
            }

            // A discount applies only if the item is discountable, or if it is member-discountable
            // and the line has a nonzero customer_id_invoice.
            if (line.discount_calc_type == CalcType.Percentage && line.discount_percent > 0
                && (line.item.discountable || (line.item.discountable_member && line.customer_id_invoice != 0)))
            {
                // Rounding is to 2 places with midpoints rounded away from zero. For example,
                // 12.50 at 1% is 0.125, which becomes 0.13.
                line.discount_amount = Math.Round(subtotal * (line.discount_percent / 100), 2, MidpointRounding.AwayFromZero);
                line.subtotal = Math.Max(0M, subtotal - line.discount_amount);
            }
            else if (line.discount_calc_type == CalcType.FixedAmount && line.discount_amount > 0
                && (line.item.discountable || (line.item.discountable_member && line.customer_id_invoice != 0)))
            {
                line.subtotal = Math.Max(0M, subtotal - line.discount_amount);
            }
            else
            {
                // With no applicable discount, the amount is cleared and the type reset to
                // Percentage. The percent is left as it was, and the subtotal stays undiscounted.
                line.discount_amount = 0M;
                line.discount_calc_type = CalcType.Percentage;
            }

            // Take-out lines contribute 0 here. Other lines carry their final subtotal.
            line.subtotal_without_takeout = line.is_take_out ? 0M : line.subtotal;
        }

        /// <summary>
        /// Both components must have a non-null combo_item. Different item ids give false at once.
        /// Remark, price (when price is set) and state (when state is set) are compared only when
        /// neither side has modifiers. When both sides have modifiers, the counts must match and
        /// each source modifier must have a target with the same item_modifier_id, and the same
        /// state when state is set. If only one side has modifiers, the result is false.
        /// </summary>
        public bool Equal(InvoiceComboItemizedModel m_source, InvoiceComboItemizedModel m_target, bool price = false, bool state = false)
        {
            bool same = true;

            if (m_source.combo_item.item_id != m_target.combo_item.item_id)
            {
                return false;
            }

           if (m_source.invoice_itemized_modifier == null || m_source.invoice_itemized_modifier.Count < 1)
            {
                if (m_target.invoice_itemized_modifier == null || m_target.invoice_itemized_modifier.Count < 1)
                {
                    if (m_source.remark == m_target.remark)
                    {
                        if (m_source.combo_actual_price == m_target.combo_actual_price || !price)
                        {
                            if (m_source.state == m_target.state || !state)
                            {
                                same = true;
                            }
                            else { same = false; }
                        }
                        else { same = false; }
                    }
                    else { same = false; }
                }
                else { same = false; }
            }
            else
            {
                if (m_target.invoice_itemized_modifier == null || m_target.invoice_itemized_modifier.Count < 1)
                {
                    same = false;
                }
                else 
                {
                    if (m_source.invoice_itemized_modifier.Count != m_target.invoice_itemized_modifier.Count)
                    {
                        same = false;
                    }
                    else
                    {
                        foreach (var mod_source in m_source.invoice_itemized_modifier)
                        {
                            if (!m_target.invoice_itemized_modifier.Any(x => x.item_modifier_id == mod_source.item_modifier_id && (x.state == mod_source.state || !state)))
                            {
                                same = false;
                                break;
                            }
                        }
                    }
                }

            }

            return same;
        }
    }

    #endregion

}
