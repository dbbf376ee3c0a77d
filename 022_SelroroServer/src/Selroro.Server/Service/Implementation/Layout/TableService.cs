/*
 * Keeps tables and their on-screen layout in step with invoices and reservations. Reads turn each
 * stored table into a model enriched with its open invoice's running figures, its grid position
 * and its current reservation. Set, Reset and SetStatusPayment move the table status as an invoice
 * is attached, detached or moved to payment. Methods that change a table through _tableRepo Save,
 * Create or Delete then call HubManager.PushTable so connected clients redraw the table map. The
 * column-only UpdateOnly writes do not push on their own.
 */
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Domain.Enum.Status;
using Status = Selroro.Server.Domain.Enum.Status;

namespace Selroro.Server.Service.Implementation.Layout
{
    public class TableService
    {
        private readonly InvoiceRepo _invoiceRepo;
        private readonly TableReservationService _tableReservationService;
        private readonly TableRepo _tableRepo;
        private readonly SectionRepo _sectionRepo;

        public TableService
        (
            InvoiceRepo invoiceRepo,
            TableReservationService tableReservationService,
            TableRepo tableRepo,
            SectionRepo sectionRepo
        )
        {
            _invoiceRepo = invoiceRepo;
            _tableReservationService = tableReservationService;
            _tableRepo = tableRepo;
            _sectionRepo = sectionRepo;
        }
        /// <summary>
        /// True when at least one table returned by _tableRepo.Read(false) has a nonzero
        /// invoice_id.
        /// </summary>
        public bool Status()
        {
            List<TableEntity> list_table = _tableRepo.Read(false);
            return list_table.Any(x => x.invoice_id != 0) ? true : false;
        }

        /// <summary>
        /// Sets the status on the caller's model and saves the whole model through Update. Any
        /// other fields changed on that model are saved too, and clients get a table push.
        /// </summary>
        public bool SetStatus(TableModel m, Status.TableStatus code)
        {
            if (!Exist(m.id))
            {
                return false;
            }

            m.status = code;

            return Update(m) > 0;
        }

        public TableModels Read()
        {
            //------------------------------------------------------------------
            // list entity
            //------------------------------------------------------------------
            List<TableEntity> list_e = _tableRepo.Read(false);

            TableModels tables = new TableModels();
            tables.table = Reader(list_e);
            return tables;
        }

        public TableModel Read(int id)
        {
            //------------------------------------------------------------------
            // entity
            //------------------------------------------------------------------
            TableEntity e = _tableRepo.Read(id);
            TableModel table = Reader(e);
            return table;
        }

        /// <summary>
        /// Builds the client model from an entity. Pax and total are reset to 0 and refilled only
        /// from the linked invoice, so a table without an invoice reports zero.
        /// </summary>
        private TableModel Reader(TableEntity e)
        {
            TableModel m = new TableModel();
            m.InitInhertedProperties(e);
            m.pax = 0;
            m.total = 0;


            //------------------------------------------------------------------
            // time elapsed, grand total
            //------------------------------------------------------------------
            if (m.invoice_id != 0)
            {
                Domain.Entities.Invoice invoice = _invoiceRepo.Read(m.invoice_id);
                // Gives whole minutes since the invoice opened, truncated: an invoice opened 90.7
                // minutes ago shows 90.
                m.time = (int)(DateTime.Now - invoice.datetime_open).TotalMinutes;
                m.total = invoice.grand_total;
                m.pax = invoice.pax;
                m.child_pax = invoice.child_pax;
                m.invoice_ref_id = invoice.ref_id;
                m.user_id = invoice.user_id;
                m.invoice_created_at = invoice.datetime_open;
            }

            //------------------------------------------------------------------
            // coordinates
            //------------------------------------------------------------------
            m.x = (int)m.col;
            m.y = (int)m.row;

            m.cols = 1;
            m.rows = 1;

            //------------------------------------------------------------------
            // table reservation
            //------------------------------------------------------------------
            if (m.status == Domain.Enum.Status.TableStatus.Reserved ||
                m.status == Domain.Enum.Status.TableStatus.OnHold)
            {
                m.reservation = _tableReservationService.Read(m);
            }

            // ------------------------------------------------------------------
            // printer_id_order_list
            // ------------------------------------------------------------------
            m.printer_id_order_list = string.IsNullOrEmpty(m.printer_id_order) ?
                new List<int>() :
                m.printer_id_order.Split(' ').Select(int.Parse).ToList();

            return m;
        }

        private List<TableModel> Reader(List<TableEntity> list_e)
        {
            var list_m = new List<TableModel>();
            foreach (var e in list_e)
            {
                list_m.Add(Reader(e));
            }
            return list_m;
        }


        /// <summary>
        /// Detaches the invoice from its table and saves the table. OnHold goes back to Reserved,
        /// and every other status becomes Open.
        /// </summary>
        public bool Reset(Domain.Entities.Invoice invoice)
        {
            if (!Exist(invoice.table_id))
            {
                return false;
            }

            TableModel table = Read(invoice.table_id);
            table.invoice_id = 0;
            table.status = table.status == TableStatus.OnHold ? TableStatus.Reserved : TableStatus.Open;

            bool resp = _tableRepo.Save(table);

            // ------------------------
            // socket push table map
            // ------------------------
            Socket.HubManager.PushTable(this);

            return resp;
        }

