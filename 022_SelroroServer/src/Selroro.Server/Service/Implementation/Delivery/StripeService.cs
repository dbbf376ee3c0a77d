/*
 * Wraps Stripe.NET calls for a customer: creating a Stripe customer from a token and email,
 * reloading that customer, and attaching a new card. Results are written back onto the
 * CustomerModel, so stripe_customer and stripe_customer_id are updated by each call.
 */
using Selroro.Server.Service.Model.Customer;
using Stripe;
using System.Web;

namespace Selroro.Server.Service.Implementation.Delivery
{
    public class StripeService
    {
        public void CreateCustomer(CustomerModel customer)
        {
            // Requires stripe_token to be set; its Id is used as the customer's initial payment
            // source.
            var customerOptions = new CustomerCreateOptions { SourceToken = customer.stripe_token.Id, Email = customer.email };
            var customerService = new CustomerService();
            customer.stripe_customer = customerService.Create(customerOptions);
            customer.stripe_customer_id = customer.stripe_customer.Id;
        }

        public void ReadCustomer(CustomerModel customer)
        {
            var customerService = new CustomerService();
            customer.stripe_customer = customerService.Get(customer.stripe_customer_id);
        }

        public void CreateCard(CustomerModel customer)
        {
            var cardOptions = new CardCreateOptions { SourceToken = customer.stripe_token.Id };
            var cardService = new CardService();
            // Adds the token as a card on the existing Stripe customer, then reloads that customer
            // so stripe_customer includes the new card.
            cardService.Create(customer.stripe_customer_id, cardOptions);
            ReadCustomer(customer);
        }
    }
}
