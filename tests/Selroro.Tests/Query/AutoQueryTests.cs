/*
 * Seeds three items that share a fresh GUID codename, and one category named with that GUID,
 * through the repositories. It then queries the running server's /api/items and /api/categories
 * over HTTP. The checks cover filtering by query string, the paging fields and the order of the
 * results.
 */
using Newtonsoft.Json.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Tests.Start;
using Xunit;

namespace Selroro.Tests.Query
{
    /// <summary>The [Route] query DTOs served by the program's ServiceStack host (job S2), answering from MariaDB.</summary>
    [Collection("AppDb")]
    public class AutoQueryTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public AutoQueryTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task Items_and_categories_are_found_by_a_query_string_and_paged()
        {
            // The random codename keeps this test's rows apart from others in the shared database,
            // so Total counts only the three items created here.
            var name = Guid.NewGuid().ToString("N");
            var itemRepo = new ItemRepo();
            var ids = Enumerable.Range(0, 3).Select(i => (int)itemRepo.Create(new ItemEntity { codename = name, name = "item" + i })).ToList();
            var categoryId = (int)new CategoryRepo().Create(new CategoryEntity { name = name, sequence = 4 });

            var http = _server.Http;

            // With limit=2 and page=1 the server skips 2 rows (Offset 2). Only the third of the
            // three items is left, so Results holds ids[2].
            var page = JObject.Parse(await http.GetStringAsync($"/api/items?codename={name}&limit=2&page=1"));
            Assert.Equal(3, (int)page["Total"]);
            Assert.Equal(2, (int)page["Offset"]);
            Assert.Equal(ids[2], (int)Assert.Single(page["Results"])["id"]);

            var all = JObject.Parse(await http.GetStringAsync($"/api/items?codename={name}"));
            // Without a limit all three come back, and Assert.Equal on the sequences also checks
            // that they are in creation order.
            Assert.Equal(ids, all["Results"].Select(r => (int)r["id"]));

            var categories = JObject.Parse(await http.GetStringAsync($"/api/categories?name={name}&sequence=4"));
            Assert.Equal(categoryId, (int)Assert.Single(categories["Results"])["id"]);
            // With sequence=5 the same name matches nothing, which shows that both query-string
            // filters apply together.
            Assert.Empty(JObject.Parse(await http.GetStringAsync($"/api/categories?name={name}&sequence=5"))["Results"]);
        }
    }
}
