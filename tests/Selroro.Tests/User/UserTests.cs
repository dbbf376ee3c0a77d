/*
 * Runs a create, update and delete cycle through UserService, which is backed by the real
 * repository and an in-memory cache. After each step it checks that Read's list reflects the
 * change, so every write must refresh the cached list. Counts are taken relative to the starting
 * count because the database is shared.
 */
using Microsoft.Extensions.Caching.Memory;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.User;
using Xunit;

namespace Selroro.Tests.User
{
    /// <summary>Staff users through UserService on MariaDB.</summary>
    [Collection("Database")]
    public class UserTests
    {
        [Fact]
        public void A_user_is_created_updated_and_deleted_and_the_cached_list_follows()
        {
            var service = new UserService(new UserRepo(), new MemoryCache(new MemoryCacheOptions()));
            var count = service.Read().user.Length;

            // A random user_id keeps the user unique across runs on the shared database.
            var id = service.Create(new UserModel { user_id = Guid.NewGuid().ToString("N"), name = "Ann", password = "1234", role = 1 });
            Assert.Equal(count + 1, service.Read().user.Length);

            var user = service.Read(id);
            user.name = "Anna";
            Assert.Equal(id, service.Update(user));
            Assert.Equal("Anna", service.Read().user.Single(x => x.id == id).name);
            // An update changes the row in place and adds none.
            Assert.Equal(count + 1, service.Read().user.Length);

            service.Delete(id);
            Assert.DoesNotContain(service.Read().user, x => x.id == id);
            // Delete is soft: the user leaves the list but can still be read by id, with is_delete
            // set.
            Assert.True(service.Read(id).is_delete);
        }
    }
}
