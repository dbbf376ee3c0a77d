/*
 * Self-hosted ServiceStack host that serves services under the api path. It registers a MySQL
 * OrmLite connection factory in the Funq container and enables AutoQuery with a custom service
 * base. CORS is allowed for localhost origins.
 */
using Funq;
using System;
using ServiceStack;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Selroro.Server.Service.Implementation.Addon;

namespace Selroro.Server {
    public class AutoQueryAppHost : AppSelfHostBase 
    {
        public override void Configure(Container container)
        {
            this.SetConfig(new HostConfig {
                HandlerFactoryPath = "api",
                MetadataRedirectPath = "metadata"
            });

            var dbFactory = new OrmLiteConnectionFactory(
                DB.ConnectionString(),
                MySqlDialect.Provider);

            // AutoQuery services open their database connections from this registered factory.
            container.Register<IDbConnectionFactory>(dbFactory);

            Plugins.Add(new AutoQueryFeature { AutoQueryServiceBaseType = typeof(Query.MyAutoQueryServiceBase) });
            Plugins.Add(new CorsFeature(allowedOrigins: "localhost*", allowedMethods: "GET, POST, PUT, DELETE, OPTIONS", allowedHeaders: "Content-Type, Authorization", allowCredentials: false));
        }
    }
}
