// Stand-in for Manatee.Json (not served here), handing on to NJsonSchema: turns a parsed document
// into a schema.
using Manatee.Json.Schema;

namespace Manatee.Json.Serialization
{
    public class JsonSerializer
    {
        /// <summary>
        /// Only schemas are read this way here.
        /// </summary>
        public T Deserialize<T>(JsonValue json)
        {
            return (T)(object)new JsonSchema(json.ToString());
        }
    }
}
