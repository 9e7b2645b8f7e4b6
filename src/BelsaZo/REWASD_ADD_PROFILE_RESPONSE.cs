using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The service's answer to an added profile: the session and profile ids it gave it, 14 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_ADD_PROFILE_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        public uint SessionId;
        public ushort ProfileId;
    }
}
