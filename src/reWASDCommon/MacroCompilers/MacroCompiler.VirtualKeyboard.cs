using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.MacroCompilers
{
    /// <summary>
    /// The keyboard counterpart of MacroCompilerVirtualMouse: an analog input (stick direction,
    /// trigger, tilt direction) mapped to a key presses the key and repeats it while the input is
    /// held, faster the further the input is deflected in its direction.
    /// </summary>
    public static class MacroCompilerVirtualKeyboard
    {
        private const byte VarDeflection = 0x48;
        private const byte VarOtherAxis = 0x52;
        private const byte VarPause = 0x20;
        private const byte VarRandomPause = 0x21;

        /// <summary>
        /// The repeat pause runs from the base pause at full deflection up to base + this many ms
        /// at no deflection.
        /// </summary>
        private const byte SlowestExtraPauseInMs = 90;

        /// <summary>
        /// Press macro: the key goes down, then in a loop the input is read, the pause is worked
        /// out from its deflection (Fast 10 ms, Slow 10 or 50 ms, Native a random 24 to 36 ms, as
        /// the key repeat of macros) and the key is sent down again. The release stops the loop
        /// and resets the macro state. Returns null when the key is not a keyboard key or the
        /// button is not an analog input.
        /// </summary>
        public static byte[] CompileVirtualKeyboardAnalogBytes(ushort controllerIndexBitmask, bool isTiltMode, KeyboardData keyboardData,
            byte mappedKeyByte, GamepadButton gamepadButton, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, byte modeIndex)
        {
            if (!KeyScanCodeV2.IsMappedKeyByteKeyboard(mappedKeyByte))
                return null;

            byte[] readAxis = ReadDirectionDeflection(controllerIndexBitmask, isTiltMode, gamepadButton);
            if (readAxis == null)
                return null;

            byte basePause = 10;
            if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Slow && keyboardData.VirtualKeyboardRepeatValueInMs == 50)
                basePause = 50;

            var loop = new List<byte[]>
            {
                readAxis,
                new byte[]
                {
                    0xC3, VarDeflection, 0x04, 0x00, // not deflected this way:
                    0x96, VarDeflection, 0x00, 0x00, // deflection 0
                    0x96, VarPause, 0xFF, 0x7F,
                    0xB8, VarPause, VarDeflection,   // 32767 - deflection
                    0x9C, VarPause, SlowestExtraPauseInMs, 0x00,
                    0x9E, VarPause, 0xFF, 0x7F,      // * extra / 32767
                },
                keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Native
                    ? new byte[] { 0xD6, 0x18, 0x00, 0x24, 0x00, VarRandomPause, 0xB7, VarPause, VarRandomPause }
                    : new byte[] { 0x98, VarPause, basePause, 0x00 },
                new byte[]
                {
                    0x16, VarPause,                  // pause
                    0x3C, mappedKeyByte,             // key down again
                },
            };

            int loopSize = loop.Sum(x => x.Length);
            int jumpBack = -(loopSize + 3);
            loop.Add(new byte[] { 0x06, (byte)(jumpBack & 0xFF), (byte)((jumpBack >> 8) & 0xFF) });

            return new List<byte[]>
            {
                MacroCompiler.InitDeflection(ref deflectionPoints),
                new byte[] { 0x3C, mappedKeyByte },
            }.Concat(loop).SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Reads the input's axis into VarDeflection, signed so that a deflection in the button's
        /// own direction is positive (right and up are the positive stick directions; in tilt mode
        /// right and down). Null for a button without an analog axis.
        /// </summary>
        private static byte[] ReadDirectionDeflection(ushort controllerIndexBitmask, bool isTiltMode, GamepadButton gamepadButton)
        {
            byte maskLow = (byte)(controllerIndexBitmask % 256);
            byte maskHigh = (byte)(controllerIndexBitmask / 256);
            byte command;
            switch (gamepadButton)
            {
                case GamepadButton.BTN_LEFT_TRIGGER:
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    return new byte[] { 0x24, maskLow, maskHigh, VarDeflection, (byte)(gamepadButton == GamepadButton.BTN_LEFT_TRIGGER ? 0 : 1) };
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                    command = 0x2A;
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                    command = 0x2B;
                    break;
                case GamepadButton.BTN_GYRO_TILT_LEFT:
                case GamepadButton.BTN_GYRO_TILT_RIGHT:
                case GamepadButton.BTN_GYRO_TILT_UP:
                case GamepadButton.BTN_GYRO_TILT_DOWN:
                    if (!isTiltMode)
                        return null;
                    command = 0x2C;
                    break;
                default:
                    return null;
            }

            bool isAxisY = gamepadButton is GamepadButton.BTN_LEFT_THUMBSTICK_UP or GamepadButton.BTN_LEFT_THUMBSTICK_DOWN
                or GamepadButton.BTN_RIGHT_THUMBSTICK_UP or GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN
                or GamepadButton.BTN_GYRO_TILT_UP or GamepadButton.BTN_GYRO_TILT_DOWN;
            bool isNegative = command == 0x2C
                ? gamepadButton is GamepadButton.BTN_GYRO_TILT_LEFT or GamepadButton.BTN_GYRO_TILT_UP
                : gamepadButton is GamepadButton.BTN_LEFT_THUMBSTICK_LEFT or GamepadButton.BTN_LEFT_THUMBSTICK_DOWN
                    or GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT or GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN;

            // The stick read fills X then Y; for a Y direction the two variables are swapped so
            // the wanted axis lands in VarDeflection, as in the virtual mouse template.
            var read = new List<byte> { command, maskLow, maskHigh, isAxisY ? VarOtherAxis : VarDeflection, isAxisY ? VarDeflection : VarOtherAxis };
            if (isNegative)
                read.AddRange(new byte[] { 0xBE, VarDeflection });
            return read.ToArray();
        }
    }
}
