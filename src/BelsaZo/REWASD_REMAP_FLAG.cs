using System;

namespace BelsaZo
{
    /// <summary>
    /// Bits of JALRALIA_KERNEL_REMAP_Gamepad.Flags: which parts of the remap the driver applies.
    /// </summary>
    [Flags]
    public enum REWASD_REMAP_FLAG : uint
    {
        REWASD_REMAP_FLAG_BUTTONS = 1 << 0,
        REWASD_REMAP_FLAG_TRIGGERS = 1 << 1,
        REWASD_REMAP_FLAG_STICKS = 1 << 2,
        REWASD_REMAP_FLAG_MOTORS = 1 << 3,
        REWASD_REMAP_FLAG_LEDS = 1 << 4,
        REWASD_REMAP_FLAG_LOCK_PADDLES = 1 << 5,
        REWASD_REMAP_FLAG_TOUCHPAD = 1 << 6,
        REWASD_REMAP_FLAG_STICKS_RAW = 1 << 7,
    }
}
