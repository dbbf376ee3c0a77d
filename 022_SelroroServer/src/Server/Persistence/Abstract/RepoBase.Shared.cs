using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ServiceStack.OrmLite;
using Selroro.Server.Service.Implementation.Addon;

namespace Selroro.Server.Persistence.Abstract
{
    /// <summary>
    /// The server's repos take the shared members (Create, Save, Exist, Count, ...) from Selroro.Persistence.Shared;
    /// the store-filtered members of the other parts hide the shared ones of the same signature.
    /// </summary>
    public abstract partial class RepoBase<T> : Selroro.Persistence.Shared.RepoBase<T>
    {
        public override OrmLiteConnectionFactory DbConnection()
        {
            return new OrmLiteConnectionFactory(DB.ConnectionString(), MySqlDialect.Provider);
        }

        public bool Delete(int id, bool hard_delete = false, DateTime? datetime_now = null, bool isSync = false)
        {
            return base.Delete(id, hard_delete);
        }

        public long Update(string colName, int id, decimal value)
        {
            return base.Update(colName, id, value);
        }

        public int UpdateOnly(Expression<Func<T>> set, Expression<Func<T, bool>> where = null)
        {
            return base.UpdateOnly(set, where);
        }

        public async Task<bool> SaveAsync(T entity, bool references)
        {
            using var db = await DbConnection().OpenAsync();
            return await db.SaveAsync(entity, references);
        }

        public T FirstOrDefault(Expression<Func<T, bool>> predicate)
        {
            return Select(predicate).FirstOrDefault();
        }
    }
}
