/*
 * Holds no state and no queries, only a parameterless constructor.
 */
using Selroro.Server.Persistence.Abstract;

namespace Selroro.Server.Persistence.Implementation
{
    public class SalesRepository
    { 

        public SalesRepository()
        {
        }

    }
}
