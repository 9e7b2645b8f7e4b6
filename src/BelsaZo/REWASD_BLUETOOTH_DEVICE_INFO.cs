using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One device found by a Bluetooth scan: 8 + 8 + 256 + 8 + 128 + 1 + 103 = 512 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE, CharSet = CharSet.Unicode)]
    public struct REWASD_BLUETOOTH_DEVICE_INFO
    {
        public ulong Address;
        public uint ClassOfDevice;
        public uint Reserved1;
        /// <summary>
        /// 128 wide characters, cut at the first null by the reader.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8 + 128)]
        public byte[] Reserved2;
        [MarshalAs(UnmanagedType.U1)]
        public bool Paired;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 103)]
        public byte[] Reserved3;
    }
}
