/*
 * Reads the appointments whose start falls in a given calendar month, optionally filtered by the
 * deleted flag, on top of the RepoBase operations.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Sentry;



namespace Selroro.Server.Persistence.Implementation
{
    public class AppointmentRepo : RepoBase<AppointmentEntity>
    {
        public AppointmentRepo() : base(true)
        {
        }

        public List<AppointmentEntity> ReadByMonth(DateTime date, bool all = false, bool is_delete = false)
        {
            var result = new List<AppointmentEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                // Month and year are parsed from the date's formatted text, so any day in the
                // third month gives month 3; the day and the time are ignored.
                var month = int.Parse(date.ToString("MM"));
                var year = int.Parse(date.ToString("yyyy"));

                // With all set, is_delete is ignored and deleted rows are included; otherwise
                // is_delete, formatted by C# as True or False, returns only live rows or only
                // deleted ones.
                if (all)
                {
                    result.AddRange(conn.Select<AppointmentEntity>($"MONTH(datetime_start) = {month} AND YEAR(datetime_start) = {year}"));
                }
                else
                {
                    result.AddRange(conn.Select<AppointmentEntity>($"MONTH(datetime_start) = {month} AND YEAR(datetime_start) = {year} AND is_delete = {is_delete}"));
                }
            }

            return result;
        }
    }
}
