/*
 * Commands with fixed numbers covering shifts, slots, overlay display modes and hiding the radial
 * menu, serialized to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum RewasdHiddenServiceCommand
{
    Shift0Activated = 0,
    Shift1Activated = 1,

    /// <summary>
    /// The numbers 2 to 20 have no member here. Slot1Activated through Slot4Activated take 22 to
    /// 25.
    /// </summary>
    ShiftLastActivated = 21,
    Slot1Activated = 22,
    Slot2Activated = 23,
    Slot3Activated = 24,
    Slot4Activated = 25,

    //overlay display modes
    OverlayShowGamepad = 26,
    OverlayShowMappings = 27,
    OverlayShowMappingDescriptions = 28,

    OverlayHideRadialMenu = 29,

    Shift1ActivatedToggle = 30,
    ShiftLastActivatedToggle = 50
}
