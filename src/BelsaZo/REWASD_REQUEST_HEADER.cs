using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The 8 bytes that start every request: its byte size and its RemapCommand.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_REQUEST_HEADER
    {
        public uint Size;
        public uint Command;
    }
}
