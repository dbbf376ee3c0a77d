/*
 * Stores and queries invoices on top of RepoBase, opening a new connection for each call. Save
 * sets the discount and coupon lists aside while the row is written, except for item edits,
 * closing sum-ups and returns, and then puts them back on the same object. InvoiceExist treats a
 * voided invoice as absent. Search runs one LIKE query per term, and ReadByDate matches the
 * calendar day of datetime_close.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using Selroro.Server.Extensions;
using ServiceStack.OrmLite;
using Status = Selroro.Server.Domain.Enum.Status;

namespace Selroro.Server.Persistence.Implementation
{
    public class InvoiceRepo : RepoBase<Invoice>
    {

        public override bool Save(Invoice invoice)
        {

            var e = false;

            List<Domain.Models.InvoiceDiscount>? discount_list = null;
            List<Domain.Models.CouponItemized>? coupon_list = null;

            // For any action other than these three, non-empty discount and coupon lists are
            // copied aside and set to null, so db.Save writes the invoice without them. Empty
            // lists stay attached.
            if(invoice.action != Domain.Enum.Action.InvoiceAction.EditInvoiceItems && invoice.action != Domain.Enum.Action.InvoiceAction.ClosingSumup && invoice.action != Domain.Enum.Action.InvoiceAction.Return)
            {
                
                if(invoice.discount_list != null && invoice.discount_list.Count > 0)
                {
                    discount_list = invoice.discount_list.Clone();
                    invoice.discount_list = null;
                }
                
                if(invoice.coupons != null && invoice.coupons.Count > 0)
                {
                    coupon_list = invoice.coupons.Clone();
                    invoice.coupons = null;
                }
            }

            using (var db = DbConnection().Open())
            {
                // OrmLite's Save inserts or updates by primary key and returns true only when it
                // inserted a new row.
                e = db.Save(invoice);

                // The same three-action test decides whether to reattach, so only lists that were
                // set aside earlier are put back on the caller's object.
                if(invoice.action != Domain.Enum.Action.InvoiceAction.EditInvoiceItems && invoice.action != Domain.Enum.Action.InvoiceAction.ClosingSumup && invoice.action != Domain.Enum.Action.InvoiceAction.Return)
                {
                    if(discount_list != null)
                        invoice.discount_list = discount_list;

                    if(coupon_list != null)
                    {
                        invoice.coupons = coupon_list;    
                    }                    
                }

                return e;
            }

        }

        public bool InvoiceExist(int id)
        {
            var response = false;
            // Both a stored row and a non-VOID status are needed, so a voided invoice reports
            // false just as a missing one does.
            if (Exist(id))
            {
                var invoice = Read(id);

                if (invoice.status != Status.InvoiceStatus.VOID)
                {
                    response = true;
                }
            }

            return response;
        }

        public List<Invoice> Search(string[] array)
        {
            var response = new List<Invoice>();

            using (var db = DbConnection().Open())
            {
                // Each term runs its own query and the results are appended, so an invoice that
                // matches two terms appears twice. An empty array returns an empty list.
                foreach (var s in array)
                {
                    // Each term is wrapped in % wildcards and matched against ref_id and the text
                    // of id and grand_total, so the term 12 finds id 112 as well as a grand_total
                    // of 12.50.
                    response.AddRange(db.Select<Invoice>("ref_id LIKE @s OR CAST(id AS CHAR) LIKE @s OR CAST(grand_total AS CHAR) LIKE @s", new { s = $"%{s}%" }));

                }
            }

            return response;
        }

        public List<Invoice> ReadByDate(DateTime date, bool all = false, bool is_delete = false)
        {
            
            var response = new List<Invoice>();
            
            using (var db = DbConnection().Open())
            {
                // Day, month and year are taken out as integers, so the query compares calendar
                // parts and ignores the time of day in datetime_close.
                var month      = int.Parse(date.ToString("MM"));
                var year       = int.Parse(date.ToString("yyyy"));
                var day        = int.Parse(date.ToString("dd"));
                
                // When all is set, deleted and live rows both come back and is_delete is ignored.
                // Otherwise the bool is written into the SQL text as True or False.
                if (all)
                {

                    response.AddRange(db.Select<Invoice>($"MONTH(datetime_close) = {month} AND YEAR(datetime_close) = {year} AND DAY(datetime_close) = {day}"));


                }
                else
                {
                    response.AddRange(db.Select<Invoice>($"MONTH(datetime_close) = {month} AND YEAR(datetime_close) = {year} AND DAY(datetime_close) = {day} AND is_delete = {is_delete}"));

                }
            }

            return response;
            
        }

        public InvoiceRepo() : base(true) { }
        
    }
}
