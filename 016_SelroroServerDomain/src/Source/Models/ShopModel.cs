/*
 * Shop branding: logo as base64 text and the company name.
 */
namespace Selroro.Server.Domain.Models
{
    public class ShopModel
    {
        public string logo_base64 { get; set; }
        public string company_name { get; set; }
    }
}
