/*
 * Rewrites the Authorization header on requests under /api/telerik/reports. If the header contains
 * the word Bearer, that word is stripped and the remaining token becomes the whole header value,
 * and then the request continues down the pipeline.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Selroro.Server.Middleware;

public class TelerikMiddleware
{
    private readonly RequestDelegate _next;

    public TelerikMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    public async Task Invoke(HttpContext httpContext)
    {
        var request = httpContext.Request;
        if (request.Path.StartsWithSegments("/api/telerik/reports", StringComparison.OrdinalIgnoreCase) &&
            request.Headers.TryGetValue("Authorization", out var authKey) &&
            authKey.ToString().Contains("Bearer"))
        {
            request.Headers.Remove("Authorization");
            // Replace removes every occurrence of Bearer, not only a leading one; for example,
            // "Bearer abc" becomes "abc".
            var pureAuthKey = authKey.ToString().Replace("Bearer", string.Empty).Trim();
            request.Headers.Add("Authorization", pureAuthKey);
        }

        await _next.Invoke(httpContext);
    }
}
