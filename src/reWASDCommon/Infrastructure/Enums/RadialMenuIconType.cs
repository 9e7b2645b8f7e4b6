/*
 * Source of an icon. Unknown is -1, so Standard is 0 and User is 1, and an unset value reads as
 * Standard, not Unknown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum RadialMenuIconType
{
    Unknown = -1,
    Standard,
    User
}
