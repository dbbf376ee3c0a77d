// Stand-in for ServiceStack.Data (ServiceStack is not served): the connection factory contract.
using System.Data;

namespace ServiceStack.Data
{
    public interface IDbConnectionFactory
    {
        IDbConnection OpenDbConnection();

        IDbConnection CreateDbConnection();
    }
}
