/*
 * Extends a Fiserv charge request with the merchant, terminal, IP address and port needed to send
 * it, combining a caller's request with values supplied by the caller.
 */
using PeldeVel.ChargeModels;

namespace Selroro.Server.Models
{
    public class FiservPaymentRequest : CreateFiservChargeRequest
    {
        public FiservPaymentRequest()
        {
        }

        /// <summary>
        /// Copies only ref_id and amount from the source request, so any other inherited fields
        /// keep their defaults.
        /// </summary>
        public FiservPaymentRequest(CreateFiservChargeRequest request, string merchantId, string terminalId, string ipAddress, int _port)
        {
            ref_id = request.ref_id;
            amount = request.amount;
            merchant_id = merchantId;
            terminal_id = terminalId;
            ip_address = ipAddress;
            port = _port;
        }

        public string merchant_id { get; set; }
        public string terminal_id { get; set; }
        public string ip_address { get; set; }
        public int port { get; set; }

    }
}
