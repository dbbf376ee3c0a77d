/*
 * Storage contract for type T: create, read by id, all, by delete flag or page, delete soft or
 * hard, and fetch the last row id.
 */
using Selroro.Core.Entity.Abstract;
using System.Collections.Generic;

namespace Selroro.Core.Common
{
    public interface IRepo<T>
    {
        long Create(T entity);
        T Read(int id);
        List<T> Read();
        List<T> Read(bool is_delete);
        List<T> Read(int start_id, int limit, string orderBy = "id", string order = "ASC", bool all = false, bool is_delete = false);
        bool Delete(int id, bool hard_delete = false);
        long LastRowId();
    }
}
