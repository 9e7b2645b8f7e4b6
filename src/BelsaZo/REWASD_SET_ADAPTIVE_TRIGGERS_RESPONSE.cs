using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The service's answer, a header alone.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_SET_ADAPTIVE_TRIGGERS_RESPONSE
    {
        public REWASD_RESPONSE_HEADER Header;
    }
}
