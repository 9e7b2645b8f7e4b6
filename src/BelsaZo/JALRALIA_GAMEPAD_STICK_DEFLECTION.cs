/*
 * Describes a stick response curve as two four-point arrays, one for each axis, laid out with the
 * boolean-size pack for marshalling.
 */
using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// A stick response curve of four points per axis, 32 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct JALRALIA_GAMEPAD_STICK_DEFLECTION
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] HorizontalPoint;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] VerticalPoint;

        /// <summary>
        /// A default instance leaves both arrays null; this one gives each axis four zeroed points,
        /// matching the SizeConst of its field.
        /// </summary>
        public static JALRALIA_GAMEPAD_STICK_DEFLECTION CreateBlankInstance()
        {
            return new JALRALIA_GAMEPAD_STICK_DEFLECTION
            {
                HorizontalPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[4],
                VerticalPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[4]
            };
        }
    }
}
