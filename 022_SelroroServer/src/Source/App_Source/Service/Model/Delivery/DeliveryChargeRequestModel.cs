/*
 * Carries a single decimal distance for a delivery charge request.
 */
namespace Selroro.Server.Service.Model.Delivery
{
    public class DeliveryChargeRequestModel
    {
        private decimal _distance;

        public decimal distance { get => _distance; set => _distance = value; }
    }
}
