using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One profile as the service holds it: the header, 8 more bytes, then the profile.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_GET_PROFILE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserved;
        public REWASD_CONTROLLER_PROFILE Profile;
    }
}
