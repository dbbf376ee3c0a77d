/*
 * Maps one row of the appointment table through ServiceStack attributes, tying a customer_id and a
 * user_id to a start and end time with a title, remark and color. The database generates id on
 * insert.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Alias("appointment")]
    public class AppointmentEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int type { get; set; }
        public int customer_id { get; set; }
        public int user_id { get; set; }
        public DateTime datetime_start { get; set; }
        public DateTime datetime_end { get; set; }
        public string title { get; set; }
        public string remark { get; set; }
        public string color { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
