/*
 * Gives RepoBase access to TableReservationEntity rows and adds no members beyond the constructor.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class TableReservationRepo : RepoBase<TableReservationEntity>
    {
        public TableReservationRepo() : base(true) { }
    }
}
