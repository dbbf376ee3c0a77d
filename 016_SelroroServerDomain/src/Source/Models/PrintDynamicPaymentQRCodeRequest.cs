/*
 * Request to print a payment QR code for one invoice, carrying the user, payment name, due amount
 * and the code's text.
 */
namespace Selroro.Server.Domain.Models
{
    public class PrintDynamicPaymentQrCodeRequest
    {
        public int invoice_id { get; set; }
        public int user_id { get; set; }
        public string payment_name { get; set; }
        public decimal due_amount { get; set; }
        public string payment_qr_code_text { get; set; }
    }
}
