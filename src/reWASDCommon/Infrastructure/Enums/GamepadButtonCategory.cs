/*
 * Groups a gamepad control can belong to, from buttons and the D-pad to stick, trigger and gyro
 * tilt directions, zones and clicks.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum GamepadButtonCategory
{
    /// <summary>
    /// None is the first implicit member and so has the value 0, which makes it the default of an
    /// unset field.
    /// </summary>
    None,
    Button,
    Dpad,
    LeftStickDirection,
    LeftStickZone,
    LeftStickClick,
    RightStickDirection,
    RightStickZone,
    RightStickClick,
    LeftTriggerDirection,
    LeftTriggerZone,
    LeftTriggerClick,
    AdditionalStickDirection,
    AdditionalStickZone,
    RightTriggerDirection,
    RightTriggerZone,
    RightTriggerClick,
    Paddles,
    GyroTiltDirection,
    GyroTiltDirectionZone
}
