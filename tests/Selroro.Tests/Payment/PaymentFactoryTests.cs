/*
 * Checks that a payment provider registered with AddPaymentProvider is handed out by
 * PaymentFactory by payment method code, and that it saves sources and charges to a MySQL test
 * database. CardOnFileProvider implements only the four IPaymentProvider members the tests reach,
 * storing through PaymentSourceRepo and ChargeRepo, and throws NotSupportedException from the
 * rest. PaymentFactoryTests builds one service provider lazily, creating the selroro_payment_test
 * database at that moment, and each test resolves the factory from its own scope of it.
 */
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using Selroro.Payment;
using Selroro.Payment.Interfaces;
using Selroro.Payment.Models;
using Selroro.Payment.Repo;
using Xunit;

namespace Selroro.Tests.Payment
{
    /// <summary>The caller's provider: keeps payment sources and charges through the library's repos.</summary>
    public class CardOnFileProvider : IPaymentProvider
    {
        private readonly PaymentSourceRepo _sources;
        private readonly ChargeRepo _charges;

        /// <summary>
        /// Both repos are constructor arguments, so the container must be able to resolve them when
        /// the factory builds this provider.
        /// </summary>
        public CardOnFileProvider(PaymentSourceRepo sources, ChargeRepo charges) { _sources = sources; _charges = charges; }

        /// <summary>
        /// An exact, case-sensitive match on "CARD"; the factory test expects GetProvider("PAYNOW")
        /// to return null, and that rests on this returning false.
        /// </summary>
        public bool IsPaymentSupported(string paymentMethodCode) => paymentMethodCode == "CARD";
        /// <summary>
        /// The key returned by Create is cast to int and written back onto the same object, so the
        /// caller can read the source again by its Id.
        /// </summary>
        public async Task<PaymentSource> CreatePaymentSourceAsync(PaymentSource src) { src.Id = (int)_sources.Create(src); return src; }
        public Task<PaymentSource> ReadPaymentSourceByIdAsync(int id) => _sources.ReadAsync(id);
        /// <summary>
        /// The same pattern as for sources; the test later reads the row back through
        /// ChargeRepo.Read with this Id.
        /// </summary>
        public async Task<Charge> CreateChargeAsync(Charge charge) { charge.Id = (int)_charges.Create(charge); return charge; }

        /// <summary>
        /// None of the tests reaches the remaining members, and each of them throws
        /// NotSupportedException.
        /// </summary>
        public Task<List<PaymentSource>> ReadPaymentSourcesByUserAsync(int userId) => throw new NotSupportedException();
        public Task<Charge> SendChargeToProviderAsync(Charge charge) => throw new NotSupportedException();
        public Task<PaymentSource> CreatePaymentSourceInProviderAsync(PaymentSource src) => throw new NotSupportedException();
        public Task<PaymentSource> DeletePaymentSourceAsync(PaymentSource src) => throw new NotSupportedException();
        public Task<PaymentSource> DeletePaymentSourceInProviderAsync(PaymentSource src) => throw new NotSupportedException();
        public Task<bool> ProviderAccountExistsAsync(int userId) => throw new NotSupportedException();
        public Task<bool> HasOwnershipAsync(PaymentSource src) => throw new NotSupportedException();
        public Task<bool> HasOwnershipAsync(int sourceId, int userId) => throw new NotSupportedException();
        public Task<ProviderAccount> ReadOrCreateProviderAccountAsync(int userId, string name, string phoneNumber) => throw new NotSupportedException();
        public Task<ProviderAccount> ReadProviderAccountByUserIdAsync(int userId) => throw new NotSupportedException();
        public Task<string> CreateAccountInProviderAsync(string name, string phoneNumber) => throw new NotSupportedException();
    }

    /// <summary>Job L4: a payment provider registered through DI is picked by PaymentFactory.</summary>
    public class PaymentFactoryTests
    {
        // AddPaymentProvider keeps its list in a static, so the services are registered once for all tests.
        private static readonly Lazy<IServiceProvider> Services = new(() =>
        {
            // This runs once, on the first access to Value from either test, and the database is
            // created at that point too.
            var services = new ServiceCollection();
            // ConnString receives the string built by Database(), which names a database that
            // already exists.
            services.Register(options => options.ConnString = Database());
            services.AddPaymentProvider<CardOnFileProvider>();
            return services.BuildServiceProvider();
        });

        private static string Database()
        {
            // The server and credentials come from SELRORO_TEST_DB; the connection opened below is
            // used only to run CREATE DATABASE.
            var builder = new MySqlConnectionStringBuilder(Environment.GetEnvironmentVariable("SELRORO_TEST_DB"));
            using (var db = new MySqlConnection(builder.ConnectionString))
            {
                db.Open();
                // IF NOT EXISTS lets repeated runs reuse the same database.
                using var create = new MySqlCommand("CREATE DATABASE IF NOT EXISTS selroro_payment_test", db);
                create.ExecuteNonQuery();
            }
            // The builder is pointed at the new database only after it exists, so the repos can
            // open the returned string.
            builder.Database = "selroro_payment_test";
            return builder.ConnectionString;
        }

        [Fact]
        public async Task Registered_provider_saves_a_payment_source_and_a_charge()
        {
            // Each test takes its own scope of the shared provider, so services registered as
            // scoped are fresh for each test.
            using var scope = Services.Value.CreateScope();
            var provider = scope.ServiceProvider.GetRequiredService<PaymentFactory>().GetProvider("CARD");

            var source = await provider.CreatePaymentSourceAsync(new PaymentSource { UserId = 7, PaymentMethodCode = "CARD", Last4 = "4242" });
            // The amount is carried by the "grand_total" entry (25.80), the description is "INV-1"
            // and the user is 7.
            var charge = await provider.CreateChargeAsync(new Charge(source, new Dictionary<string, object> { ["grand_total"] = 25.80m }, "INV-1", 7));

            Assert.Equal("4242", (await provider.ReadPaymentSourceByIdAsync(source.Id)).Last4);
            var saved = scope.ServiceProvider.GetRequiredService<ChargeRepo>().Read(charge.Id);
            // The expected currency "SGD" is not among the arguments passed above, so it is filled
            // in when the charge is built or saved.
            Assert.Equal((25.80m, "SGD", "INV-1", 7), (saved.Amount, saved.Currency, saved.Description, saved.UserId));
        }

        [Fact]
        public void Factory_picks_by_payment_method_and_refuses_an_unknown_or_empty_one()
        {
            using var scope = Services.Value.CreateScope();
            var factory = scope.ServiceProvider.GetRequiredService<PaymentFactory>();

            Assert.IsType<CardOnFileProvider>(factory.GetProvider("CARD"));
            // With no code, the factory still returns CardOnFileProvider, which is the only
            // provider registered here.
            Assert.IsType<CardOnFileProvider>(factory.GetProvider());
            // An unknown code returns null rather than throwing.
            Assert.Null(factory.GetProvider("PAYNOW"));
            // An empty string is rejected with ArgumentNullException, unlike the call with no
            // argument two lines above.
            Assert.Throws<ArgumentNullException>(() => factory.GetProvider(""));
        }
    }
}
