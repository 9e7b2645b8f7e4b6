using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The state to set for one profile, 2664 bytes (REWASD_CONTROLLER_SET_PROFILE_INFO_SIZE); the
    /// library only passes it on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_SET_PROFILE_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2664)]
        public byte[] Data;
    }
}
