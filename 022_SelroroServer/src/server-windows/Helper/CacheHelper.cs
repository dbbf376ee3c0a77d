/*
 * Wraps the process-wide MemoryCache.Default in static get, set and delete calls; every Set stores
 * its value with an absolute expiry seven days after the call.
 */
using System;
using System.Runtime.Caching;

namespace Selroro.Server.Helper;

public static class CacheHelper
{
    public static object Get(string key)
    {
        var cache = MemoryCache.Default;
        return cache.Get(key);
    }
        
    public static void Set(string key, object value)
    {
        var cache = MemoryCache.Default;
        cache.Set(key, value, DateTimeOffset.Now.AddDays(7));
    }

    public static void Delete(string key)
    {
        var cache = MemoryCache.Default;
        if (cache.Contains(key))
            cache.Remove(key);
    }
}
