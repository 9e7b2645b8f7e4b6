using Newtonsoft.Json;

namespace reWASDRelationsJSON_1_0
{
    /// <summary>
    /// Writes a relations file as JSON, in the same form as a config file (camelCase names, enums
    /// as camelCase strings, unset values left out).
    /// </summary>
    public static class Serialize
    {
        internal static JsonSerializerSettings Settings => reWASDConfigJSON_3_0.Serialize.Settings;

        public static string ToJson(this reWASDRelationsJson self)
        {
            return JsonConvert.SerializeObject(self, Settings);
        }
    }
}
