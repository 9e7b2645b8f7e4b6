// Stand-in for Manatee.Json (not served here), handing on to NJsonSchema: a parsed JSON document.
using Newtonsoft.Json.Linq;

namespace Manatee.Json
{
    public class JsonValue
    {
        private readonly JToken _token;

        private JsonValue(JToken token)
        {
            _token = token;
        }

        /// <summary>
        /// Parses JSON text; malformed text throws.
        /// </summary>
        public static JsonValue Parse(string source)
        {
            return new JsonValue(JToken.Parse(source));
        }

        public override string ToString()
        {
            return _token.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
