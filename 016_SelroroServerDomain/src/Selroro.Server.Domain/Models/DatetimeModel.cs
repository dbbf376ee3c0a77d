/*
 * Carries a date and a time as two separate strings.
 */
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Models
{
    public class DatetimeModel
    {
        public string date { get; set; }
        public string time { get; set; }
    }
}
