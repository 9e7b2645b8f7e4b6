using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// Up to 128 profile info records of 204 bytes after the header; the code reads no field of them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_GET_PROFILE_INFO_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 204 * 128)]
        public byte[] Data;
    }
}
