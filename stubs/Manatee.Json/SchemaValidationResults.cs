// Stand-in for Manatee.Json (not served here), handing on to NJsonSchema: the outcome of a
// validation.
namespace Manatee.Json.Schema
{
    public class SchemaValidationResults
    {
        internal SchemaValidationResults(bool isValid)
        {
            IsValid = isValid;
        }

        public bool IsValid { get; }
    }
}
