using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// Room for 256 radio records after the header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_GET_RADIO_INFO_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public REWASD_RADIO_INFO[] Radios;
    }
}
