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

        /// <summary>
        /// Every input on its own code (button i on i + 1, triggers 33/34, sticks 35-38), motors at
        /// 100, no flag set: nothing is remapped.
        /// </summary>
        public static JALRALIA_KERNEL_REMAP_Gamepad CreateBlankInstance()
        {
            var buttons = new byte[32];
            for (var i = 0; i < buttons.Length; i++)
                buttons[i] = (byte)(i + 1);
            return new JALRALIA_KERNEL_REMAP_Gamepad
            {
                Buttons = buttons,
                LeftTrigger = 33,
                RightTrigger = 34,
                LeftStickX = 35,
                LeftStickY = 36,
                RightStickX = 37,
                RightStickY = 38,
                ScaleFactorLeftMotor = 100,
                ScaleFactorRightMotor = 100,
                ScaleFactorLeftTriggerMotor = 100,
                ScaleFactorRightTriggerMotor = 100,
                LeftStickCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance(),
                RightStickCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance(),
                Reserved = new byte[18]
            };
        }
    }
}