        /// <summary>
        /// Attaches an invoice to its table. A table already in OpenInvoice returns true at once
        /// without saving. Otherwise Reserved becomes OnHold, any other status becomes OpenInvoice,
        /// and the table is saved with the new invoice_id.
        /// </summary>
        public bool Set(Domain.Entities.Invoice invoice)
        {
            if (!Exist(invoice.table_id))
            {
                return false;
            }

            long table_id = invoice.table_id;
            TableModel table = Read(invoice.table_id);

            table.invoice_id = invoice.id;

            if (table.status == TableStatus.OpenInvoice)
            {
                return true;
            }

            // update status
            table.status = table.status == TableStatus.Reserved ? TableStatus.OnHold : TableStatus.OpenInvoice;

            bool resp = _tableRepo.Save(table);

            // ------------------------
            // socket push table map
            // ------------------------
            Socket.HubManager.PushTable(this);

            return resp;
        }

        /// <summary>
        /// Moves the table to Payment with a status-only write, leaving invoice_id and other
        /// columns as stored, then pushes the table map. Returns true whatever the write affects.
        /// </summary>
        public bool SetStatusPayment(Domain.Entities.Invoice invoice)
        {
            if (!Exist(invoice.table_id))
            {
                return false;
            }

            int table_id = invoice.table_id;
            TableModel table = Read(invoice.table_id);

            // already payment status
            if (table.status == TableStatus.Payment)
            {
                return true;
            }

            // update local
            table.status = TableStatus.Payment;

            // update db
            UpdateOnly(table_id, TableStatus.Payment);

            // ------------------------
            // socket push table map
            // ------------------------
            Socket.HubManager.PushTable(this);

            return true;
        }

        /// <summary>
        /// A new table needs an existing section; it is placed at the next free grid cell of that
        /// section and starts Open. Returns the repository id, or 0 when the section is unknown.
        /// </summary>
        public long Create(TableModel table)
        {
            if (_sectionRepo.Exist(table.section_id, false))
            {
                //------------------------------------------------------------------
                // System generate
                //------------------------------------------------------------------
                int[] coordinate = GenerateNewTableCoordinate(table.section_id);
                table.row = coordinate[0];
                table.col = coordinate[1];
                table.status = TableStatus.Open;

                var id = _tableRepo.Create(table);
                if (id != 0)
                {
                    // ------------------------
                    // socket push table map
                    // ------------------------
                    Socket.HubManager.PushTable(this);
                }

                return id;
            }

            return 0;
        }

        /// <summary>
        /// Saves the whole model and pushes the map, returning the table id, or 0 when no such
        /// table exists.
        /// </summary>
        public long Update(TableModel table)
        {
            int id = 0;
            if (Exist(table.id))
            {
                _tableRepo.Save(table);
                id = table.id;

                // ------------------------
                // socket push table map
                // ------------------------
                Socket.HubManager.PushTable(this);
            }
            return id;
        }

        /// <summary>
        /// Writes only the status column of the row with this id and returns the affected row
        /// count, or 0 if the table does not exist. It does not push to clients.
        /// </summary>
        public int UpdateOnly(int table_id, TableStatus status)
        {

            int affectedRenderered = 0;

            if (Exist(table_id))
            {
                affectedRenderered = _tableRepo.UpdateOnly(
                () => new TableEntity()
                { status = status },
                x => x.id == table_id);
            }
            return affectedRenderered;
        }

        /// <summary>
        /// Same as the status-only write above, but also writes invoice_id in the same statement.
        /// </summary>
        public int UpdateOnly(int table_id, int invoice_id, TableStatus status)
        {
            int affectedRenderered = 0;
            if (Exist(table_id))
            {
                affectedRenderered = _tableRepo.UpdateOnly(
                () => new TableEntity()
                { status = status, invoice_id = invoice_id },
                x => x.id == table_id);
            }
            return affectedRenderered;
        }

        public bool Exist(int id)
        {
            return _tableRepo.Exist(id, true);
        }

        /// <summary>
        /// Returns 1 when the repository deletes the table, in which case clients are pushed the
        /// new map, otherwise 0.
        /// </summary>
        public long Delete(int id)
        {
            if (Exist(id))
            {
                var affectedRenderer = _tableRepo.Delete(id) ? 1 : 0;

                if (affectedRenderer == 1)
                {
                    // ------------------------
                    // socket push table map
                    // ------------------------
                    Socket.HubManager.PushTable(this);
                }
                return affectedRenderer;
            }
            return 0;
        }

        /// <summary>
        /// Create table coordinate
        /// </summary>
        /// <param name="section_id">
        /// section of the new table.
        /// </param>
        /// <returns>
        /// index[0] = newrow number
        /// index[1] = 0 based column
        /// </returns>
        private int[] GenerateNewTableCoordinate(int section_id)
        {
            int[] resultIndex = new int[2];


            // Finds the highest row used in the section, then the highest column in that row, and
            // places the new table one column further, with columns running 0 to 9.
            var maxRow = 0;
            var maxColumn = -1;
            // Read() loads and builds every table of every section, including invoice and
            // reservation lookups, though only section_id, row and col are used here.
            TableModels tables = Read();
            foreach (var table in tables.table)
            {
                if (table.section_id == section_id && table.row > maxRow)
                {
                    maxRow = (int)table.row;
                }
            }
            foreach (var table in tables.table)
            {
                if (table.section_id == section_id && table.row == maxRow && table.col > maxColumn)
                {
                    maxColumn = (int)table.col;
                }
            }

            // Worked cases: a last row 2 ending at column 4 gives (2, 5), and one ending at column
            // 9 gives (3, 0). A section with no tables leaves maxColumn at -1 and gives (0, 0).
            if (maxColumn >= 9)
            {
                maxRow += 1;
                maxColumn = 0;
            }
            else if (maxColumn == -1)
            {
                maxColumn = 0;
            }
            else
            {
                maxColumn += 1;
            }
            resultIndex[0] = maxRow;
            resultIndex[1] = maxColumn;
            return resultIndex;
        }
    }
}
