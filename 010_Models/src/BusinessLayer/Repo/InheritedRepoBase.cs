/*
 * Base class that binds each repository to the connection string in PaymentExtendedOptions. The
 * options value is read once in the constructor, and the base CreateTableIfNotExist then runs each
 * time a repository is built.
 */
using Microsoft.Extensions.Options;
using Selroro.Payment.Models;
using Selroro.Persistence.Shared;
using ServiceStack.OrmLite;

namespace Selroro.Payment.Repo
{
    public class InheritedRepoBase<T> : RepoBase<T> where T : new()
    {
        private PaymentExtendedOptions _extOptions;

        public InheritedRepoBase(IOptions<PaymentExtendedOptions> extOptions) : base()
        {
            // The field is set before CreateTableIfNotExist so that anything calling DbConnection
            // from there sees the connection string.
            _extOptions = extOptions.Value;
            CreateTableIfNotExist();
        }


        public override OrmLiteConnectionFactory DbConnection()
        {
            // Builds a new factory on every call, always with the MySQL dialect.
            return new OrmLiteConnectionFactory(_extOptions.ConnString, ServiceStack.OrmLite.MySqlDialect.Provider);
        }
    }
}
