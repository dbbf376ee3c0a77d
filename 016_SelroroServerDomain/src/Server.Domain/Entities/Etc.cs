/*
 * Holds void details, parent/child invoice links and delivery platform identifiers, and can make a
 * shallow copy of itself.
 */
using System;
using ServiceStack.DataAnnotations;
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Types;
namespace Selroro.Server.Domain.Entities
{
    public class Etc
    {
        /// <summary>
        /// MemberwiseClone copies every property, and all of them are strings or value types, so no
        /// mutable state is shared with the copy.
        /// </summary>
        public Etc ShallowCopy()
        {
            return (Etc)this.MemberwiseClone();
        }
        public string void_reason { get; set; }
        public DateTime voided_at { get; set; }
        public int voided_by { get; set; }
        public bool is_parent { get; set; }
        public int child_invoice_id { get; set; }
        public bool is_child { get; set; }
        public int parent_invoice_id { get; set; }
        public string delivery_platform_short_id { get; set; }
        public string delivery_platform_short_name { get; set; }
    }
}
