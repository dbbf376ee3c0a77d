/*
 * Request carrying a chart's model and time selection on top of RequestBase; its copy constructor
 * rewrites the start and end datetimes into one fixed text form.
 */
using Selroro.Server.Domain.Enum.Request.Abstract;
using Selroro.Server.Domain.Types;
using System;

namespace Selroro.Server.Domain.Enum.Request
{
    public class ChartRequest : RequestBase
    {
        public ModelType model { get; set; }
        public TimeType time { get; set; }
        public ChartRequest() {}
        /// <summary>
        /// Reparses each datetime through Convert.ToDateTime and writes it back as yyyy-MM-dd
        /// HH:mm:ss, so differently formatted input comes out zero-padded in 24-hour form; text
        /// that cannot be parsed as a date throws.
        /// </summary>
        public ChartRequest(ChartRequest req)
        {
            model = req.model;
            time = req.time;
            datetime_start = Convert.ToDateTime(req.datetime_start).ToString("yyyy-MM-dd HH:mm:ss");
            datetime_end = Convert.ToDateTime(req.datetime_end).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
