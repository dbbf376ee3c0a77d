/*
 * Builds the shop info: the logo file as Base64 text when the file exists, plus the company name
 * from the cached config.
 */
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Infrastructure;
using System;
using System.IO;

namespace Selroro.Server.Service.Implementation.Shop
{
    public class ShopService
    {
        public ShopModel Read()
        {
            ShopModel m = new ShopModel();
            if (File.Exists(Location.Logo()))
            {
                var logoBytes = File.ReadAllBytes(Location.Logo());
                m.logo_base64 = Convert.ToBase64String(logoBytes);
            }
            // AppDb.config must already be loaded; if it is null this line throws.
            m.company_name = AppDb.config.company_name;

            return m;
        }
        
    }
}
