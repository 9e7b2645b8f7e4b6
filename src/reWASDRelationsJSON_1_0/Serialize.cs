using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace reWASDRelationsJSON_1_0
{
    /// <summary>
    /// Writes a relations file as JSON: camelCase names, enums as camelCase strings, unset values
    /// left out.
    /// </summary>
    public static class Serialize
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter(new CamelCaseNamingStrategy()) }
        };

        public static string ToJson(this reWASDRelationsJson self)
        {
            return JsonConvert.SerializeObject(self, Settings);
        }
    }
}
