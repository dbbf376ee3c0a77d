/*
 * Maps the discount table. Each row stores a CalcType beside both a discount_amount and a
 * discount_percent. The columns day_of_week, applying_item, applying_category, time_start and
 * time_end are all held as strings, with all_the_time and is_activated as flags.
 */
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Entities
{
    [Alias("discount")]
    public class DiscountEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int type { get; set; }
        public CalcType discount_calc_type { get; set; }
        public decimal discount_amount { get; set; }
        public decimal discount_percent { get; set; }
        public string day_of_week { get; set; }
        public string applying_item { get; set; }
        public string applying_category { get; set; }
        public string time_start { get; set; }
        public string time_end { get; set; }
        public bool all_the_time { get; set; }
        public bool is_activated { get; set; }
        public DateTime datetime_create { get; set; }
    }
}
