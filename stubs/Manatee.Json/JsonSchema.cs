// Stand-in for Manatee.Json (not served here), handing on to NJsonSchema: a JSON schema that
// validates documents.
namespace Manatee.Json.Schema
{
    public class JsonSchema
    {
        private readonly NJsonSchema.JsonSchema _schema;

        internal JsonSchema(string schemaJson)
        {
            _schema = NJsonSchema.JsonSchema.FromJsonAsync(schemaJson).GetAwaiter().GetResult();
        }

        public SchemaValidationResults Validate(JsonValue json)
        {
            return new SchemaValidationResults(_schema.Validate(json.ToString()).Count == 0);
        }
    }
}
