using System;

namespace BelsaZo
{
    /// <summary>
    /// Bits of REWASD_CONTROLLER_PROFILE.DeviceStatFlags. Mouse and keyboard are bits 0 and 1, the
    /// NCONFIGFILE_DEVFLAGS_HAS_MOUSE / HAS_KEY values FillControllerInfos sets; the others follow in
    /// the order GetDeviceStatFlags lists them.
    /// </summary>
    [Flags]
    public enum DEVICE_STAT_FLAG : ulong
    {
        DETECTED_MOUSE = 1ul << 0,
        DETECTED_KEYBOARD = 1ul << 1,
        DETECTED_XBOX360 = 1ul << 2,
        DETECTED_XBOXONE = 1ul << 3,
        DETECTED_XBOXELITE = 1ul << 4,
        DETECTED_DS4 = 1ul << 5,
        DETECTED_DUALSENSE = 1ul << 6,
        DETECTED_DS3 = 1ul << 7,
        DETECTED_NAV = 1ul << 8,
        DETECTED_SWITCHPRO = 1ul << 9,
        DETECTED_JOYCON = 1ul << 10,
        DETECTED_STADIA = 1ul << 11,
        DETECTED_LOGITECH = 1ul << 12,
        DETECTED_STEAM = 1ul << 13,
        DETECTED_GAMECUBE = 1ul << 14,
        DETECTED_AZERON = 1ul << 15,
        DETECTED_NVIDIASHIELD = 1ul << 16,
        DETECTED_ANDROID = 1ul << 17,
        DETECTED_SNES = 1ul << 18,
        DETECTED_GENERIC = 1ul << 19,
        DETECTED_DUALANALOG = 1ul << 20,
        DETECTED_WII = 1ul << 21,
        DETECTED_FLYDIGI = 1ul << 22,
        DETECTED_NSO = 1ul << 23,
        DETECTED_HAPTICENGINE = 1ul << 24,
        DETECTED_RAZERWOLVERINE2 = 1ul << 25,
        DETECTED_GAMESIR = 1ul << 26,
        DETECTED_HORI = 1ul << 27,
    }
}
