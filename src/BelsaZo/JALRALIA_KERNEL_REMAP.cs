using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Utils.Extensions;

namespace BelsaZo
{
    /// <summary>
    /// The driver's 128-byte remap union. Views that hold arrays cannot overlap in managed memory,
    /// so each view is a field of its own: GetBytes writes the view of the controller's kind into
    /// the 128 bytes, and FillWithBytes reads every view from them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct JALRALIA_KERNEL_REMAP
    {
        public JALRALIA_KERNEL_REMAP_Gamepad Gamepad;
        public JALRALIA_KERNEL_REMAP_Keyboard Keyboard;
        public JALRALIA_KERNEL_REMAP_Mouse Mouse;
        public JALRALIA_KERNEL_REMAP_Consumer Consumer;

        public JALRALIA_KERNEL_REMAP(byte[] bytes)
        {
            this.FillWithBytes(bytes);
        }

        /// <summary>
        /// Nothing remapped and no flag set: the gamepad view holds each input's own code, the
        /// other views zero with their arrays allocated.
        /// </summary>
        public static JALRALIA_KERNEL_REMAP CreateBlankInstance()
        {
            return new JALRALIA_KERNEL_REMAP
            {
                Gamepad = JALRALIA_KERNEL_REMAP_Gamepad.CreateBlankInstance(),
                Keyboard = new JALRALIA_KERNEL_REMAP_Keyboard { UnmappedKeys = new byte[32] },
                Consumer = new JALRALIA_KERNEL_REMAP_Consumer { UnmappedButtons = new byte[32] }
            };
        }
    }
}
