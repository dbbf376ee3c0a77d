/*
 * Reads any JSON token into a bool and writes bools back as plain JSON booleans. It claims only
 * properties typed bool, so bool? is not handled by CanConvert.
 */
using Newtonsoft.Json;
using System;

namespace EvveRia
{
    /// <summary>
    /// The terminal sends its flags either as JSON booleans or as strings ("true", "false", "1", "0").
    /// </summary>
    public class StringToBoolConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Boolean:
                    return (bool)reader.Value;
                case JsonToken.Integer:
                    // Any nonzero integer counts as true, so 2 or -1 read as true and only 0 reads
                    // as false.
                    return Convert.ToInt64(reader.Value) != 0;
                case JsonToken.String:
                    var text = ((string)reader.Value).Trim();
                    // Surrounding spaces are dropped, and only "1" or "true" in any letter case
                    // count as true, so "yes", "0" and "" all read as false.
                    return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                default:
                    // Null, floats and any other token read as false instead of throwing.
                    return false;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value);
        }
    }
}
