/*
 * Manages the lines of an invoice. It reads lines from the repository with their items and
 * itemized child rows, prepares and saves them, diffs an incoming invoice against its stored copy,
 * and recomputes totals. Most operations work line by line and choose the child service by item
 * type: combo-menu lines go to InvoiceComboItemizedService and every other line goes to
 * InvoiceItemizedService. Save and Delete first handle the line rows, then pass the gathered child
 * rows on in one batch per child type. Methods that branch on line.item.type need the item already
 * loaded, which Repair or the read paths do.
 */
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Product.Item;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public partial class InvoiceLineService
    {
        // Services
        private readonly InvoiceLineRepo _invoiceLineRepo;
        /// <summary>
        /// Loads the item for each line, whose type decides the branch in most methods, and adjusts
        /// item sale counters on refunds and deletes.
        /// </summary>
        private readonly ItemService _itemService;
        /// <summary>
        /// Handles itemized child rows for lines whose item is not a combo menu.
        /// </summary>
        private readonly InvoiceItemizedService _invoiceItemizedService;
        /// <summary>
        /// Handles combo itemized child rows for lines whose item is a combo menu.
        /// </summary>
        private readonly InvoiceComboItemizedService _invoiceComboItemizedService;
        public InvoiceLineService(
            InvoiceLineRepo invoiceLineRepo,
            ItemService itemService,
            InvoiceItemizedService invoiceItemizedService,
            InvoiceComboItemizedService invoiceComboItemizedService
            )
        {
            _invoiceLineRepo = invoiceLineRepo;
            _itemService = itemService;
            _invoiceItemizedService = invoiceItemizedService;
            _invoiceComboItemizedService = invoiceComboItemizedService;
        }
        /// <summary>
        /// Replaces the invoice's lines with the stored ones. Read is called with its defaults, so
        /// only rows whose is_delete is false are loaded.
        /// </summary>
        public void Assign(Domain.Entities.Invoice invoice)
        {
            invoice.invoice_line = Read(invoice);
        }

        /// <summary>
        /// Batch form: reads the lines for every invoice in one call, then hands each invoice the
        /// lines whose invoice_id matches its id. A null or empty list returns at once.
        /// </summary>
        public void Assign(List<Domain.Entities.Invoice> inv_list, bool all = false, bool is_delete = false, bool with_item = true)
        {
            if (inv_list is null || inv_list.Count < 1) { return; }
            List<Domain.Entities.InvoiceLine> lines = Read(inv_list, all, is_delete, with_item);
            foreach (Domain.Entities.Invoice inv in inv_list)
            {
                // An invoice with no matching lines keeps whatever invoice_line it already had; it
                // is not set to an empty list.
                if (lines.Any(x => x.invoice_id == inv.id))
                {
                    inv.invoice_line = lines.Where(x => x.invoice_id == inv.id).ToList();
                }
            }
        }

    

        /// <summary>
        /// Reads lines by the invoice_id column for the given ids. The all and is_delete flags
        /// reach the repository only; Reader runs with its defaults, so child rows use the default
        /// filters.
        /// </summary>
        public List<Domain.Entities.InvoiceLine> Read(string ids, bool all = false, bool is_delete = false)
        {
            List<Domain.Entities.InvoiceLine> db = _invoiceLineRepo.Read("invoice_id", ids, all, is_delete);
            var items = Reader(db);
            return items;
        }

        /// <summary>
        /// With read_once true, the item and both kinds of child rows are loaded for this one line.
        /// With false, the line comes back untouched, which the list Reader relies on so that it
        /// can batch those loads afterwards.
        /// </summary>
        private Domain.Entities.InvoiceLine Reader(Domain.Entities.InvoiceLine m, bool read_once = true)
        {
            if (read_once)
            {
                // එක් සිටුමක් පමණක් කියවන්න ඔනෑනම්
                m.item = _itemService.Read(m.item_id);
                _invoiceItemizedService.Assign(m);
                _invoiceComboItemizedService.Assign(m);
            }
            return m;
        }

        /// <summary>
        /// Builds the full read model for a list of lines. A null list gives an empty list. Items
        /// and child rows are assigned with one call per service over the whole list rather than
        /// one query per line.
        /// </summary>
        private List<Domain.Entities.InvoiceLine> Reader(List<Domain.Entities.InvoiceLine> e_lst, bool all = false, bool is_delete = false, bool with_item = true)
        {
            List<Domain.Entities.InvoiceLine> result = new List<Domain.Entities.InvoiceLine>();
            if (e_lst == null) { return result; }

            foreach (Domain.Entities.InvoiceLine item in e_lst)
            {
                // Passing false skips the per-line loads; the batch Assign calls below fill the
                // same data.
                result.Add(Reader(item, false));
            }
            // When with_item is false, lines keep whatever item they had from the repository.
            if (with_item)
                _itemService.Assign(result);

            _invoiceItemizedService.Assign(result, all, is_delete);
            _invoiceComboItemizedService.Assign(result, all, is_delete);
            return result;

        }
        /// <summary>
        /// Persists every line of the invoice and then its child rows. Child rows are saved after
        /// the loop, so every line has gone through the repository first. A null or empty line list
        /// does nothing. Each line needs item set, because line.item.type chooses which child list
        /// it feeds.
        /// </summary>
        public void Save(Domain.Entities.Invoice invoice)
        {

            if(invoice.invoice_line is not null && invoice.invoice_line.Count > 0)
            {
            List<Domain.Entities.InvoiceLine> e_lst = invoice.invoice_line.ToList();
            if (e_lst.Count > 0)
            {
                // save itemized
                List<InvoiceItemizedModel> itemized = new List<InvoiceItemizedModel>();
                List<InvoiceComboItemizedModel> itemized_combo = new List<InvoiceComboItemizedModel>();

                // Passed to the repository save for every line. It is true for Sale, SaleRefund
                // and UpdateRefund and false for any other action.
                bool calculate_invetory = false;


                // Refund actions raise the item sale counters for all lines before the lines are
                // saved. For example, SaleRefund both increments the counters and sets the
                // inventory flag, while Sale only sets the flag.
                if (invoice.action == InvoiceAction.SaleRefund || invoice.action == InvoiceAction.UpdateRefund)
                {

                    
                    _itemService.SaleIncrement(e_lst);
                }
                if (invoice.action == InvoiceAction.SaleRefund || invoice.action == InvoiceAction.UpdateRefund || invoice.action == InvoiceAction.Sale)
                {
                    calculate_invetory = true; // use for save inventory
                }

                foreach (Domain.Entities.InvoiceLine line in e_lst)
                {
                    // A line with id 0 is new and gets created_at; any other line gets updated_at.
                    // Both use local time.
                    if (line.id == 0) { line.created_at = DateTime.Now; } else { line.updated_at = DateTime.Now; }
                    // Each line is saved before its child rows are repaired, so Repair sees the
                    // line as the save left it.
                    _invoiceLineRepo.Save(line, calculate_invetory);

                    //save itemized list
                    if (line.item.type == ItemType.ComboMenu)
                    {
                        //is combo
                        if (line.invoice_combo_itemized != null && line.invoice_combo_itemized.Count >= 1)
                        {
                            _invoiceComboItemizedService.Repair(line);
                            itemized_combo.AddRange(line.invoice_combo_itemized);
                        }

                    }
                    else
                    {
                        if (line.invoice_itemized != null && line.invoice_itemized.Count >= 1)
                        {
                            _invoiceItemizedService.Repair(line);
                            itemized.AddRange(line.invoice_itemized);
                        }

                    }
                }
                // Both batch saves run even when the gathered lists are empty.
                _invoiceItemizedService.Save(itemized);
                _invoiceComboItemizedService.Save(itemized_combo);
            }
            }
        }
        /// <summary>
        /// Reads the lines of one invoice. With all true, deleted and live rows both come back;
        /// otherwise only rows whose is_delete equals the argument. Reader runs with its defaults,
        /// so the child rows are not filtered by these flags.
        /// </summary>
        public List<Domain.Entities.InvoiceLine> Read(Domain.Entities.Invoice inv, bool all = false, bool is_delete = false)
        {
            // get all invoice_line
            List<Domain.Entities.InvoiceLine> db = (all) ? _invoiceLineRepo.Select(x => x.invoice_id == inv.id) : _invoiceLineRepo.Select(x => x.invoice_id == inv.id && x.is_delete == is_delete);

            // read invoice_line
            var inv_lines = Reader(db);
            return inv_lines;
        }

        public Domain.Entities.Invoice Compare(Domain.Entities.Invoice db_invoice, Domain.Entities.Invoice invoice)
        {
            Domain.Entities.Invoice source = new Domain.Entities.Invoice(invoice);

            if (db_invoice.id != 0)
            {
                foreach (var line_db in db_invoice.invoice_line)
                {
                    if (source.invoice_line.Any(x => x.id == line_db.id))
                    {
                        // Cannot be null here, because Any just matched the same id.
                        var line = source.invoice_line.FirstOrDefault(x => x.id == line_db.id); // get relevant line
                        // The stored line's item type picks the service, since that line is what
                        // both services compare against.
                        if (line_db.item.type == ItemType.ComboMenu)
                        {
                            _invoiceComboItemizedService.Compare(line_db, line); // compare line itemized(combo)
                        }
                        else
                        {
                            _invoiceItemizedService.Compare(line_db, line); // compare line itemized(normal)
                        }
                    }
                    else
                    {
                        // deleted line

                        // compare all itemized as deleted
                        if (line_db.item.type == ItemType.ComboMenu)
                        {
                          

                            _invoiceComboItemizedService.Compare(line_db, ObjectState.Deleted); // compare line itemized(combo)
                        }
                        else
                        {
                            _invoiceItemizedService.Compare(line_db, ObjectState.Deleted); // compare line itemized(normal)
                        }

                        //add to collection fror later save
                        List<Domain.Entities.InvoiceLine> new_list = source.invoice_line.ToList();
                        // The stored line itself is appended so that later save or delete steps
                        // can act on the removed line.
                        new_list.Add(line_db);

                        //send updated invoice line to save
                        source.invoice_line = new_list;
                    }
                }


                /*---- compare inserted items ------*/
                foreach (Domain.Entities.InvoiceLine line in source.invoice_line)
                {
                    // Lines appended above as deleted are skipped here, because their ids exist in
                    // the stored invoice.
                    if (!db_invoice.invoice_line.Any(x => x.id == line.id))
                    {
                        if (line.item.type == ItemType.ComboMenu)
                        {

                            _invoiceComboItemizedService.Compare(line, ObjectState.Added); // compare line itemized(combo)
                        }
                        else
                        {
                            _invoiceItemizedService.Compare(line, ObjectState.Added); // compare line itemized(normal)
                        }
                    }
                }
            }

            return source;
        }

        /// <summary>
        /// Stamps one state on the invoice, on every line and, through the child services, on every
        /// child row. This marks a whole invoice as added or deleted at once.
        /// </summary>
        public void Compare(Domain.Entities.Invoice invoice, ObjectState state)
        {
            invoice.state = state;
            foreach (Domain.Entities.InvoiceLine line in invoice.invoice_line)
            {
                line.state = state;
                if (line.item.type == ItemType.ComboMenu)
                {


                    _invoiceComboItemizedService.Compare(line, state);
                }
                else
                {
                    _invoiceItemizedService.Compare(line, state);
                }
            }

        }

        /// <summary>
        /// Prepares incoming lines before saving. It copies the customer id when it is non-zero and
        /// defaults subtotal_before_discount to subtotal. It reloads the item from item_id,
        /// replacing whatever item the line carried, and sets invoice_id. Then it lets both child
        /// services repair the line. For example, subtotal 12.50 with subtotal_before_discount 0
        /// becomes 12.50 for both.
        /// </summary>
        public void Repair(Domain.Entities.Invoice invoice)
        {
            if (invoice.invoice_line != null && invoice.invoice_line.Count > 0)
            {
                foreach (Domain.Entities.InvoiceLine line in invoice.invoice_line)
                {
                    if (invoice.customer_id != 0)
                    {
                        line.customer_id_invoice = invoice.customer_id;
                    }

                    if(line.subtotal_before_discount == 0)
                    {
                        line.subtotal_before_discount = line.subtotal;
                    }


                    line.item = _itemService.Read(line.item_id);

                    //assign invoice id - for new invoice
                    line.invoice_id = invoice.id;

                    // Both child services run on every line, whatever its item type.
                    _invoiceItemizedService.Repair(line);
                 
                    _invoiceComboItemizedService.Repair(line);


                    // An existing line sent without discounts takes the discount list of its
                    // stored row. New lines (id 0) and lines whose row is not found keep what they
                    // had.
                    if (line.id != 0)
                    {
                        if (line.discount_list == null || line.discount_list.Count < 1)
                        {

                            var tempLine = _invoiceLineRepo.Read(line.id);
                            if (tempLine != null)
                            {
                                line.discount_list = tempLine.discount_list;
                            }
                        }
                    }
                }



            }
        }

        /// <summary>
        /// Sets pending on every line and passes the line to the child service for its type. A null
        /// or empty line list does nothing.
        /// </summary>
        public void Pending(Domain.Entities.Invoice invoice)
        {
            if (invoice.invoice_line != null && invoice.invoice_line.Count > 0)
            {
                foreach (Domain.Entities.InvoiceLine line in invoice.invoice_line)
                {
                    if (line.item.type == ItemType.ComboMenu)
                    {

                        line.pending = true;
                        _invoiceComboItemizedService.Pending(line);
                    }
                    else
                    {
                        line.pending = true;
                        _invoiceItemizedService.Pending(line);
                    }
                }
            }
        }

        /// <summary>
        /// Removes an invoice's lines. A confirmed Sale first lowers the item sale counters for all
        /// lines. Only lines whose state is Deleted have their row deleted. The child rows of every
        /// line are gathered and passed to the child services, not only those of deleted lines.
        /// </summary>
        public void Delete(Domain.Entities.Invoice invoice)
        {
            if (invoice.invoice_line is null || invoice.invoice_line.Count < 1) { return; }

            List<InvoiceItemizedModel> itemized = new List<InvoiceItemizedModel>();
            List<InvoiceComboItemizedModel> itemized_combo = new List<InvoiceComboItemizedModel>();

            // decrement item sales if a confirmed sale is deleted
            if (invoice.action == InvoiceAction.Sale && invoice.status == InvoiceStatus.Confirmed)
            {
                _itemService.SaleDecrement(invoice.invoice_line.ToList());
            }

            foreach (Domain.Entities.InvoiceLine line in invoice.invoice_line)
            {



                //save itemized list
                if (line.item.type == ItemType.ComboMenu)
                {
                    //is combo

                    if (line.invoice_combo_itemized != null && line.invoice_combo_itemized.Count > 0)
                    {
                        itemized_combo.AddRange(line.invoice_combo_itemized.ToList());
                    }
                }
                else
                {
                    if (line.invoice_itemized != null && line.invoice_itemized.Count > 0)
                    {
                        itemized.AddRange(line.invoice_itemized.ToList());
                    }
                }

                if (line.state == ObjectState.Deleted)
                {
                    // Deletes the row by id, stamped with the current local time.
                    _invoiceLineRepo.Delete(line.id, false, DateTime.Now);
                }


            }


            // The batch delete calls are skipped when nothing was gathered.
            if (itemized_combo.Count > 0)
            {
                _invoiceComboItemizedService.Delete(itemized_combo);
            }

            if (itemized.Count > 0)
            {
                _invoiceItemizedService.Delete(itemized);
            }
        }

        /// <summary>
        /// Folds incoming lines into the stored invoice through the child services, in three cases.
        /// A line whose id exists in the repository is merged only when it is unit-measured and not
        /// a combo. A new line whose unit-measured, non-combo item is already on the stored invoice
        /// has its rows moved into that stored line. Any other line with id 0 is merged into the
        /// invoice by type. Existing combo or weighed lines are left unchanged.
        /// </summary>
        public void Merge(Domain.Entities.Invoice invoice_db, Domain.Entities.Invoice invoice)
        {

            foreach (Domain.Entities.InvoiceLine line in invoice.invoice_line)
            {
                // Existence is checked against the repository per line, not against invoice_db.
                if (Exist(line.id))
                {
                    /*-------------------- same line ----------------------*/

                    //only normal items
                    if (line.uom_type == UomType.Unit && line.item.type != ItemType.ComboMenu)
                    {
                        // When the stored line has itemized rows, the merge is line to line;
                        // otherwise it is against the whole stored invoice.
                        var db_line = invoice_db.invoice_line.FirstOrDefault(x => x.id == line.id);

                        ///before user batching, if there are any itemzed rows for due qty ,we need to update just that due qty not the whole qty
                        if(db_line.invoice_itemized!= null && db_line.invoice_itemized.Count > 0)
                        {
                            _invoiceItemizedService.Merge(db_line, line);
                        }
                        else
                        {
                            _invoiceItemizedService.Merge(invoice_db, line);
                        }
                        
                    }
                }
                else if (line.uom_type == UomType.Unit && line.item.type != ItemType.ComboMenu && invoice_db.invoice_line.Any(x => x.item.id == line.item.id))
                {
                    // only normal items
                    /*--------- merging by item ---------*/
                    var db_line = invoice_db.invoice_line.FirstOrDefault(x => x.item.id == line.item.id); // find existing line
                    // The first stored line with the same item id receives the rows, even if
                    // several stored lines share that item.
                    _invoiceItemizedService.Merge(db_line, line); // move all itemized into 1 line
                   
                }
                else if (line.id == 0)
                {

                    // not disturb existing line
                    if (line.item.type == ItemType.ComboMenu)
                    {

                        _invoiceComboItemizedService.Merge(invoice_db, line);
                    }
                    else
                    {

                        _invoiceItemizedService.Merge(invoice_db, line);
                    }
                    //if item not exist in draft currently
                }

            }
        }
        /// <summary>
        /// Recomputes every line and sums the line subtotals into the invoice. The sum is rounded
        /// to two decimals, midpoint away from zero, and grand_total is set equal to it. For
        /// example, 3.335 + 1.00 = 4.335 gives 4.34 for both fields.
        /// </summary>
        public void Calculate(Domain.Entities.Invoice invoice)
        {
            decimal subtotal = 0;
            decimal subtotal_without_takeout = 0; //For calculating Plus takeout charge
            foreach (Domain.Entities.InvoiceLine line in invoice.invoice_line)
            {
                Calculate(line, ref subtotal, ref subtotal_without_takeout);
            }
            invoice.subtotal = Math.Round(subtotal, 2, MidpointRounding.AwayFromZero);
            invoice.grand_total = invoice.subtotal;
        }

        /// <summary>
        /// Recomputes one line through its child service and adds its subtotals to the running
        /// totals. Quantity follows the line kind: a unit non-combo line counts one per itemized
        /// row and clears weight, a combo line is always 1, and any other line is 0 with weight
        /// left as computed. For example, three itemized rows give quantity 3.
        /// </summary>
        private void Calculate(Domain.Entities.InvoiceLine line, ref decimal subtotal, ref decimal subtotal_without_takeout)
        {
            if (line.uom_type == UomType.Unit && line.item.type != ItemType.ComboMenu)
            {
                _invoiceItemizedService.Calculate(line);
                line.quantity = line.invoice_itemized.Count;
                line.weight = 0;
                subtotal += line.subtotal;
                subtotal_without_takeout += line.subtotal_without_takeout;
            }
            else if (line.item.type == ItemType.ComboMenu)
            {
                _invoiceComboItemizedService.Calculate(line, null);
                line.quantity = 1;
                subtotal += line.subtotal;
                subtotal_without_takeout += line.subtotal_without_takeout;
            }
            else
            {

                _invoiceItemizedService.Calculate(line);
                line.quantity = 0;
                subtotal += line.subtotal;
                subtotal_without_takeout += line.subtotal_without_takeout;
            }
        }

        /// <summary>
        /// Runs the itemized strip on each line with the invoice's customer id, then keeps only
        /// lines that still have itemized rows and replaces the invoice's line list with them.
        /// Combo lines also go through the itemized service here.
        /// </summary>
        public void Strip(Domain.Entities.Invoice invoice)
        {
            if (invoice.invoice_line is not null && invoice.invoice_line.Count > 0)
            {
                List<Domain.Entities.InvoiceLine> lines = new List<Domain.Entities.InvoiceLine>();
                foreach (Domain.Entities.InvoiceLine line in invoice.invoice_line)
                {
                    _invoiceItemizedService.Strip(line, invoice.customer_id);

                    if (line.invoice_itemized.Count > 0)
                    {
                        lines.Add(line);
                    }
                }
                invoice.invoice_line = lines;
            }
        }

        /// <summary>
        /// Zeroes the ids of all lines and, through the child services, of their rows, so that Save
        /// treats them as new (created_at is set).
        /// </summary>
        public void StripId(Domain.Entities.Invoice invoice)
        {
            if (invoice.invoice_line != null && invoice.invoice_line.Count > 0)
            {
                foreach (Domain.Entities.InvoiceLine line in invoice.invoice_line)
                {
                    line.id = 0;

                    if (line.item.type == ItemType.ComboMenu)
                    {

                        _invoiceComboItemizedService.StripeId(line);
                    }
                    else
                    {
                        _invoiceItemizedService.StripId(line);
                    }

                }
            }
        }

        /// <summary>
        /// Returns a copy of the invoice with one line per item. The itemized rows of all lines
        /// sharing an item_id are pooled and combined, using the first such line as the template.
        /// Lines left with no rows are dropped, and a null or empty input gives an empty list. For
        /// example, lines for item 5 (2 rows and 1 row) and item 7 (1 row) give two lines, with
        /// item 5 combining 3 rows.
        /// </summary>
        public Domain.Entities.Invoice Combine(List<Domain.Entities.InvoiceLine> lines, Domain.Entities.Invoice invoice)
        {
            Domain.Entities.Invoice result = new Domain.Entities.Invoice(invoice);
            List<Domain.Entities.InvoiceLine> lines_ = new List<Domain.Entities.InvoiceLine>();
            if (lines is null || lines.Count < 1)
            {
                result.invoice_line = lines_;
                return result;
            }

            foreach (Domain.Entities.InvoiceLine line in lines.DistinctBy(x => x.item.id))
            {


                // Distinctness uses item.id while pooling uses item_id, so each group's rows come
                // from the lines whose item_id matches the template's.
                Domain.Entities.InvoiceLine line_combined = _invoiceItemizedService.Combine(lines.Where(x => x.item_id == line.item_id).SelectMany(x => x.invoice_itemized).ToList(), line);

                if (line_combined.invoice_itemized != null && line_combined.invoice_itemized.Count > 0)
                {
                    lines_.Add(line_combined);
                }


            }

                result.invoice_line = lines_;
            return result;
        }

        /// <summary>
        /// Replaces each line with a copy whose id is 0, letting the itemized service separate its
        /// rows, and keeps only copies that still have rows.
        /// </summary>
        public void Seperate(Domain.Entities.Invoice invoice)
        {
            if (invoice.invoice_line is not null && invoice.invoice_line.Count > 0)
            {
                List<Domain.Entities.InvoiceLine> lines = new List<Domain.Entities.InvoiceLine>();
                foreach (Domain.Entities.InvoiceLine line in invoice.invoice_line)
                {
                    Domain.Entities.InvoiceLine new_line = new Domain.Entities.InvoiceLine(line);
                    new_line.id = 0; // make new invoiceline
                    _invoiceItemizedService.Seperate(new_line);

                    if (new_line.invoice_itemized.Count > 0)
                    {
                        lines.Add(new_line);
                    }
                }
                invoice.invoice_line = lines;
            }
        }

        /// <summary>
        /// Delegates to the repository; all is passed on unchanged.
        /// </summary>
        public bool Exist(int id, bool all = false)
        {
            return _invoiceLineRepo.Exist(id, all);
        }

        /// <summary>
        /// Splits one line into several copies, each holding child rows that the child service's
        /// Equal treats as alike; the flags choose which fields Equal compares. When code is None,
        /// only children whose state is None are kept. Each child joins the first group whose first
        /// row equals it, or else starts a new group. For example, rows r1,r2,r3 where r1 equals r3
        /// give [line{r1,r3}, line{r2}].
        /// </summary>
        public List<Domain.Entities.InvoiceLine> Categorize(Domain.Entities.InvoiceLine line_old, ObjectState code = ObjectState.None, bool price = false, bool state = false, bool remark = false, bool is_print_modifier = false)
        {
            // Local accumulators for the private Calculate; only the per-line values written onto
            // each returned line matter.
            decimal subtotal = 0;
            decimal tax = 0;
            List<Domain.Entities.InvoiceLine> new_list = new List<Domain.Entities.InvoiceLine>();
            // categorize itemized
            if (line_old.item.type == ItemType.ComboMenu)
            {
                Domain.Entities.InvoiceLine tmp = new Domain.Entities.InvoiceLine(line_old);
                if (code == ObjectState.None)
                {
                    tmp.invoice_combo_itemized = tmp.invoice_combo_itemized.Where(x => x.state == code).ToList();
                }

                // Fewer than two combo rows cannot be split, so the single recomputed copy is
                // returned.
                if (tmp.invoice_combo_itemized.Count < 2)
                {
                    Calculate(tmp, ref subtotal, ref tax);
                    new_list.Add(tmp);
                    return new_list;
                }
                foreach (InvoiceComboItemizedModel itemized in tmp.invoice_combo_itemized)
                {
                    if (new_list.Count == 0)
                    {

                        Domain.Entities.InvoiceLine line = new Domain.Entities.InvoiceLine(tmp);
                        line.invoice_combo_itemized = new List<InvoiceComboItemizedModel>() { itemized };
                        new_list.Add(line);
                    }
                    else if (new_list.Any(x => _invoiceComboItemizedService.Equal(x.invoice_combo_itemized[0], itemized, price, state)))
                    {
                        Domain.Entities.InvoiceLine line_ = new_list.FirstOrDefault(x => _invoiceComboItemizedService.Equal(x.invoice_combo_itemized[0], itemized, price, state));
                        line_.invoice_combo_itemized.Add(itemized);
                    }
                    else
                    {
                        Domain.Entities.InvoiceLine line = new Domain.Entities.InvoiceLine(tmp);
                        line.invoice_combo_itemized = new List<InvoiceComboItemizedModel>() { itemized };
                        new_list.Add(line);
                    }
                }
            }
            else
            {
                Domain.Entities.InvoiceLine tmp = new Domain.Entities.InvoiceLine(line_old);
                if (code == ObjectState.None)
                {
                    tmp.invoice_itemized = tmp.invoice_itemized.Where(x => x.state == code).ToList();
                }

                // Fewer than two itemized rows on the original line give one recomputed copy.
                if (line_old.invoice_itemized.Count < 2)
                {
                    Calculate(tmp, ref subtotal, ref tax);
                    new_list.Add(tmp);
                    return new_list;
                }
                foreach (InvoiceItemizedModel itemized in tmp.invoice_itemized)
                {
                    if (new_list.Count == 0)
                    {

                        Domain.Entities.InvoiceLine line = new Domain.Entities.InvoiceLine(tmp);
                        line.invoice_itemized = new List<InvoiceItemizedModel>() { itemized };
                        new_list.Add(line);
                    }
                    else if (new_list.Any(x => _invoiceItemizedService.Equal(x.invoice_itemized[0], itemized, price, state, remark, is_print_modifier)))
                    {
                        Domain.Entities.InvoiceLine line_ = new_list.FirstOrDefault(x => _invoiceItemizedService.Equal(x.invoice_itemized[0], itemized, price, state, remark, is_print_modifier));
                        line_.invoice_itemized.Add(itemized);
                    }
                    else
                    {
                        Domain.Entities.InvoiceLine line = new Domain.Entities.InvoiceLine(tmp);
                        line.invoice_itemized = new List<InvoiceItemizedModel>() { itemized };
                        new_list.Add(line);
                    }
                }
            }

            // Each group line is recomputed, so its quantity and subtotal reflect only its own
            // rows.
            foreach (Domain.Entities.InvoiceLine line_a in new_list)
            {
                Calculate(line_a, ref subtotal, ref tax);

            }
            return new_list;

        }

        /// <summary>
        /// Keeps the lines that carry deletions, in input order. Lines flagged deleted are always
        /// kept. A combo line is kept when its first combo row is deleted. Any other line is kept
        /// when the itemized Filter returns at least one row.
        /// </summary>
        public List<Domain.Entities.InvoiceLine> Filter(List<Domain.Entities.InvoiceLine> list)
        {
            List<Domain.Entities.InvoiceLine> temp = new List<Domain.Entities.InvoiceLine>();

            foreach (Domain.Entities.InvoiceLine line in list)
            {
                // add deleted line
                if (line.is_delete) { temp.Add(line); continue; }
                
                if (line.item.type == ItemType.ComboMenu)
                {
                    if (line.invoice_combo_itemized != null && line.invoice_combo_itemized.Count > 0 && line.invoice_combo_itemized[0].is_delete)
                    {
                        temp.Add(line);
                    }
                }
                else
                {
                    List<InvoiceItemizedModel> itemized = _invoiceItemizedService.Filter(line.invoice_itemized);
                    if (itemized.Count >= 1)
                    {
                        // The input line's itemized list is replaced by the filtered rows, so this
                        // changes the lines passed in.
                        line.invoice_itemized = itemized;
                        temp.Add(line);
                    }
                }
            }
            return temp;
        }
    }
}
