/*
 * Registers a customer purchase-history repository and three customer history services with the
 * dependency-injection container. Each is scoped, so one instance is shared within a scope.
 */
using Selroro.Server.Persistence.Implementation;
using Microsoft.Extensions.DependencyInjection;

namespace Selroro.Server.Service.Implementation.Customer
{
    public static class CustomerExtensions
    {
        public static IServiceCollection AddCustomerServices(this IServiceCollection services)
        {
            services.AddScoped<CustomerPurchaseHistoryRepo>();
            services.AddScoped<CustomerPurchaseHistoryItemizedService>();
            services.AddScoped<CustomerSpendHistoryService>();
            services.AddScoped<CustomerSpendHistoryItemizedService>();
            // Returning the collection lets registration calls be chained.
            return services;
        }
    }
}
