/*
 * Reply to a license control check: the action to take and a message.
 */
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Domain.Abstract;

namespace Selroro.Server.Domain.Models
{
    public class DisciplineResponseModel
    {
        public LicenseControlAction action { get; set; }
        public string message { get; set; }
    }
}
