using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One Bluetooth radio of the service's radio list, 192 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_RADIO_INFO
    {
        /// <summary>
        /// Bit 0: LIAC, bit 1: sniff mode (REWASD_RADIO_INFO_Extensions).
        /// </summary>
        public uint Flags;
        /// <summary>
        /// The rest of the 192 bytes, which the code does not read.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 188)]
        public byte[] Reserved;
    }
}
