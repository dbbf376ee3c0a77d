/*
 * Printer model reusing the entity unchanged; the wrapper's constructor starts printer as an empty
 * list, so a new instance never holds null there.
 */
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class PrinterModel : PrinterEntity
    {

    }
    public class PrinterModels
    {
        public List<PrinterModel> printer { get; set; }
        public PrinterModels()
        {
            printer = new List<PrinterModel>();
        }
    }
}
