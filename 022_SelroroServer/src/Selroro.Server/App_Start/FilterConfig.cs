/*
 * Registers no global MVC filters, so the collection passed in is left as it was.
 */
using System.Web;
using System.Web.Mvc;

namespace Selroro.Server
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
        }
    }
}
