using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The consumer-keys view of a controller state, 72 bytes; the code reads no field of it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_CONTROLLER_STATE_Consumer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
        public byte[] Keys;
    }
}
