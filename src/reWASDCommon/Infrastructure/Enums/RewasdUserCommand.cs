/*
 * Commands a user can invoke, from remap and power control to gyro resets, written to JSON by
 * name. Unknown is 0 and VirtualGyroReset is 18.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum RewasdUserCommand
{
    Unknown = 0,
    TurnRemapOff,
    TurnWirelessGamepadOff,
    CloseRewasdGui,
    GyroSwitch,
    TiltReset,
    GyroTiltToggleOnOff,
    Logout,
    Shutdown,
    Sleep,
    AntibossMode,
    Screenshot,
    CloseActiveTask,
    Hibernate,
    ReconnectToExternalTarget,
    GyroTiltTurnOn,
    GyroTiltTurnOff,
    RestartPC,
    VirtualGyroReset,

    /// <summary>
    /// Radial menu commands start at 130 and follow the same order as the overlay menu commands,
    /// each 129 higher. For example, Apply is 3 there and RadialMenuCommandApply is 132 here.
    /// </summary>
    RadialMenuCommandPreviousSector = 130,
    RadialMenuCommandNextSector,
    RadialMenuCommandApply,
    RadialMenuCommandBack,
    RadialMenuCommandUp,
    RadialMenuCommandDown,
    RadialMenuCommandRight,
    RadialMenuCommandLeft
}
