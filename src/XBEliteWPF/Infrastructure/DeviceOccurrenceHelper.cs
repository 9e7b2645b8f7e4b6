/*
 * Maps each device kind to one driver DEVICE_STAT_FLAG value, so a kind can be cast to ulong and
 * used directly as a bit in a detected-devices mask. The enum members carry no values of their
 * own; each copies its flag. Adding a kind therefore means adding a member that points at an
 * existing DEVICE_STAT_FLAG.
 */
using BelsaZo;

namespace XBEliteWPF.Infrastructure
{
    /// <summary>
    /// Which kinds of device were seen, as statistics. ConvertEnumToStatsType ORs these values into
    /// REWASD_CONTROLLER_PROFILE.DeviceStatFlags, so each one is the driver's DEVICE_STAT_FLAG bit.
    /// </summary>
    public static class DeviceOccurrenceHelper
    {
        /// <summary>
        /// The ulong backing type matches the flag mask, so a flag above bit 31 fits without being
        /// cut off when cast.
        /// </summary>
        public enum E_ControllerOccurrence : ulong
        {
            Mouse = (ulong)DEVICE_STAT_FLAG.DETECTED_MOUSE,
            /// <summary>
            /// PC stands for the keyboard flag; mice have their own member above.
            /// </summary>
            PC = (ulong)DEVICE_STAT_FLAG.DETECTED_KEYBOARD,
            Xbox360 = (ulong)DEVICE_STAT_FLAG.DETECTED_XBOX360,
            XboxOne = (ulong)DEVICE_STAT_FLAG.DETECTED_XBOXONE,
            XboxElite = (ulong)DEVICE_STAT_FLAG.DETECTED_XBOXELITE,
            SonyDualShock4 = (ulong)DEVICE_STAT_FLAG.DETECTED_DS4,
            SonyDualSense = (ulong)DEVICE_STAT_FLAG.DETECTED_DUALSENSE,
            SonyDualshock3 = (ulong)DEVICE_STAT_FLAG.DETECTED_DS3,
            SonyPS3Navigation = (ulong)DEVICE_STAT_FLAG.DETECTED_NAV,
            SwitchPro = (ulong)DEVICE_STAT_FLAG.DETECTED_SWITCHPRO,
            SwitchJoyCon = (ulong)DEVICE_STAT_FLAG.DETECTED_JOYCON,
            GoogleStadia = (ulong)DEVICE_STAT_FLAG.DETECTED_STADIA,
            LogitechFlightYoke = (ulong)DEVICE_STAT_FLAG.DETECTED_LOGITECH,
            Steam = (ulong)DEVICE_STAT_FLAG.DETECTED_STEAM,
            GameCubeController = (ulong)DEVICE_STAT_FLAG.DETECTED_GAMECUBE,
            Azeron = (ulong)DEVICE_STAT_FLAG.DETECTED_AZERON,
            NVidiaShield = (ulong)DEVICE_STAT_FLAG.DETECTED_NVIDIASHIELD,
            Android = (ulong)DEVICE_STAT_FLAG.DETECTED_ANDROID,
            /// <summary>
            /// Several members use flag names that differ from their own, such as RetroBit for the
            /// SNES flag; the code pairs them only through these casts.
            /// </summary>
            RetroBit = (ulong)DEVICE_STAT_FLAG.DETECTED_SNES,
            GenericGamepad = (ulong)DEVICE_STAT_FLAG.DETECTED_GENERIC,
            Thrustmaster = (ulong)DEVICE_STAT_FLAG.DETECTED_DUALANALOG,
            WiiController = (ulong)DEVICE_STAT_FLAG.DETECTED_WII,
            Flydigi = (ulong)DEVICE_STAT_FLAG.DETECTED_FLYDIGI,
            RetroOfficialNintendo = (ulong)DEVICE_STAT_FLAG.DETECTED_NSO,
            EngineController = (ulong)DEVICE_STAT_FLAG.DETECTED_HAPTICENGINE,
            RazerWolverine2 = (ulong)DEVICE_STAT_FLAG.DETECTED_RAZERWOLVERINE2,
            GameSirG7 = (ulong)DEVICE_STAT_FLAG.DETECTED_GAMESIR,
            HoriOfficialPCController = (ulong)DEVICE_STAT_FLAG.DETECTED_HORI
        }
    }
}
