using System;

namespace Selroro.Server.Global;

public static class Config
{
    /// <summary>The licence server's API, from the setting Config__LICENSE_SVR_API.</summary>
    public static string LICENSE_SVR_API => Environment.GetEnvironmentVariable("Config__LICENSE_SVR_API");
}
