using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// The gamepad view of a kernel remap, 128 bytes. Each entry holds the target code plus one,
    /// and 0 leaves the input unmapped; Flags (REWASD_REMAP_FLAG) tells which parts apply.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct JALRALIA_KERNEL_REMAP_Gamepad
    {
        public uint Flags;
        /// <summary>
        /// One entry per JALRALIA_GAMEPAD_BUTTON index 0 to 31.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Buttons;
        public byte LeftTrigger;
        public byte RightTrigger;
        public byte LeftStickX;
        public byte LeftStickY;
        public byte RightStickX;
        public byte RightStickY;
        public JALRALIA_GAMEPAD_STICK_DEFLECTION LeftStickCurve;
        public JALRALIA_GAMEPAD_STICK_DEFLECTION RightStickCurve;
        public byte ScaleFactorLeftMotor;
        public byte ScaleFactorRightMotor;
        public byte ScaleFactorLeftTriggerMotor;
        public byte ScaleFactorRightTriggerMotor;
        /// <summary>
        /// Pads the view to the 128 bytes of the remap union.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
        public byte[] Reserved;

        public static JALRALIA_KERNEL_REMAP_Gamepad CreateBlankInstance()
        {
            return new JALRALIA_KERNEL_REMAP_Gamepad
            {
                Buttons = new byte[32],
                LeftStickCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance(),
                RightStickCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance(),
                Reserved = new byte[18]
            };
        }
    }
}
