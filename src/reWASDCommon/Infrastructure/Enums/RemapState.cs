/*
 * Remapping state. The default value, 0, is NothingApplied, and JSON stores names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum RemapState
{
    NothingApplied,
    RemapOn,
    RemapOff
}
