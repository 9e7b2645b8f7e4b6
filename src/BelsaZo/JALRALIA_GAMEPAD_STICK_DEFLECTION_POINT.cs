using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One point of a stick response curve: how far the stick travels and the value sent for it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT
    {
        public ushort TravelDistance;
        public ushort NewValue;
    }
}
