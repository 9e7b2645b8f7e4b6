using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions;

public static class VirtualGamepadTypeExtensions
{
    /// <summary>
    /// The controller type whose buttons and drawings the virtual gamepad shows: the Sony pads map
    /// to their USB types (the ones the touchpad checks know), the Xbox Series X Elite to the
    /// Elite 2.
    /// </summary>
    public static ControllerTypeEnum GetControllerType(this VirtualGamepadType virtualGamepadType)
    {
        return virtualGamepadType switch
        {
            VirtualGamepadType.Xbox360 => ControllerTypeEnum.Xbox360,
            VirtualGamepadType.XboxOneBT => ControllerTypeEnum.XboxOne,
            VirtualGamepadType.SonyDualshock3 => ControllerTypeEnum.SonyDualshock3,
            VirtualGamepadType.SonyDualshock4 => ControllerTypeEnum.SonyDualshock4USB,
            VirtualGamepadType.DualSense => ControllerTypeEnum.SonyDualSenseUSB,
            VirtualGamepadType.NintendoSwitchPro => ControllerTypeEnum.NintendoSwitchPro,
            VirtualGamepadType.XboxSeriesXElite => ControllerTypeEnum.XboxElite2,
            _ => ControllerTypeEnum.Unknown
        };
    }
}
