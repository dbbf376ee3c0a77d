// Stand-in for ServiceStack's string serializers (ServiceStack is not served): complex columns are
// written as JSON text, handed on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace ServiceStack.Text
{
    public interface IStringSerializer
    {
        To DeserializeFromString<To>(string serializedText);

        object DeserializeFromString(string serializedText, Type type);

        string SerializeToString<TFrom>(TFrom from);
    }
}

namespace ServiceStack.Serialization
{
    public class JsonDataContractSerializer : ServiceStack.Text.IStringSerializer
    {
        public To DeserializeFromString<To>(string serializedText) => JsonConvert.DeserializeObject<To>(serializedText);

        public object DeserializeFromString(string serializedText, Type type) => JsonConvert.DeserializeObject(serializedText, type);

        public string SerializeToString<TFrom>(TFrom from) => JsonConvert.SerializeObject(from);
    }
}
