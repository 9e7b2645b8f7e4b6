/*
 * Kinds of step a macro can hold, written to JSON by name. InvalidType comes last, at 8.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum MacroItemType
{
    Key,
    Gamepad,
    GamepadStickAxis,
    GamepadTouchSwipe,
    GamepadTouchZoom,
    Pause,
    Rumble,
    Break,

    InvalidType
}
