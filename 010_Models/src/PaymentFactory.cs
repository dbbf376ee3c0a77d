/*
 * Chooses the payment provider for a payment method code. Provider names come from PaymentOptions,
 * in the order they were registered. Each name is turned into a Type and resolved from the
 * injected service provider each time a method is called.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Selroro.Payment.Interfaces;
using Selroro.Payment.Models;
using Selroro.Persistence.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Payment
{
    public class PaymentFactory
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly PaymentOptions _paymentOptions;

        public PaymentFactory(IServiceProvider serviceProvider, IOptions<PaymentOptions> paymentOptions)
        {
            _serviceProvider = serviceProvider;
            _paymentOptions = paymentOptions.Value;
        }

        public IPaymentProvider GetProvider(string paymentMethodCode)
        {
            // An empty string also throws ArgumentNullException, not only null.
            if (string.IsNullOrEmpty(paymentMethodCode))
            {
                throw new ArgumentNullException(nameof(paymentMethodCode));
            }

            List<IPaymentProvider> providers = new List<IPaymentProvider>();
            // A null Providers list throws here. A name Type.GetType cannot resolve makes
            // GetService throw. An unregistered type yields null, which then fails inside the
            // lambda below.
            foreach(string asm in _paymentOptions.Providers)
            {
                var t = Type.GetType(asm);
                providers.Add((IPaymentProvider)_serviceProvider.GetService(Type.GetType(asm)));
            }

            // Returns null when no provider supports the code. It throws InvalidOperationException
            // when two or more do, for example a card code claimed by two providers.
            return providers.SingleOrDefault(x => x.IsPaymentSupported(paymentMethodCode));
        }

        public IPaymentProvider GetProvider()
        {
            // A null list throws NullReferenceException here, not ArgumentNullException.
            if(_paymentOptions.Providers.Count <= 0)
            {
                throw new ArgumentNullException(nameof(_paymentOptions.Providers));
            }

           // Returns the provider registered first. With [A, B], A is returned whatever the
           // payment method is.
           return (IPaymentProvider)_serviceProvider.GetService(Type.GetType(_paymentOptions.Providers.First()));
        }
    }
}
