/*
 * Serializable discount record with a calc type, amount and percent, a quota and a usage count.
 */
using Selroro.Server.Domain.Types;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Models
{
    [System.Serializable]
    public class Repricing
    {
        public Repricing()
        {
        }
        /// <summary>
        /// Starts used at zero; amount and is_unlimited are not parameters and stay 0 and false
        /// until set. Both discount values are stored as given, without checking them against the
        /// calc type.
        /// </summary>
        public Repricing(CalcType discountCalcType, decimal discountAmount, decimal discountPercent, decimal quota)
        {
            this.discount_calc_type = discountCalcType;
            this.discount_amount = discountAmount;
            this.discount_percent = discountPercent;
            this.quota = quota;
            this.used = 0;
        }
        public decimal amount { get; set; }
        public CalcType discount_calc_type { get; set; }
        public decimal discount_amount { get; set; }
        public decimal discount_percent { get; set; }
        public decimal quota { get; set; }
        public int used { get; set; }
        public bool is_unlimited { get; set; }
    }
}
