namespace Selroro.Server.Global;

/// <summary>Request paths of the files the server serves (Startup's file servers).</summary>
public static class URI
{
    /// <summary>The signature image that Location.Signature(name) holds, served from res/sign at /sign.</summary>
    public static string Signature(string name) => $"/sign/{name}.png";
}
