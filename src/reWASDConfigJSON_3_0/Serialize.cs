using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// Writes a config as JSON: camelCase names, enums as camelCase strings, unset values left out.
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

        public static string ToJson(this RewasdJson self)
        {
            return JsonConvert.SerializeObject(self, Settings);
        }
    }
}
