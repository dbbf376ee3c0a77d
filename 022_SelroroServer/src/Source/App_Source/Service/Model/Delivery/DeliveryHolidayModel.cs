/*
 * Holds two separate flags, one for today and one for tomorrow, both false unless set.
 */
namespace Selroro.Server.Service.Model.Delivery
{
    public class DeliveryHolidayModel
    {
        private bool _today;
        private bool _tomorrow;

        public bool today { get => _today; set => _today = value; }
        public bool tomorrow { get => _tomorrow; set => _tomorrow = value; }
    }
}
