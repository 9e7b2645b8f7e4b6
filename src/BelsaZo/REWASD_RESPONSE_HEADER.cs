using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The 8 bytes that start every response: its byte size and the service's status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_RESPONSE_HEADER
    {
        public uint Size;
        public uint Status;
    }
}
