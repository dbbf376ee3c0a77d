using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Selroro.Server;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using ServiceStack;
using Xunit;

namespace Selroro.Tests.Query
{
    /// <summary>The [Route] query DTOs served by AutoQueryAppHost on Kestrel, answering from MariaDB.</summary>
    [Collection("Database")]
    public class AutoQueryTests
    {
        [Fact]
        public async Task Items_and_categories_are_found_by_a_query_string_and_paged()
        {
            var name = Guid.NewGuid().ToString("N");
            var itemRepo = new ItemRepo();
            var ids = Enumerable.Range(0, 3).Select(i => (int)itemRepo.Create(new ItemEntity { codename = name, name = "item" + i })).ToList();
            var categoryId = (int)new CategoryRepo().Create(new CategoryEntity { name = name, sequence = 4 });

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            await using var app = builder.Build();
            app.UseServiceStack(new AutoQueryAppHost());
            await app.StartAsync();
            using var http = new HttpClient { BaseAddress = new Uri(app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()) };

            var page = JObject.Parse(await http.GetStringAsync($"/api/items?codename={name}&limit=2&page=1"));
            Assert.Equal(3, (int)page["Total"]);
            Assert.Equal(2, (int)page["Offset"]);
            Assert.Equal(ids[2], (int)Assert.Single(page["Results"])["id"]);

            var all = JObject.Parse(await http.GetStringAsync($"/api/items?codename={name}"));
            Assert.Equal(ids, all["Results"].Select(r => (int)r["id"]));

            var categories = JObject.Parse(await http.GetStringAsync($"/api/categories?name={name}&sequence=4"));
            Assert.Equal(categoryId, (int)Assert.Single(categories["Results"])["id"]);
            Assert.Empty(JObject.Parse(await http.GetStringAsync($"/api/categories?name={name}&sequence=5"))["Results"]);
        }
    }
}
