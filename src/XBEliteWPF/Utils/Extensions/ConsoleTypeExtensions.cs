/*
 * Maps a console type to the virtual gamepad type to emulate for it, as an extension method on
 * ConsoleType.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions;

public static class ConsoleTypeExtensions
{
    public static VirtualGamepadType GetVirtualControllerType(this ConsoleType consoleType)
    {
        // Any console type other than PS4 and NintendoSwitch falls back to XboxOneBT, the same
        // result as Xbox.
        return consoleType switch
        {
            ConsoleType.PS4 => VirtualGamepadType.SonyDualshock4,
            ConsoleType.Xbox => VirtualGamepadType.XboxOneBT,
            ConsoleType.NintendoSwitch => VirtualGamepadType.NintendoSwitchPro,
            _ => VirtualGamepadType.XboxOneBT
        };
    }
}
