/*
 * Adds the payment services to dependency injection. AddPaymentProvider registers each provider
 * type and records its assembly-qualified name in a static list. Register copies that list into
 * PaymentOptions for PaymentFactory.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Selroro.Payment.Interfaces;
using Selroro.Payment.Models;
using Selroro.Payment.Repo;
using System;
using System.Collections.Generic;

namespace Selroro.Payment
{
    public static class PaymentExtensions
    {
        /// <summary>
        /// Static, so one list is shared by every service collection in the process. It stays null
        /// until AddPaymentProvider is first called.
        /// </summary>
        private static List<string> Providers { get; set; }

        public static IServiceCollection Register(this IServiceCollection services, Action<PaymentExtendedOptions> extOptions)
        {
            // The lambda reads Providers when the options are first built, not when Register runs.
            // Providers added later in setup still appear, but with none added,
            // PaymentOptions.Providers is null.
            services.Configure<PaymentOptions>(
                options =>
                {
                    options.Providers = Providers;
                });

            services.Configure(extOptions);
            services.AddScoped<ChargeRepo>();
            services.AddScoped<PaymentSourceRepo>();
            services.AddScoped<ProviderAccountRepo>();
            services.AddScoped<PaymentFactory>();

            return services;
        }

        public static IServiceCollection AddPaymentProvider<TService>(this IServiceCollection services)
               where TService : class, IPaymentProvider
        {

            Providers ??= new List<string>();
            services.AddScoped<TService>();
            // Adding the same provider twice records its name twice. GetProvider(string) would
            // then find two matches and throw.
            Providers.Add(typeof(TService).AssemblyQualifiedName);

            return services;
        }
    }
}
