/*
 * Press state of a macro key step, serialized by name. InvalidType is 3.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum MacroKeyType
{
    Down,
    Up,
    SingleDown,
    InvalidType
}
