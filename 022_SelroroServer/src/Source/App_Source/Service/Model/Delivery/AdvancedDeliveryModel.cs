/*
 * Groups DatetimeModel entries into a today list and a tomorrow list. The constructor starts both
 * as empty lists, so callers can add entries straight away without checking for null.
 */
using Selroro.Server.Domain.Models;
using System.Collections.Generic;

namespace Selroro.Server.Service.Model.Delivery
{
    public class AdvancedDeliveryModel
    {
        private List<DatetimeModel> _today;
        private List<DatetimeModel> _tomorrow;

        public List<DatetimeModel> today { get => _today; set => _today = value; }
        public List<DatetimeModel> tomorrow { get => _tomorrow; set => _tomorrow = value; }

        public AdvancedDeliveryModel()
        {
            today = new List<DatetimeModel>();
            tomorrow = new List<DatetimeModel>();
        }
    }
}
