/*
 * Binds the generic RepoBase operations to PrinterEntity and adds nothing else.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class PrinterRepo : RepoBase<PrinterEntity>
    {
        public PrinterRepo() : base(true) { }
    }
}
