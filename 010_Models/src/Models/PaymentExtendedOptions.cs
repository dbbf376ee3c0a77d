/*
 * Holds the settings passed to Register: the connection string and a fee rate.
 */
namespace Selroro.Payment.Models
{
    public class PaymentExtendedOptions
    {
        public string ConnString { get; set; }
        public decimal ApplicationFeeRate { get; set; }
    }
}
