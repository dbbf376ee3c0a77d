/*
 * Maps sync_inv, an invoice row carrying identifiers, customer phone, status, the invoice as JSON
 * text, and credit and point adjustments. invoice, config and is_local are excluded from the
 * table, so they exist only in memory and nothing here fills them. SyncModel and DbConn are plain
 * classes that describe a source and a target database connection with job, log and sessile file
 * paths.
 */
using Selroro.Server.Domain.Models;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("sync_inv")]
    public class SyncInv : Selroro.Server.Domain.Abstract.EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [Alias("sync_inv_id")]
        public int id { get; set; }
        public int inv_store_id { get; set; }
        /// <summary>
        /// Held as text, unlike the int id of this row.
        /// </summary>
        public string inv_id { get; set; }
        public int customer_id { get; set; }
        public string phone_no { get; set; }
        public string phone_country_code { get; set; }
        public string inv_status { get; set; }
        public string inv_json { get; set; }

        [Ignore]
        public Invoice invoice { get; set; }

        [Ignore]
        public ConfigModel config { get; set; }

        [Ignore]
        public bool is_local { get; set; }
        /// <summary>
        /// Credit and point changes are kept as separate add and minus columns rather than one
        /// signed amount.
        /// </summary>
        public decimal add_credit { get; set; }
        public decimal minus_credit { get; set; }
        public decimal add_point { get; set; }
        public decimal minus_point { get; set; }
        public decimal inv_timestamp { get; set; }
        public DateTime inv_datetime_open { get; set; }
    }

    public class SyncModel
    {
        public Guid Id { get; set; }
        public DbConn Source { get; set; }
        public DbConn Target { get; set; }
        public string JobFile { get; set; }
        public string LogFile { get; set; }
        public string SessileFile { get; set; }
    }

    public class DbConn
    {
        public string Host { get; set; }
        public string User { get; set; }
        public string Pwd { get; set; }
        /// <summary>
        /// Port is text, so it needs parsing before any numeric use.
        /// </summary>
        public string Port { get; set; }
        public string DatabaseName { get; set; }
    }
}
