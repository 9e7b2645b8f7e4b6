using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;

namespace reWASDCommon.JsonConverters
{
    /// <summary>
    /// Reads a mapping back as the shared table entry it was written from, since mappings are
    /// compared by reference: a KeyScanCodeV2 by its Description, a user command by its Id.
    /// </summary>
    public class BaseRewasdMappingConverter : JsonConverter
    {
        /// <summary>
        /// Writing is left to the serializer, which writes the opt-in properties.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(BaseRewasdMapping).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject jObject = JObject.Load(reader);

            if (jObject.Value<string>("MappedKeyType") == nameof(KeyScanCodeV2))
            {
                string description = jObject.Value<string>("Description") ?? "";
                // An unknown description reads as NoMap, as ActivatorXBBinding does for other
                // mappings.
                return KeyScanCodeV2.SCAN_CODE_TABLE.FirstOrDefault(x => x.Description == description) ?? KeyScanCodeV2.NoMap;
            }

            int commandId = jObject.Value<int?>("Id") ?? 0;
            return BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.FirstOrDefault(x => x.CommandId == commandId);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
