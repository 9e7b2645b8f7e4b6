using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;

namespace reWASDCommon.JsonConverters
{
    /// <summary>
    /// Writes a mask collection as a plain array. Reading adds the items through
    /// MaskItemCollection.Add, which a plain list read would skip, so the items get their ids.
    /// </summary>
    public class MaskItemCollectionConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(MaskItemCollection).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var collection = existingValue as MaskItemCollection ?? new MaskItemCollection();
            foreach (JToken token in JArray.Load(reader))
            {
                collection.Add(token.ToObject<MaskItem>(serializer));
            }

            return collection;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, ((MaskItemCollection)value).ToArray());
        }
    }
}
