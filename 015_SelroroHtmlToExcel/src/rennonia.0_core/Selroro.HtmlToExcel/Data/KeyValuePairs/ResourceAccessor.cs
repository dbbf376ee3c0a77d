/*
 * Lazily builds one shared ResourceManager over this assembly, with its base name looked up
 * through StringLookup, and reads a byte-array resource from it using a static culture that
 * callers may set first. A null culture lets the manager fall back to the current UI culture.
 */
using System.Reflection;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceAccessor
{
    private static global::System.Resources.ResourceManager resourceManager;
    private static global::System.Globalization.CultureInfo culture;


    internal ResourceAccessor() { }


    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if ((resourceManager == null))
        {
            resourceManager = new global::System.Resources.ResourceManager(StringLookup.ain(-2058704412), typeof(ResourceAccessor).Assembly);
        }
        return resourceManager;
    }


    internal static global::System.Globalization.CultureInfo GetCulture()
    {
        return culture;
    }


    /// <summary>
    /// Affects only later resource reads, not the manager that is already cached.
    /// </summary>
    internal static void SetCulture(global::System.Globalization.CultureInfo value)
    {
        culture = value;
    }


    internal static byte[] GetResourceBytes()
    {
        // A missing resource comes back as null, while a resource of another type makes the cast
        // throw.
        return (byte[])GetResourceManager().GetObject(StringLookup.ain(-2058704793), culture);
    }
}
