/*
 * Newtonsoft converter that writes a Shift or Mask as the bare value of its first reported
 * property, and on read rebuilds the wrapper around that value.
 */
using Newtonsoft.Json;

namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// Reads and writes a wrapper such as Shift or Mask as the one object it holds.
    /// </summary>
    internal class UnionConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only these two wrapper types are claimed; every other type is left to other
            // converters.
            return objectType == typeof(Shift) || objectType == typeof(Mask);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null gives a null wrapper, not an empty one.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Relies on the property that reflection reports first being the one that holds the
            // value.
            var property = objectType.GetProperties()[0];
            var result = System.Activator.CreateInstance(objectType);
            property.SetValue(result, serializer.Deserialize(reader, property.PropertyType));
            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes the inner value alone, so the wrapper object never appears in the JSON.
            serializer.Serialize(writer, value.GetType().GetProperties()[0].GetValue(value));
        }
    }
}
