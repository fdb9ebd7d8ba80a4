using System;
using System.Collections.Specialized;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GALLANIX.WebServer.Handlers
{
    /// <summary>
    /// Reads a JSON object as name/value pairs: a string member gives its text, any other its JSON.
    /// </summary>
    public class NameValueCollectionConverter : JsonConverter<NameValueCollection>
    {
        /// <inheritdoc />
        public override NameValueCollection Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            NameValueCollection pairs = new NameValueCollection();
            foreach (JsonProperty member in JsonElement.ParseValue(ref reader).EnumerateObject())
            {
                pairs.Add(member.Name, member.Value.ValueKind == JsonValueKind.String ? member.Value.GetString() : member.Value.GetRawText());
            }

            return pairs;
        }

        /// <inheritdoc />
        public override void Write(Utf8JsonWriter writer, NameValueCollection value, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }
    }
}
