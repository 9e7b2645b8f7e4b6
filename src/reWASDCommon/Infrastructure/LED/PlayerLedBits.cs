/*
 * Byte flags with one bit for each of five player LEDs and one for the microphone. The flags
 * combine, e.g. Led1|Led3 = 5.
 */
using System;

namespace reWASDCommon.Infrastructure.LED
{
    [Flags]
    public enum PlayerLedBits : byte
    {
        None = 0,
        Led1 = 1 << 0,
        Led2 = 1 << 1,
        Led3 = 1 << 2,
        Led4 = 1 << 3,
        Led5 = 1 << 4,
        Microphone = 1 << 5
    }
}
