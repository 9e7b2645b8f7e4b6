using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// Controller options for the service, 64 bytes; the library only passes it on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_SET_CONTROLLER_OPTIONS_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
        public byte[] Data;
    }
}
