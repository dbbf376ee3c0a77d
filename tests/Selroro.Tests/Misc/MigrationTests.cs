/*
 * Builds a legacy selroro_2 database on the server named by TestDatabase.ConnectionString and
 * fills it through the Migrator repos. It then runs MigrationService.Migrate and checks that the
 * rows arrive in the current tables under the same ids. The Migrator__ environment variables give
 * the migrator the test server's host, port and credentials.
 */
using Migrator.Entity;
using Migrator.Repo;
using MySqlConnector;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Addon;
using Selroro.Tests.Persistence;
using ServiceStack.OrmLite;
using Xunit;

namespace Selroro.Tests.Misc
{
    /// <summary>A legacy database (selroro_2, the name 017's repos use) on the local MariaDB, copied by MigrationService.</summary>
    [Collection("Database")]
    public class MigrationTests
    {
        [Fact]
        public void A_legacy_database_is_copied_keeping_its_ids()
        {
            var server = new MySqlConnectionStringBuilder(TestDatabase.ConnectionString);
            // The server value is the host followed by ";port=" and the port.
            Environment.SetEnvironmentVariable("Migrator__server", $"{server.Server};port={server.Port}");
            Environment.SetEnvironmentVariable("Migrator__username", server.UserID);
            Environment.SetEnvironmentVariable("Migrator__password", server.Password);

            // A random base id from 10,000,000 to 10,999,999 makes a clash with rows that other
            // tests left in the current tables unlikely.
            var id = 10_000_000 + Random.Shared.Next(1_000_000);
            // An empty Database connects without a default schema, so selroro_2 can be dropped and
            // created.
            var legacy = new MySqlConnectionStringBuilder(server.ConnectionString) { Database = "" };
            using (var db = new OrmLiteConnectionFactory(legacy.ConnectionString, MySqlDialect.Provider).Open())
            {
                // Dropping first makes every run start from an empty legacy database.
                db.ExecuteSql("DROP DATABASE IF EXISTS selroro_2; CREATE DATABASE selroro_2");
                db.ChangeDatabase("selroro_2");
                db.CreateTableIfNotExists<CategoriesEntity>();
                db.CreateTableIfNotExists<ItemsEntity>();
                db.CreateTableIfNotExists<TableSectionsEntity>();
                db.CreateTableIfNotExists<TablesEntity>();
                db.CreateTableIfNotExists<PrintersEntity>();
                db.CreateTableIfNotExists<UsersEntity>();
                db.CreateTableIfNotExists<PaymentMethodsEntity>();
                // Only these four tables start at the random id. Printers, users and payment
                // methods keep their default counters.
                foreach (var name in new[] { "categories", "items", "table_sections", "tables" })
                    db.ExecuteSql($"ALTER TABLE `{name}` AUTO_INCREMENT = {id}");
            }

            // With the offsets, Noodles, Laksa, Patio and P1 each get the base id, and Old dish
            // gets id + 1.
            new CategoriesRepo().Create(new CategoriesEntity { name = "Noodles" });
            new ItemsRepo().Create(new ItemsEntity { name = "Laksa", category_id = id, price = 12.5m, is_print = 1 });
            new ItemsRepo().Create(new ItemsEntity { name = "Old dish", category_id = id, is_delete = 1 });
            new TableSectionsRepo().Create(new TableSectionsEntity { name = "Patio" });
            new TablesRepo().Create(new TablesEntity { table_name = "P1", table_sections_id = id, sizex = 2 });

            // Migrate returns 1 when the copy ran.
            Assert.Equal(1, new MigrationService().Migrate());

            var item = new ItemRepo().Read(id);
            // is_print 1 becomes true, and the unset is_delete becomes false.
            Assert.Equal(("Laksa", id, 12.5m, true, false), (item.name, item.category_id, item.price, item.is_print, item.is_delete));
            Assert.True(new ItemRepo().Read(id + 1).is_delete);
            Assert.Equal("Noodles", new CategoryRepo().Read(id).name);
            var table = new TableRepo().Read(id);
            // Legacy table_name and table_sections_id arrive as name and section_id.
            Assert.Equal(("P1", id, 2), (table.name, table.section_id, table.sizex));
            Assert.Equal("Patio", new SectionRepo().Read(id).name);
        }
    }
}
