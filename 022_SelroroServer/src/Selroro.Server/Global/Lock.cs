/*
 * Provides one shared static object for callers to lock on.
 */
namespace Selroro.Server.Global;


public static class Lock
{
    public static readonly object _DRAWING = new object();
}
