using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One trigger button of a macro entry and the controllers it is read on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_BUTTON_MASK
    {
        public ushort ButtonAndFlags;
        public ushort ControllerMask;
    }
}
