/*
 * Builds a configuration from an in-memory dictionary alone, holding the selroro connection string
 * and its provider name under the ConnectionStrings:selroro section.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;

namespace Selroro.Server.Helper;

public class ConfigurationHelper
{
    public static IConfiguration ResolveConfiguration(IWebHostEnvironment environment)
    {
        var memoryJsonBuilder = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string>
                {
                    { "ConnectionStrings:selroro:connectionString", "server=127.0.0.1;database=selroro;userid=root;password=password;CharSet=utf8mb4;Sslmode=None" },
                    { "ConnectionStrings:selroro:providerName", "MySql.Data.MySqlClient" }
                });

        // The built IConfiguration holds only these two keys, because no JSON file or
        // environment-variable source is added to the builder.
        return memoryJsonBuilder.Build();
    }
}
