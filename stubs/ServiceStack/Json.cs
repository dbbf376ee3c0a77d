// Stand-in for ServiceStack.Common's JSON.parse (not served): JSON text to dictionaries, lists and
// plain values, handed on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace ServiceStack
{
    public static class JSON
    {
        public static object parse(string json) => json == null ? null : ToObject(JToken.Parse(json));

        private static object ToObject(JToken token) => token switch
        {
            JObject o => o.Properties().ToDictionary(p => p.Name, p => ToObject(p.Value)),
            JArray a => a.Select(ToObject).ToList(),
            JValue v => v.Value,
            _ => null
        };
    }
}
