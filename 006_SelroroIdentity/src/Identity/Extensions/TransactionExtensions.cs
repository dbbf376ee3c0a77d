/*
 * Turns invoice data held as dynamic objects into transaction fields, and turns stored JSON back
 * into objects. ProcessWith reads the invoice on a transaction to fill its ids, close time, totals
 * and status. It then serializes the invoice and config into string fields. ParseAll does the
 * reverse: it parses those strings, clears them, and can shift times from Singapore time to UTC.
 */
using Newtonsoft.Json;
using Selroro.Identity.Models;
using ServiceStack;
using System;
using System.Collections.Generic;
using TimeZoneConverter;

namespace Selroro.Identity.Extensions 
{
    public static class TransactionExtensions
    {
        public static Transaction ProcessWith(this Transaction txn, User user)
        {
            txn.InvoiceId = (int)txn.Invoice["id"];
            txn.UserId = user.Id;
            // Adds credit times quantity for each invoice line with positive credit; for example,
            // credit 5 at quantity 2 plus a zero-credit line gives 10.
            decimal roundingClass = 0;

            if (txn.Invoice["invoice_line"] != null)
            {
                foreach (dynamic item in txn.Invoice["invoice_line"])
                {
                    if ((decimal)item["item"]["credit"] > 0)
                    {
                        roundingClass += (decimal)item["item"]["credit"] * (decimal)item["quantity"];
                    }
                }
            }
            
            txn.ClosedAt = (DateTime)txn.Invoice["datetime_close"];
            txn.AddCredit = roundingClass + (decimal)txn.Invoice["rewarded_credit"];
            txn.AddPoint = 0 + (decimal)txn.Invoice["rewarded_point"];
            txn.MinusCredit = 0 + (decimal)txn.Invoice["deduction_balance"];
            txn.MinusPoint = 0 + (decimal)txn.Invoice["deduction_point"];
            txn.GrandTotal = 0 + (decimal)txn.Invoice["grand_total"];
            // Status codes other than 3 or 4 leave Status unchanged.
            if ((int)txn.Invoice["status"] == 3) { txn.Status = "paid"; }
            if ((int)txn.Invoice["status"] == 4) { txn.Status = "voided"; }
            

            // The same transaction instance is mutated and returned, not a copy.
            txn.InvoiceJson = JsonConvert.SerializeObject(txn.Invoice);
            txn.ConfigJson = JsonConvert.SerializeObject(txn.Config);

            return txn;
        }

        public static List<Transaction> ParseAll(this List<Transaction> txns, bool utc = false)
        {
            foreach (var txn in txns)
            {
                var timezone = TZConvert.GetTimeZoneInfo("Asia/Singapore");
                txn.Invoice = JSON.parse(txn.InvoiceJson);
                txn.Config = JSON.parse(txn.ConfigJson);
                // The JSON strings are cleared so only the parsed objects remain on each
                // transaction.
                txn.InvoiceJson = null;
                txn.ConfigJson = null;
                if (utc)
                {
                    // Stored times are treated as Singapore local time, so 20:00 becomes 12:00
                    // UTC; without utc they stay as stored.
                    txn.ClosedAt = TimeZoneInfo.ConvertTimeToUtc(txn.ClosedAt, timezone);
                    txn.Invoice["datetime_close"] = TimeZoneInfo.ConvertTimeToUtc(DateTime.Parse(txn.Invoice["datetime_close"]), timezone);
                    txn.Invoice["datetime_open"] = TimeZoneInfo.ConvertTimeToUtc(DateTime.Parse(txn.Invoice["datetime_open"]), timezone);
                }
            }

            return txns;
        }
    }
}
