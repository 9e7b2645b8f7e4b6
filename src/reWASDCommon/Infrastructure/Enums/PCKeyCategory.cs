/*
 * Categories of PC-side keys and commands. Values run from 0 to 9, and JSON stores the names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum PCKeyCategory
{
    Normal,
    Blacklist,
    MouseAnalog,
    MouseDigital,
    Gamepad,
    GamepadStick,
    RewasdUserCommand,
    CMDUserCommand,
    GamepadTouchpad,
    GamepadGyroTilt
}
