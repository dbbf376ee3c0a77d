/*
 * Discount on one invoice line, with a name, calculation type, percent and amount. The copy
 * constructor copies all four.
 */
using Selroro.Server.Domain.Types;
using System;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class InvoiceLineDiscount
    {
        public InvoiceLineDiscount() { }

        public InvoiceLineDiscount(InvoiceLineDiscount m)
        {
            this.name = m.name;
            this.discount_calc_type = m.discount_calc_type;
            this.discount_percent = m.discount_percent;
            this.discount_amount = m.discount_amount;
        }

        public string name { get; set; }
        public CalcType discount_calc_type { get; set; }
        public decimal discount_percent { get; set; } 
        public decimal discount_amount { get; set; }
    }
}
