/*
 * Phone number pair nested as the customer object in the auth body built by AuthRequestMapper.
 */
namespace Selroro.License.Client.Model
{
    public class AuthCustomerModel
    {
        public string phone_country_code { get; set; }
        public string phone_no { get; set; }
    }
}
