/*
 * Physical peripheral type, with Unknown at 0. JSON stores the name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum PeripheralPhysicalType
{
    Unknown,
    Keyboard,
    Mouse
}
