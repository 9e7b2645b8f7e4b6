using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The input state of a controller: 56 bytes, then the 128-byte state union.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_GET_CONTROLLER_STATE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] Data;
        public REWASD_CONTROLLER_STATE State;
    }
}
