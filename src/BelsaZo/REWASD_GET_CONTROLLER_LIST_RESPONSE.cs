using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// Room for 512 controller records after the header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_GET_CONTROLLER_LIST_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public REWASD_CONTROLLER_INFO[] Controllers;
    }
}
