/*
 * Turns an activator's mapping into byte-encoded gamepad macro commands. The two public Compile
 * methods first check that the activator has no macro sequence and a suitable mapped key, and
 * return false without touching anything if it doesn't. Otherwise they clear the activator's four
 * cached compiled arrays and store new press and release byte streams in the press and release
 * fields. The private helpers each encode one command as a small array: a delay, a loop counter, a
 * loop jump, a conditional jump, rumble, or a key down or up. Multi-byte values are little-endian,
 * and a helper returns null when its input gives no command.
 */
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class MacroCompilerActivatorBinding
        {
            /// <summary>
            /// Handles only a stick or gyro tilt direction that is mapped to a virtual gamepad
            /// direction and has no macro sequence. After it runs, the one-key and reset-hold
            /// caches are left null, and the press and release caches hold the compiled direction
            /// bytes. If the press compile gives null, both caches become empty arrays rather than
            /// null, and the method still returns true. The deflectionPoints list is passed by ref
            /// to the press compiler, which may add to it.
            /// </summary>
            public bool CompileStickDirectionToVirtualDirection(ushort controllerIndexBitmask, bool isTiltMode, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool additionalStickNativeMode, Performance performance, byte modeIndex = 0)
            {
                if (!_activator.GamepadButton.IsAnyStickOrGyroTiltDirection() 
                    || _activator.MacroSequence.Count != 0 
                    || !KeyScanCodeV2.IsMappedVirtualGamepadDirection(_activator.MappedKeyBytes))
                {
                    return false;
                }

                var macroSequencePressList = new List<byte[]>();
                var macroSequenceReleaseList = new List<byte[]>();

                // Each cached array is cleared before recompiling, so no output from an earlier
                // compile of another kind stays on the activator next to the new direction bytes.
                if (IsActivatorCompiledPressMacroBytesNotNull)
                {
                    _activatorCompiledPressMacroBytes = null;
                }

                if (IsActivatorCompiledReleaseMacroBytesNotNull)
                {
                    _activatorCompiledReleaseMacroBytes = null;
                }

                if (IsActivatorCompiledOneKeyMappingBytesNotNull)
                {
                    _activatorCompiledOneKeyMappingBytes = null;
                }

                if (IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                {
                    _activatorCompiledResetHoldJumpToLayerMappingBytes = null;
                }

                // Press and release are built independently, but the release bytes are queued only
                // when the press bytes exist, so the two caches stay paired.
                var activatorCompiledPressMacroBytes = MacroCompiler.CompileDirectionToVirtualDirectionPressBytes(controllerIndexBitmask, isTiltMode, _activator.MappedKeyBytes, _activator.GamepadButton, ref deflectionPoints, additionalStickNativeMode, performance, modeIndex);
                var activatorCompiledReleaseMacroBytes = MacroCompiler.CompileDirectionToVirtualDirectionReleaseBytes(isTiltMode, _activator.MappedKeyBytes, _activator.GamepadButton);

                if (activatorCompiledPressMacroBytes != null)
                {
                    macroSequencePressList.Add(activatorCompiledPressMacroBytes);
                    macroSequenceReleaseList.Add(activatorCompiledReleaseMacroBytes);
                }

                // Flattening the lists gives a single contiguous array; an empty list yields a
                // zero-length array, not null.
                _activatorCompiledPressMacroBytes = macroSequencePressList.SelectMany(bytes => bytes).ToArray();
                _activatorCompiledReleaseMacroBytes = macroSequenceReleaseList.SelectMany(bytes => bytes).ToArray();

                return true;
            }

            /// <summary>
            /// Same flow as the direction compile, but it requires a keyboard mapped key and an
            /// enabled virtual keyboard repeat rate. The mapped key is cast to a single byte for
            /// the analog compiler. The release side is always the fixed one-byte buffer below, not
            /// a compiled counterpart.
            /// </summary>
            public bool CompileKeyboardAnalog(ushort controllerIndexBitmask, bool isTiltMode, KeyboardData keyboardData, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, byte modeIndex)
            {
                if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Disabled
                     || _activator.MacroSequence.Count != 0
                    || !KeyScanCodeV2.IsMappedKeyByteKeyboard(_activator.MappedKeyBytes))
                {
                    return false;
                }

                var macroSequencePressList = new List<byte[]>();
                var macroSequenceReleaseList = new List<byte[]>();
                // Fixed release payload, added to the release list only when press bytes were
                // produced.
                var releaseBytesBuffer = new byte[] { 4 };

                if (IsActivatorCompiledPressMacroBytesNotNull)
                {
                    _activatorCompiledPressMacroBytes = null;
                }

                if (IsActivatorCompiledReleaseMacroBytesNotNull)
                {
                    _activatorCompiledReleaseMacroBytes = null;
                }

                if (IsActivatorCompiledOneKeyMappingBytesNotNull)
                {
                    _activatorCompiledOneKeyMappingBytes = null;
                }

                if (IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                {
                    _activatorCompiledResetHoldJumpToLayerMappingBytes = null;
                }

                var activatorCompiledPressMacroBytes = MacroCompilerVirtualKeyboard.CompileVirtualKeyboardAnalogBytes(controllerIndexBitmask, isTiltMode, keyboardData, (byte)_activator.MappedKeyBytes, _activator.GamepadButton, ref deflectionPoints, modeIndex);

                if (activatorCompiledPressMacroBytes != null)
                {
                    macroSequencePressList.Add(activatorCompiledPressMacroBytes);
                    macroSequenceReleaseList.Add(releaseBytesBuffer);
                }

                _activatorCompiledPressMacroBytes = macroSequencePressList.SelectMany(bytes => bytes).ToArray();
                _activatorCompiledReleaseMacroBytes = macroSequenceReleaseList.SelectMany(bytes => bytes).ToArray();

                return true;
            }

            /// <summary>
            /// Smallest timing in the dictionary, including zeros. Enumerable.Min throws
            /// InvalidOperationException on an empty dictionary, so callers must pass at least one
            /// entry.
            /// </summary>
            private uint GetMinKeyTiming(ref Dictionary<KeyScanCodeV2, uint> keyDict)
            {
                return keyDict.Min(b => b.Value);
            }

            /// <summary>
            /// Returns the smallest timing above zero, or 0 when every entry is zero or the
            /// dictionary is empty. For example, {A:0, B:40, C:25} gives 25.
            /// </summary>
            private uint GetMinNonZeroKeyTiming(ref Dictionary<KeyScanCodeV2, uint> keyDict)
            {
                // Tests whether a nonzero entry exists before calling Min, which would throw on an
                // empty filtered sequence.
                if (keyDict.Where(b => b.Value != 0).FirstOrDefault().Key != null)
                {
                    return keyDict.Where(b => b.Value != 0).Min(b => b.Value);
                }

                return 0;
            }

            /// <summary>
            /// True when the value cannot be stored in the two bytes used by 16-bit fields. For
            /// example, 65535 gives false and 65536 gives true.
            /// </summary>
            private bool IsLongValue(uint value)
            {
                return value > ushort.MaxValue;
            }

            /// <summary>
            /// Integer division by ten that truncates, so 2005 gives 200. A null pause or a zero
            /// duration gives 0.
            /// </summary>
            private uint GetPauseDuration(MacroPause macroPause)
            {
                if (macroPause == null)
                {
                    return 0;
                }

                if (macroPause.Duration == 0)
                {
                    return 0;
                }

                return macroPause.Duration / 10;
            }

            /// <summary>
            /// Same scaling as GetPauseDuration, applied to a rumble's duration: 1234 gives 123,
            /// and null or zero gives 0.
            /// </summary>
            private uint GetRumbleDuration(MacroRumble macroRumble)
            {
                if (macroRumble == null)
                {
                    return 0;
                }

                if (macroRumble.Duration == 0)
                {
                    return 0;
                }

                return macroRumble.Duration / 10;
            }

            /// <summary>
            /// Builds a five-byte delay command: the delay opcode followed by the unscaled Duration
            /// as four little-endian bytes. For example, 300 gives 2C 01 00 00 after the opcode. A
            /// null pause or zero duration gives null.
            /// </summary>
            private byte[] CompilePause(MacroPause macroPause)
            {
                if (macroPause == null)
                {
                    return null;
                }

                if (macroPause.Duration == 0)
                {
                    return null;
                }

                uint ticksValue = macroPause.Duration;

                var firstByte = (byte)((ticksValue & 0xFF));
                var secondtByte = (byte)((ticksValue >> 8) & 0xFF);
                var thirdByte = (byte)((ticksValue >> 16) & 0xFF);
                var fortByte = (byte)((ticksValue >> 24) & 0xFF);

                return new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_DELAY, firstByte, secondtByte, thirdByte, fortByte };
            }

            /// <summary>
            /// Builds a four-byte command made of a fixed opcode, the loop variable, and the count
            /// as two little-endian bytes. For example, loopVar 3 with count 300 gives {150, 3, 44,
            /// 1}.
            /// </summary>
            private byte[] CompileSetLoopCounter(byte loopVar, uint loopCount)
            {
                // If loopCount not between 1 and 65535 loop command will not be include in macro sequence

                if (loopCount == 0)
                {
                    return null;
                }

                // Counts above 65535 would lose their upper bytes in the two-byte field, so they
                // are rejected.
                if (IsLongValue(loopCount))
                {
                    return null;
                }

                var firstByte = (byte)((loopCount & 0xFF));
                var secondtByte = (byte)((loopCount >> 8) & 0xFF);

                return new byte[] { 150, loopVar, firstByte, secondtByte };
            }

            /// <summary>
            /// The offset argument is the jump distance measured before this block is emitted. Each
            /// branch subtracts its own length (4 or 9) so the jump also skips back over the bytes
            /// written here. Negative results are encoded as two's-complement 16-bit values,
            /// because masking an int keeps the low bits. For example, offset -20 in the no-pause
            /// branch gives -24, which is E8 FF.
            /// </summary>
            private byte[] CompileRepeatLoopCounter(uint repeatPauseInMs, int offset)
            {
                // CompileRepeatLoopCounter can compile pause command or jump command

                // Example with usinng pause command
                // 15 D0 07 00 00 -- pause for 2000 ms
                // 09 11 FAFF -- jump (FFFAFF - offset for 6 bytes 09 11 FA FF)

                // Example with ignore pause command
                // 09 11 FCFF -- jump (FFFCFF - offset for 4 bytes 09 11 FC FF)

                byte[] bytes;

                if (repeatPauseInMs == 0)
                {
                    bytes = new byte[4];

                    bytes[0] = (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_JMP_LOOP;
                    // Variable 17 (0x11) is the same loop variable that
                    // CompileRepeatSetLoopCounter sets.
                    bytes[1] = 17;

                    var firstByte = (byte)(((offset - 4) & 0xFF));
                    var secondtByte = (byte)(((offset - 4) >> 8) & 0xFF);

                    bytes[2] = firstByte;
                    bytes[3] = secondtByte;
                }
                else
                {
                    // Nine bytes: a five-byte delay command followed by the four-byte jump, with
                    // the delay placed before the jump.
                    bytes = new byte[9];

                    bytes[0] = (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_DELAY;

                    var firstByte = (byte)((repeatPauseInMs & 0xFF));
                    var secondtByte = (byte)((repeatPauseInMs >> 8) & 0xFF);
                    var thirdByte = (byte)((repeatPauseInMs >> 16) & 0xFF);
                    var fortByte = (byte)((repeatPauseInMs >> 24) & 0xFF);

                    bytes[1] = firstByte;
                    bytes[2] = secondtByte;
                    bytes[3] = thirdByte;
                    bytes[4] = fortByte;

                    bytes[5] = (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_JMP_LOOP;
                    bytes[6] = 17;

                    firstByte = (byte)(((offset - 9) & 0xFF));
                    secondtByte = (byte)(((offset - 9) >> 8) & 0xFF);

                    bytes[7] = firstByte;
                    bytes[8] = secondtByte;
                }


                return bytes;
            }

            /// <summary>
            /// A count below 2 gives null, so a single run emits no counter. The count is written
            /// as four little-endian bytes; for example, 1000 gives E8 03 00 00.
            /// </summary>
            private byte[] CompileRepeatSetLoopCounter(uint repeatCount)
            {
                if (repeatCount < 2)
                {
                    return null;
                }

                var firstByte = (byte)((repeatCount & 0xFF));
                var secondtByte = (byte)((repeatCount >> 8) & 0xFF);
                var thirdByte = (byte)((repeatCount >> 16) & 0xFF);
                var fourthByte = (byte)((repeatCount >> 24) & 0xFF);

                // Command 0x97 - SETLOOPCOUNTER 17 (with LOOPVAR - 0x11)
                return new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_SET_COUNT, 17, firstByte, secondtByte, thirdByte, fourthByte };
            }

            /// <summary>
            /// Identical encoding to CompilePause, but it takes a raw millisecond value instead of
            /// a MacroPause. Zero gives null rather than a zero-length delay.
            /// </summary>
            private byte[] CompilePauseDuration(uint durationInMs)
            {
                if (durationInMs == 0)
                {
                    return null;
                }

                var firstByte = (byte)((durationInMs & 0xFF));
                var secondtByte = (byte)((durationInMs >> 8) & 0xFF);
                var thirdByte = (byte)((durationInMs >> 16) & 0xFF);
                var fortByte = (byte)((durationInMs >> 24) & 0xFF);

                return new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_DELAY, firstByte, secondtByte, thirdByte, fortByte };
            }

            private byte[] CompileJmpGreatOrEqualToNextMacros(byte breakVar, byte compareValue, int offset)
            {
                // jump if breakVar[i][j] >= compareValue to next set subsequent macros

                var offsetFirstByte = (byte)((offset & 0xFF));
                // The offset is truncated to 16 bits, little-endian. The command layout is opcode,
                // variable, compare value, a zero byte, and then the offset bytes, six bytes in
                // all.
                var offsetSecondByte = (byte)((offset >> 8) & 0xFF);

                return new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_JMP_GREATEREQ_LOOP, breakVar, compareValue, 0, offsetFirstByte, offsetSecondByte };
            }

            /// <summary>
            /// Each motor command is five bytes: opcode, controller mask low byte, controller mask
            /// high byte, the constant 1, and the speed. The result is 10 bytes, or 20 when trigger
            /// motors are present.
            /// </summary>
            private byte[] CompileRumble(List<int> controllerBitmaskList, byte rumbleLeftMotorSpeed, byte rumbleRightMotorSpeed, bool controllerTriggerRumbleMotorPresent, byte rumbleLeftTriggerSpeed, byte rumbleRightTriggerSpeed)
            {
                // 50 FF 7F 01 FC - set rumble left motor
                // 51 FF 7F 01 FC - set rumble right motor

                // 52 - Left trigger rumble
                // 53 - Right trigger rumble

                var bytesList = new List<byte[]>();
                
                byte lowControllerMaskByte = 255; // 0xFF
                byte highControllerMaskByte = 127; // 0x7F

                // Only a single nonzero bitmask replaces the default mask bytes. An empty list,
                // several entries, or a zero entry all keep 255/127. For example, 258 splits into
                // low 2 and high 1.
                if (controllerBitmaskList.Count == 1 && controllerBitmaskList[0] != 0)
                {
                    lowControllerMaskByte = (byte)(controllerBitmaskList[0] % 256);
                    highControllerMaskByte = (byte)(controllerBitmaskList[0] / 256);
                }
                
                
                var macroCompiledRumbleLeftMotorBytes = new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_LEFT_MOTOR, lowControllerMaskByte, highControllerMaskByte, 1, rumbleLeftMotorSpeed , (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_RIGHT_MOTOR, lowControllerMaskByte, highControllerMaskByte, 1, rumbleRightMotorSpeed };
                bytesList.Add(macroCompiledRumbleLeftMotorBytes);

                // Compile trigger rumble if controller supports
                if (controllerTriggerRumbleMotorPresent)
                {
                    var macroCompiledRumbleCompiledTriggerBytes = new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_TRIGGER_LEFT_MOTOR, lowControllerMaskByte, highControllerMaskByte, 1, rumbleLeftTriggerSpeed, (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_TRIGGER_RIGHT_MOTOR, lowControllerMaskByte, highControllerMaskByte, 1, rumbleRightTriggerSpeed };
                    bytesList.Add(macroCompiledRumbleCompiledTriggerBytes);
                }

                return bytesList.SelectMany(x => x).ToArray();
            }

            /// <summary>
            /// Emits left and right motor commands with the default mask bytes. Duration only
            /// decides whether anything is emitted; it is not encoded in these bytes.
            /// </summary>
            private byte[] CompileRumble(MacroRumble macroRumble)
            {
                if (macroRumble == null)
                {
                    return null;
                }

                if (macroRumble.Duration == 0)
                {
                    return null;
                }

                var macroCompiledRumbleLeftMotorBytes = new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_LEFT_MOTOR, 255, 127, 1, macroRumble.MotorLeft, (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_RIGHT_MOTOR, 255, 127, 1, macroRumble.MotorRight };

                return macroCompiledRumbleLeftMotorBytes;
            }

            /// <summary>
            /// Sets all four motors to speed 0 with the default mask, as one 20-byte array. Unlike
            /// CompileRumble, it always includes the trigger motors.
            /// </summary>
            private byte[] CompileRumbleStop()
            {
                var bytesList = new List<byte[]>();

                var macroCompiledRumbleStop = new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_LEFT_MOTOR, 255, 127, 1, 0, (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_RIGHT_MOTOR, 255, 127, 1, 0, (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_TRIGGER_LEFT_MOTOR, 255, 127, 1, 0, (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_TRIGGER_RIGHT_MOTOR, 255, 127, 1, 0};
                bytesList.Add(macroCompiledRumbleStop);

                return bytesList.SelectMany(x => x).ToArray();
            }

            /// <summary>
            /// Mouse buttons use the mouse-down opcode with their service button index, and every
            /// other valid key uses the key-down opcode with its scan code index. Either index is
            /// cast to byte, so only its low eight bits are kept. A null binding or an invalid scan
            /// code gives null.
            /// </summary>
            private byte[] CompileKeyDown(MacroKeyBinding macroKey)
            {
                if (macroKey == null)
                {
                    return null;
                }

                if (!KeyScanCodeV2.IsValid(macroKey.KeyScanCode))
                {
                    return null;
                }

                if (macroKey.KeyScanCode.IsMouseDigital)
                {
                    var firstByte = KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(macroKey.KeyScanCode);
                    return new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_MOUSE_SEND_DOWN, (byte)firstByte };
                }
                else
                {
                    var firstByte = KeyScanCodeV2.GetIndex(macroKey.KeyScanCode);
                    return new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_SEND_DOWN, (byte)firstByte };
                }
            }

            /// <summary>
            /// Mirror of CompileKeyDown, using the up opcodes. The mouse-or-keyboard decision and
            /// the index lookups must match those in CompileKeyDown, so that a release targets the
            /// same key or button as its press.
            /// </summary>
            private byte[] CompileKeyUp(MacroKeyBinding macroKey)
            {
                if (macroKey == null)
                {
                    return null;
                }

                if (!KeyScanCodeV2.IsValid(macroKey.KeyScanCode))
                {
                    return null;
                }

                if (macroKey.KeyScanCode.IsMouseDigital)
                {
                    var firstByte = KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(macroKey.KeyScanCode);
                    return new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_MOUSE_SEND_UP, (byte)firstByte };
                }
                else
                {
                    var firstByte = KeyScanCodeV2.GetIndex(macroKey.KeyScanCode);
                    return new byte[] { (byte)JALRALIA_GAMEPAD_MACRO_COMMAND.JALRALIA_GAMEPAD_COMMAND_SEND_UP, (byte)firstByte };
                }
            }
        }
    }
}
