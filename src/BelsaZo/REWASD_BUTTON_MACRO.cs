using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One entry of the profile's button table, 32 bytes: where its press and release macros start
    /// in Macros, and the four buttons that start them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_BUTTON_MACRO
    {
        public uint PressMacro;
        public uint ReleaseMacro;
        public uint FeatureFlags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public REWASD_BUTTON_MASK[] Buttons;
        public byte Flags;
        public byte MaxVarNumber;
        public ushort MacroDelay;
    }
}
