using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The keyboard view of a kernel remap: one bit per key index, a set bit unmaps the key.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct JALRALIA_KERNEL_REMAP_Keyboard
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] UnmappedKeys;
    }
}
