using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The running state of one profile, 75784 bytes; GuiContext is the profile's, as in
    /// REWASD_CONTROLLER_PROFILE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_GET_PROFILE_STATE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        public ulong GuiContext;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 75784 - 16)]
        public byte[] Data;
    }
}
