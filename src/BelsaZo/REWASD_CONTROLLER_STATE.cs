using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The driver's 128-byte controller state union. As in JALRALIA_KERNEL_REMAP, each view is a
    /// field of its own: GetBytes writes the view of the controller's type into the 128 bytes and
    /// FillWithBytes reads every view from them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_CONTROLLER_STATE
    {
        public REWASD_CONTROLLER_STATE_Gamepad Gamepad;
        public REWASD_CONTROLLER_STATE_Keyboard Keyboard;
        public REWASD_CONTROLLER_STATE_Mouse Mouse;
        public REWASD_CONTROLLER_STATE_Consumer Consumer;
    }
}
