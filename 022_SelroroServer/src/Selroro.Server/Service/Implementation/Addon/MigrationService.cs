/*
 * Reads seven legacy tables through the Migrator repos and hands each, mapped field by field, to
 * the matching selroro repo's ImportAll. The order is categories, items, sections, tables,
 * printers, users, then payment methods. Most legacy flags become booleans by comparing them with
 * 1. Returns 1 when all seven imports finish. At the first exception it reports to Sentry and
 * returns 0, and the tables after that one are not imported.
 */
using System;
using System.Linq;
using Migrator.Repo;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Sentry;

namespace Selroro.Server.Service.Implementation.Addon
{
    /// <summary>
    /// Copies a legacy POS database (017's Migrator repos) into the selroro database, keeping the ids.
    /// </summary>
    public class MigrationService
    {
        public int Migrate()
        {
            try
            {
                // is_delete is true only for the legacy value 1; any other value counts as not
                // deleted.
                new CategoryRepo().ImportAll(new CategoriesRepo().Read().Select(x => new CategoryEntity
                {
                    id = x.id, name = x.name, description = x.description, is_delete = x.is_delete == 1
                }));

                new ItemRepo().ImportAll(new ItemsRepo().Read().Select(x => new ItemEntity
                {
                    id = x.id, codename = x.codename, name = x.name, description = x.description, barcode = x.barcode,
                    printer_id = x.printer_id, category_id = x.category_id, unit = x.unit, stock = x.stock,
                    tax_rate = x.tax_rate, is_print = x.is_print == 1, price = x.price, cost = x.cost,
                    discountable = x.discountable, is_delete = x.is_delete == 1
                }));

                new SectionRepo().ImportAll(new TableSectionsRepo().Read().Select(x => new SectionEntity
                {
                    id = x.id, name = x.name, is_delete = x.is_delete == 1
                }));

                // Legacy table_sections_id, table_name and table_status map to section_id, name
                // and status. The status is cast to TableStatus by its number.
                new TableRepo().ImportAll(new TablesRepo().Read().Select(x => new TableEntity
                {
                    id = x.id, section_id = x.table_sections_id, name = x.table_name, status = (TableStatus)x.table_status,
                    sizex = x.sizex, sizey = x.sizey, row = x.row, col = x.col, is_delete = x.is_delete == 1
                }));

                // The legacy type number is cast straight to PrinterType.
                new PrinterRepo().ImportAll(new PrintersRepo().Read().Select(x => new PrinterEntity
                {
                    id = x.id, name = x.name, printer_name = x.printer_name, type = (PrinterType)x.type, is_delete = x.is_delete == 1
                }));

                new UserRepo().ImportAll(new UsersRepo().Read().Select(x => new UserEntity
                {
                    id = x.id, user_id = x.user_id, name = x.name, email = x.email, password = x.password, role = x.role,
                    is_delete = x.is_delete == 1
                }));

                // The legacy display_name becomes name and the legacy name becomes name_abbrev.
                // drawer_open, receipt_print and is_delete are taken over as they are.
                new PaymentMethodRepo().ImportAll(new PaymentMethodsRepo().Read().Select(x => new PaymentMethodEntity
                {
                    id = x.id, codename = x.codename, name = x.display_name, name_abbrev = x.name, image_url = x.image_uri,
                    enable_drawer = x.drawer_open, enable_receipt = x.receipt_print, datetime_create = x.datetime,
                    is_delete = x.is_delete
                }));

                // 1 means every table's import call returned.
                return 1;
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
                return 0;
            }
        }
    }
}
