using Selroro.Identity.Models;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    /// <summary>
    /// An appointment entity with its customer and user attached. A wrapper class holds an array of
    /// them.
    /// </summary>
    public class AppointmentModel: AppointmentEntity
    {
        public Customer customer { get; set; }

        public UserModel user { get; set; }
    }

    public class AppointmentModels
    {
        public AppointmentModel[] appointment { get; set; }
    }
}
