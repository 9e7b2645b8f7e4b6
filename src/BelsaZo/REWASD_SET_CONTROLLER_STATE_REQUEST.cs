using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// Sets the input state of a controller: 28 bytes, then the 128-byte state union that
    /// REWASD_REQUEST_RESPONSE_Extensions.GetBytes writes for the request's Type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_SET_CONTROLLER_STATE_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public ulong Id;
        public uint Type;
        [MarshalAs(UnmanagedType.U1)]
        public bool Capture;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] Reserved;
        public REWASD_CONTROLLER_STATE State;
    }
}
