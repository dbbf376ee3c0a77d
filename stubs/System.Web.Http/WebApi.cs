// Stand-in for ASP.NET Web API 2 (System.Web.Http, .NET Framework only): the base class and the
// attributes that the older controllers carry. It routes nothing, and ASP.NET Core does not take these
// classes for its controllers, so the older controllers compile and get no route.
namespace System.Web.Http
{
    [Microsoft.AspNetCore.Mvc.NonController]
    public abstract class ApiController
    {
        public System.Net.Http.HttpRequestMessage Request { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RoutePrefixAttribute : Attribute
    {
        public RoutePrefixAttribute(string prefix) { Prefix = prefix; }

        public string Prefix { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class RouteAttribute : Attribute
    {
        public RouteAttribute() { }

        public RouteAttribute(string template) { Template = template; }

        public string Template { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HttpGetAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HttpPostAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HttpPutAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HttpDeleteAttribute : Attribute { }
}

namespace System.Web.Http.Description
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class ApiExplorerSettingsAttribute : Attribute
    {
        public bool IgnoreApi { get; set; }
    }
}
