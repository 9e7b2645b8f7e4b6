using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One contact of the touchpad and touchscreen states.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_TOUCH_FINGER
    {
        public byte Id;
        public ushort X;
        public ushort Y;
    }
}
