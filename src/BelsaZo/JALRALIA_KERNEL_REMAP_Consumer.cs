using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The consumer-keys view of a kernel remap: one bit per key index, a set bit unmaps the key.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct JALRALIA_KERNEL_REMAP_Consumer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] UnmappedButtons;
    }
}
