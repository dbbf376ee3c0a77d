/*
 * Maps a row of the payment_method table. Unlike the other entities here, is_delete is a bool
 * rather than an int, and there is a DateTime column; the repository's filters write the flag as
 * True or False either way.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Migrator.Entity
{
    [Alias("payment_method")]
    public class PaymentMethodsEntity
    {
        public string codename { get; set; }
        public string display_name { get; set; }
        public string name { get; set; }
        public string image_uri { get; set; }
        public DateTime datetime { get; set; }

        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public bool drawer_open { get; set; }
        public bool receipt_print { get; set; }
        public bool is_delete { get; set; }
    }
}
