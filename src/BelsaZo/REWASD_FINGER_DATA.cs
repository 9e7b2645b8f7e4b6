using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One touchpad finger of the gamepad state: 6 bytes, so that REWASD_CONTROLLER_STATE_Gamepad
    /// packs into 128 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_FINGER_DATA
    {
        public ushort X;
        public ushort Y;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)]
        public byte[] Reserved;

        public static REWASD_FINGER_DATA CreateBlankInstance()
        {
            return new REWASD_FINGER_DATA { Reserved = new byte[2] };
        }
    }
}
