namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// The virtual gamepad a config emulates. Each value is the virtual type the compiler writes into
/// REWASD_CONTROLLER_PROFILE.VirtualType for it (Xbox360 1, XboxOneBT 2, DS3 20, DS4 23,
/// Switch Pro 48) and compares it with; the DualSense is the service's code 25, and
/// XboxSeriesXElite, which has no code in the code, follows the last. No member is 0, so a new
/// config sets its type.
/// </summary>
public enum VirtualGamepadType
{
    Xbox360 = 1,
    XboxOneBT = 2,
    SonyDualshock3 = 20,
    SonyDualshock4 = 23,
    DualSense = 25,
    NintendoSwitchPro = 48,
    XboxSeriesXElite,
}
