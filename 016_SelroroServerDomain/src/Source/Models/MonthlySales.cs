/*
 * Holds a single decimal total for one month of sales.
 */
namespace Selroro.Server.Domain.Models
{
    public class MonthlySales
    {
        public decimal monthly_total { get; set; }
    }
}
