/*
 * Declares an asynchronous payment client that connects by IP and port, creates or queries a
 * charge, receives a result and disconnects.
 */
using PeldeVel.ChargeModels;
using System.Threading.Tasks;

namespace EvveRia
{
    public interface IFiservPaymentService
    {
        Task<bool> ConnectAsync(string ip, int port);
        Task<FiservChargeResponse> CreateChargeAsync(CreateFiservChargeRequest request);
        Task<FiservChargeResponse> GetChargeAsync(GetFiservChargeRequest request);
        Task<FiservChargeResponse> ReceiveResultAsync();
        void Disconnect();
    }
}
