// Stand-in for the ServiceStack host on ASP.NET Core (ServiceStack is not served): an app host set up
// by its Configure(Container) and its plugins, UseServiceStack answering the GET routes the plugins add
// under HandlerFactoryPath (query string bound to the request DTO, the answer written as JSON),
// CorsFeature, NetCoreAppSettings, the Funq container and ServiceStack's licence registration.
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using ServiceStack.OrmLite;

namespace Funq
{
    public class Container
    {
        private readonly Dictionary<Type, object> _instances = new();

        public void Register<T>(T instance) => _instances[typeof(T)] = instance;

        /// <summary>
        /// A type that was never registered makes the dictionary lookup throw KeyNotFoundException
        /// here, whereas Funq throws its own ResolutionException.
        /// </summary>
        public T Resolve<T>() => (T)_instances[typeof(T)];
    }
}

namespace ServiceStack
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path) => Path = path;

        public string Path { get; }
    }

    public class HostConfig
    {
        public string HandlerFactoryPath { get; set; }

        public string MetadataRedirectPath { get; set; }
    }

    public interface IAppSettings
    {
    }

    public class NetCoreAppSettings : IAppSettings
    {
        public NetCoreAppSettings(IConfiguration configuration) => Configuration = configuration;

        public IConfiguration Configuration { get; }
    }

    public interface IPlugin
    {
        void Register(AppHostBase appHost);
    }

    public interface IRequest
    {
        HttpContext HttpContext { get; }
    }

    internal class NetCoreRequest : IRequest
    {
        public NetCoreRequest(HttpContext httpContext) => HttpContext = httpContext;

        public HttpContext HttpContext { get; }
    }

    public static class RequestExtensions
    {
        /// <summary>The query string and form fields of the request.</summary>
        public static Dictionary<string, string> GetRequestParams(this IRequest request)
        {
            var http = request.HttpContext.Request;
            var result = http.Query.ToDictionary(q => q.Key, q => q.Value.ToString(), StringComparer.OrdinalIgnoreCase);
            if (http.HasFormContentType)
                foreach (var f in http.Form) result[f.Key] = f.Value.ToString();
            return result;
        }
    }

    public class Service
    {
        public IRequest Request { get; set; }
    }

    public abstract class AppHostBase
    {
        private readonly Dictionary<string, (Type DtoType, Func<object, IRequest, Task<object>> Handler)> _routes = new(StringComparer.OrdinalIgnoreCase);

        public Funq.Container Container { get; } = new();

        public HostConfig Config { get; private set; } = new();

        public IAppSettings AppSettings { get; set; }

        public List<IPlugin> Plugins { get; } = new();

        internal List<Action<HttpContext>> ResponseFilters { get; } = new();

        public abstract void Configure(Funq.Container container);

        public void SetConfig(HostConfig config) => Config = config;

        public void AddRoute(string path, Type dtoType, Func<object, IRequest, Task<object>> handler)
        {
            var prefix = string.IsNullOrEmpty(Config.HandlerFactoryPath) ? "" : "/" + Config.HandlerFactoryPath.Trim('/');
            _routes[prefix + "/" + path.Trim('/')] = (dtoType, handler);
        }

        internal async Task<bool> TryHandle(HttpContext context)
        {
            // Only GET requests whose path matches a registered route exactly are answered (case
            // ignored, trailing slash dropped), and every other request passes to the next
            // middleware. ServiceStack itself serves every HTTP verb and fills {Variable} segments
            // of a route path, which this stub does not.
            if (!HttpMethods.IsGet(context.Request.Method) || !_routes.TryGetValue(context.Request.Path.Value!.TrimEnd('/'), out var route))
                return false;
            var request = new NetCoreRequest(context);
            var dto = Activator.CreateInstance(route.DtoType);
            foreach (var (name, value) in request.GetRequestParams())
            {
                var property = route.DtoType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property is { CanWrite: true }) property.SetValue(dto, DbValues.FromDb(value, property.PropertyType));
            }
            var response = await route.Handler(dto, request);
            ResponseFilters.ForEach(filter => filter(context));
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(response));
            return true;
        }
    }

    public abstract class AppSelfHostBase : AppHostBase
    {
    }

    public static class ServiceStackAppBuilderExtensions
    {
        public static IApplicationBuilder UseServiceStack(this IApplicationBuilder app, AppHostBase appHost)
        {
            appHost.Configure(appHost.Container);
            appHost.Plugins.ForEach(plugin => plugin.Register(appHost));
            return app.Use(async (context, next) =>
            {
                if (!await appHost.TryHandle(context)) await next();
            });
        }
    }

    public class CorsFeature : IPlugin
    {
        private readonly string[] _allowedOrigins;
        private readonly string _allowedMethods, _allowedHeaders;
        private readonly bool _allowCredentials;

        public CorsFeature(string allowedOrigins, string allowedMethods, string allowedHeaders, bool allowCredentials)
        {
            _allowedOrigins = allowedOrigins.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            _allowedMethods = allowedMethods;
            _allowedHeaders = allowedHeaders;
            _allowCredentials = allowCredentials;
        }

        /// <summary>Each answer carries the CORS headers; an origin is allowed when it is listed ("*" all, a trailing "*" any rest).</summary>
        public void Register(AppHostBase appHost) => appHost.ResponseFilters.Add(context =>
        {
            // These filters run only after a GET route has been answered, so a preflight OPTIONS
            // request gets no CORS headers from this stub. ServiceStack's CorsFeature answers
            // preflight requests itself.
            var origin = context.Request.Headers.Origin.ToString();
            var allowed = _allowedOrigins.Contains("*") ? "*"
                : _allowedOrigins.Any(o => o.EndsWith('*') ? origin.StartsWith(o.TrimEnd('*'), StringComparison.OrdinalIgnoreCase) : o == origin) && origin != "" ? origin : null;
            if (allowed == null) return;
            context.Response.Headers.AccessControlAllowOrigin = allowed;
            context.Response.Headers.AccessControlAllowMethods = _allowedMethods;
            context.Response.Headers.AccessControlAllowHeaders = _allowedHeaders;
            if (_allowCredentials) context.Response.Headers.AccessControlAllowCredentials = "true";
        });
    }

    /// <summary>A service base type named by the AutoQueryFeature may be abstract: a plain subclass is made to run it.</summary>
    internal static class ServiceTypes
    {
        public static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            var module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("ServiceStack.Services." + type.Name), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("Services");
            return module.DefineType(type.Name + "Service", TypeAttributes.Public | TypeAttributes.Class, type).CreateType();
        }
    }

    /// <summary>ServiceStack's licence registration. No key is made or accepted here: an empty key registers
    /// nothing, and any other key is refused, as the stand-in cannot verify one.</summary>
    public static class Licensing
    {
        public static void RegisterLicense(string licenseKeyText)
        {
            if (!string.IsNullOrEmpty(licenseKeyText))
                throw new InvalidOperationException("The ServiceStack licence key is refused: the stand-in accepts none");
        }
    }
}
