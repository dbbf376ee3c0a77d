/*
 * Looks up customers by partial text, by exact phone number, and by phone numbers that several
 * customers share, on top of the RepoBase operations. Both searches bind @pattern with % on each
 * side, so the term can appear anywhere in ref_id, name or phone_no.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Abstract;
using ServiceStack.OrmLite;

namespace Selroro.Server.Persistence.Implementation
{
    public class CustomerRepo : RepoBase<CustomerEntity>
    {
        public CustomerRepo() : base(true) { }

        public List<CustomerEntity> Search(string query)
        {
            var result = new List<CustomerEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                // Returns at most 10 matches and, unlike the array overload, includes deleted
                // customers.
                result = conn.Select<CustomerEntity>("ref_id LIKE @pattern OR name LIKE @pattern OR phone_no LIKE @pattern LIMIT 10", new { pattern = $"%{query}%" });
            }

            return result;
        }

        public List<CustomerEntity> Search(string[] array)
        {
            var result = new List<CustomerEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                // Runs one query per term, each capped at 100 rows, and appends the results; a
                // customer who matches two terms appears twice, and an empty array returns an
                // empty list.
                foreach (var item in array)
                {
                    result.AddRange(conn.Select<CustomerEntity>("(ref_id LIKE @pattern OR name LIKE @pattern OR phone_no LIKE @pattern) AND is_delete = 0 LIMIT 100", new { pattern = $"%{item}%" }));
                }
            }

            return result;
        }

        public CustomerEntity ReadByPhoneNo(string phone_no)
        {
            var temp = new List<CustomerEntity>();

            using (IDbConnection conn = DbConnection().Open())
            {
                temp = conn.Select<CustomerEntity>("phone_no = @phone_no", new { phone_no });
            }

            // Deleted customers are not excluded; when several rows share the phone number, the
            // first one Select returns wins, and no match gives null.
            return temp.FirstOrDefault();
            
        }

        public List<CustomerEntity> GetDuplicates()
        {
            using (IDbConnection conn = DbConnection().Open())
            {
                // Returns every undeleted customer whose phone_no is shared with at least one
                // other undeleted customer; the subquery names the table customer directly.
                return conn.Select<CustomerEntity>("is_delete = 0 AND phone_no IN (SELECT phone_no FROM customer WHERE is_delete = 0 GROUP BY phone_no HAVING COUNT(*) > 1)");
            }
        }
    }
}
