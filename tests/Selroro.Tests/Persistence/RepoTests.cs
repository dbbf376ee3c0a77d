/*
 * Exercises the server's repository classes against the MySQL-compatible database named by
 * SELRORO_TEST_DB, with a local default when the variable is unset. TestDatabase is a collection
 * fixture for every class in the "Database" collection. It points the server's connection string
 * setting at that database through an environment variable and runs DB.Init once before any test.
 * The tests cover create, read, update, soft and hard delete, Save's insert-then-update, the Exist
 * overloads, JSON list and enum columns, and DB.Init on a database that does not exist yet; that
 * last test swaps the setting and restores it in a finally block.
 */
using MySqlConnector;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Addon;
using ServiceStack.OrmLite;
using Xunit;

namespace Selroro.Tests.Persistence
{
    /// <summary>Sets the server's database to SELRORO_TEST_DB and builds its schema with DB.Init.</summary>
    public class TestDatabase
    {
        /// <summary>
        /// In .NET configuration, a double underscore in an environment variable name stands for
        /// ':', so this is ConnectionStrings:selroro:connectionString.
        /// </summary>
        public const string Setting = "ConnectionStrings__selroro__connectionString";
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("SELRORO_TEST_DB")
            ?? "Server=127.0.0.1;Port=3306;User ID=selroro;Password=selroro;Database=selroro_test;ConvertZeroDateTime=True";

        public TestDatabase()
        {
            // Set before DB.Init so that Init and every repo created later use this database.
            Environment.SetEnvironmentVariable(Setting, ConnectionString);
            var error = string.Empty;
            // Init reports failure through the ref string, which becomes the assertion message.
            Assert.True(DB.Init(ref error), error);
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<TestDatabase> { }

    /// <summary>The server's repos (RepoBase joined to Selroro.Persistence.Shared) on MariaDB.</summary>
    [Collection("Database")]
    public class RepoTests
    {
        /// <summary>
        /// 32 hex digits without hyphens, so rows from different runs and tests never collide on
        /// name.
        /// </summary>
        private static string Unique() => Guid.NewGuid().ToString("N");

        [Fact]
        public void Round_trip_through_a_repo_whose_key_column_is_aliased()
        {
            var repo = new TagRepo();
            var name = Unique();
            // Create returns the new key, cast to int for comparison with the entity's id.
            var id = (int)repo.Create(new TagEntity { name = name, model = "item", datetime_create = DateTime.Now });

            // Assert.Single also checks that exactly one row carries this name.
            var read = Assert.Single(repo.Select(x => x.name == name));
            Assert.Equal(id, read.id);

            // UpdateOnly returns the number of rows it changed, so 1 means only this tag was
            // touched.
            Assert.Equal(1, repo.UpdateOnly(set: () => new TagEntity { model = "category" }, where: x => x.id == id));
            Assert.Equal("category", repo.Read(id).model);

            // A plain Delete is soft: Exist then reports false, yet Read still returns the row
            // with is_delete set.
            Assert.True(repo.Delete(id));
            Assert.False(repo.Exist(id));
            Assert.True(repo.Read(id).is_delete);

            // A hard delete removes the row, so Read gives null and a further Delete returns
            // false.
            Assert.True(repo.Delete(id, hard_delete: true));
            Assert.Null(repo.Read(id));
            Assert.False(repo.Delete(id));
        }

        [Fact]
        public void Save_inserts_a_derived_model_then_updates_it()
        {
            var repo = new QueueRepo();
            var m = new QueueModel { pax = 2, status = QueueStatus.Waiting, waiting_ahead = 3, datetime_create = DateTime.Now };

            // On a new model, Save inserts, returns true and sets the model's id.
            Assert.True(repo.Save(m));
            Assert.True(m.id > 0);

            m.pax = 4;
            // With an id already set, Save updates and returns false: the return value tells an
            // insert from an update.
            Assert.False(repo.Save(m));
            Assert.Equal(4, repo.Read(m.id).pax);
        }

        [Fact]
        public void Exist_forms()
        {
            var repo = new TagRepo();
            var name = Unique();
            var id = (int)repo.Create(new TagEntity { name = name, model = "item", datetime_create = DateTime.Now });

            // The key, a column and value, a raw SQL condition and an expression must all agree
            // about the same row.
            Assert.True(repo.Exist(id));
            Assert.True(repo.Exist("tag_id", id));
            Assert.True(repo.Exist("name", name));
            Assert.True(repo.Exist($"name = '{name}'"));
            Assert.True(repo.Exist(x => x.name == name && x.model == "item"));

            Assert.False(repo.Exist("name", Unique()));
            Assert.False(repo.Exist(x => x.name == name && x.model == "category"));

            // After a soft delete, Exist ignores the row unless all: true is passed.
            repo.Delete(id);
            Assert.False(repo.Exist("name", name));
            Assert.True(repo.Exist("name", name, all: true));
            Assert.True(repo.Exist(id, all: true));
        }

        [Fact]
        public void Json_list_and_enum_columns_read_back()
        {
            var repo = new PrinterRepo();
            var printer = new PrinterEntity { name = Unique(), type = PrinterType.Bar, section_ids = new List<int> { 3, 5 } };
            // Save assigns printer.id, which the reads below use.
            repo.Save(printer);

            var read = repo.Read(printer.id);
            // The list is stored in a single column and comes back with its order kept.
            Assert.Equal(new List<int> { 3, 5 }, read.section_ids);
            Assert.Equal(PrinterType.Bar, read.type);
            // enums are INT columns: the raw SQL of the repos compares them as numbers
            Assert.Single(repo.Select($"id = {printer.id} AND type = {(int)PrinterType.Bar}"));
        }

        [Fact]
        public void Init_creates_the_database_and_its_tables_on_an_empty_server()
        {
            // Eight hex digits give a database name that does not exist yet.
            var name = "selroro_init_" + Unique().Substring(0, 8);
            var builder = new MySqlConnectionStringBuilder(TestDatabase.ConnectionString) { Database = name };
            // Only this test's DB calls see the new name; the finally block puts the shared
            // setting back for the rest of the collection.
            Environment.SetEnvironmentVariable(TestDatabase.Setting, builder.ConnectionString);
            try
            {
                // Confirms the database is absent, so the assertions below show what Init created.
                Assert.False(DB.DatabaseExist());

                var error = string.Empty;
                Assert.True(DB.Init(ref error), error);

                Assert.True(DB.DatabaseExist());
                Assert.True(new TagRepo().TableExist());
                Assert.True(new SchemaVersionRepo().TableExist());
                // A freshly built schema has no version recorded.
                Assert.Null(DB.GetDatabaseVersion());
                using var db = new TagRepo().DbConnection().Open();
                // Init also creates the log table in a separate selroro_log database, so it is
                // checked through information_schema rather than the test database.
                Assert.Equal(1, db.Single<long>("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = 'selroro_log' AND table_name = 'log'"));
                // Only the test's own database is dropped; selroro_log stays.
                db.ExecuteSql($"DROP DATABASE `{name}`");
            }
            finally
            {
                Environment.SetEnvironmentVariable(TestDatabase.Setting, TestDatabase.ConnectionString);
            }
        }
    }
}
