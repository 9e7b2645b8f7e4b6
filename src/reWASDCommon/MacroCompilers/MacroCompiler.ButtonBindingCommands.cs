/*
 * Builds small pieces of macro bytecode for a button binding and returns each as a byte array.
 * Most helpers return a fixed instruction sequence; the larger ones build a conditional header
 * followed by a guarded block. The 0xAE and 0xAC headers carry a 16-bit little-endian count of the
 * bytes after their length field, so every block is measured before its header is written. The
 * release helpers collect optional reset instructions for the virtual touchpad, the triggers and,
 * for a virtual DS3 only, buttons and d-pad, then emit them in a fixed order. Time arguments are
 * multiplied by 10 before encoding, and variable 0 serves as the counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;

namespace reWASDCommon.MacroCompilers;
public static partial class MacroCompiler
{
    public partial class MacroCompilerButtonBinding
    {
        /// <summary>
        /// True only when the compiled release macro is exactly one byte equal to 3. A longer array
        /// that starts with 3 returns false, because the length test comes first.
        /// </summary>
        internal bool IsMacroStopPressMacroAndRet()
        {
            if (CompiledReleaseMacroBytes.Length == 1 && CompiledReleaseMacroBytes[0] == 3)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as IsMacroStopPressMacroAndRet, but for a single byte 4. The two checks never
        /// both return true for the same array.
        /// </summary>
        internal bool IsMacroStopPressMacroResetAndRet()
        {
            if (CompiledReleaseMacroBytes.Length == 1 && CompiledReleaseMacroBytes[0] == 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Emits opcode 0x15 followed by duration × 10 as a 32-bit little-endian value. The byte
        /// parameter caps the product at 2550, so the top two bytes are always zero.
        /// </summary>
        private byte[] CompilePause(byte duration)
        {
            // Example: duration 25 gives temp 250, which encodes as FA 00 00 00. Duration 255
            // gives 2550, which encodes as F6 09 00 00.
            int temp = duration * 10;
            byte b1 = (byte)(temp & 0xFF);
            byte b2 = (byte)((temp >> 8) & 0xFF);
            byte b3 = (byte)((temp >> 16) & 0xFF);
            byte b4 = (byte)((temp >> 24) & 0xFF);
            return new byte[] { 0x15, b1, b2, b3, b4 };
        }

        /// <summary>
        /// The counter is variable 0. This is the same four-byte set-variable form as
        /// CompileSetVar(0, value), and it is the slot CompileCounterCheck and
        /// CompileToggleCounterCheckMax_PressMacro compare against.
        /// </summary>
        private byte[] CompileSetCounter(byte value)
        {
            return new byte[] { 0x96, 0, value, 0 };
        }

        /// <summary>
        /// Four-byte set instruction: opcode 0x96, variable index, value, then a zero byte. Several
        /// fixed sequences below embed this same shape inline, for example 0x96, variable, 0, 0 to
        /// clear a variable.
        /// </summary>
        private byte[] CompileSetVar(byte variable, byte value)
        {
            return new byte[] { 0x96, variable, value, 0 };

        }

        /// <summary>
        /// Conditional header on variable 26 whose length field is 1, so it governs exactly the
        /// single zero byte that ends the array. CompileReturnIfPressMacroRunning has the identical
        /// layout on variable 25.
        /// </summary>
        private byte[] CompileReturnIfReleaseMacroRunning()
        {
            return new byte[] { 0xAE, 26, 0x00, 0, 0b1, 0, 0 };
        }

        /// <summary>
        /// Builds a block guarded by an 0xAE test on variable 31. Inside the block, in order: the
        /// activator's hold jump-to-layer reset bytes when they apply, the stick toggle and axis
        /// resets, and the optional touchpad, trigger and DS3 button releases. It ends by clearing
        /// variable 31. The length written into the header must equal the exact byte total of
        /// everything after it, so each optional piece is compiled first and its length kept for
        /// the sum.
        /// </summary>
        private byte[] CompileReturnIfDoubleHoldMacroRunning(bool onlyJumpToLayer, ActivatorXBBinding activator, bool isVirtualDS3)
        {
            List<byte[]> allBytesList = new List<byte[]>();
            // The stick toggle reset and the axis reset are compiled and emitted unconditionally,
            // whatever flags the activator has.
            byte[] RESET_TOGGLE = ResetVirtualStickToggle();
            // 1. Release_Joystick_Axis
            byte[] VGC_ResetWheelAxis = ResetVirtualStickAxis(true);
            // 2. Release_Touchpad_Finger_Button
            byte[] VGC_TwoFingersRelease = null;
            int VGC_TwoFingersReleaseByteCodeLength = 0;
            // Each optional release is compiled only when the activator reports the matching macro
            // mapping. Otherwise its array stays null and its length stays 0, so it adds nothing
            // to len and is skipped at emission.
            if (activator.IsVirtualTouchpadMacroMappingPresent)
            {
                VGC_TwoFingersRelease = CompileVirtualGamepadTouchpadTwoFingersRelease();
                VGC_TwoFingersReleaseByteCodeLength = VGC_TwoFingersRelease.Length;
            }
            // 3. Release_RTrigger_LTrigger
            byte[] GamepadLeftTriggerButtonOpCode = null;
            int GamepadLeftTriggerButtonOpCodeLength = 0;
            // Both triggers use the same CompileVirtualGamepadTriggerButtonAbs call with only the
            // button changed. Left and right are decided independently, so either, both or neither
            // may appear.
            if (activator.IsGamepadLeftTriggerMacroSequencePresent)
            {
                GamepadLeftTriggerButtonOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_LEFT_TRIGGER, 0, false, 32768);
                GamepadLeftTriggerButtonOpCodeLength = GamepadLeftTriggerButtonOpCode.Length;
            }
            byte[] GamepadRightTriggerButtonOpCode = null;
            int GamepadRightTriggerButtonOpCodeLength = 0;

            if (activator.IsGamepadRightTriggerMacroSequencePresent)
            {
                GamepadRightTriggerButtonOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_RIGHT_TRIGGER, 0, false, 32768);
                GamepadRightTriggerButtonOpCodeLength = GamepadRightTriggerButtonOpCode.Length;
            }
            // 4. Release_B1_B2_B3_B4_B5_B6_BTN_DPAD_DOWN_BTN_DPAD_UP_BTN_DPAD_LEFT_BTN_DPAD_RIGHT - все только для DS3, на остальных кроме DS3 этот код не выполняется
            byte[] GamepadButton1OpCode = null;
            int GamepadButton1OpCodeLength = 0;
            byte[] GamepadButton2OpCode = null;
            int GamepadButton2OpCodeLength = 0;
            byte[] GamepadButton3OpCode = null;
            int GamepadButton3OpCodeLength = 0;
            byte[] GamepadButton4OpCode = null;
            int GamepadButton4OpCodeLength = 0;
            byte[] GamepadButton5OpCode = null;
            int GamepadButton5OpCodeLength = 0;
            byte[] GamepadButton6OpCode = null;
            int GamepadButton6OpCodeLength = 0;
            byte[] GamepadDpadDownOpCode = null;
            int GamepadDpadDownOpCodeLength = 0;
            byte[] GamepadDpadUpOpCode = null;
            int GamepadDpadUpOpCodeLength = 0;
            byte[] GamepadDpadLeftOpCode = null;
            int GamepadDpadLeftOpCodeLength = 0;
            byte[] GamepadDpadRightOpCode = null;
            int GamepadDpadRightOpCodeLength = 0;
            // When isVirtualDS3 is false, none of these ten arrays is compiled. All of their
            // lengths stay 0, which keeps the later guarded len additions and emissions
            // consistent.
            if (isVirtualDS3)
            {
                if (activator.IsGamepadButton1MacroSequencePresent)
                {
                    GamepadButton1OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_1, 0, false, 32768);
                    GamepadButton1OpCodeLength = GamepadButton1OpCode.Length;
                }
                if (activator.IsGamepadButton2MacroSequencePresent)
                {
                    GamepadButton2OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_2, 0, false, 32768);
                    GamepadButton2OpCodeLength = GamepadButton2OpCode.Length;
                }
                if (activator.IsGamepadButton3MacroSequencePresent)
                {
                    GamepadButton3OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_3, 0, false, 32768);
                    GamepadButton3OpCodeLength = GamepadButton3OpCode.Length;
                }
                if (activator.IsGamepadButton4MacroSequencePresent)
                {
                    GamepadButton4OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_4, 0, false, 32768);
                    GamepadButton4OpCodeLength = GamepadButton4OpCode.Length;
                }
                if (activator.IsGamepadButton5MacroSequencePresent)
                {
                    GamepadButton5OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_5, 0, false, 32768);
                    GamepadButton5OpCodeLength = GamepadButton5OpCode.Length;
                }
                if (activator.IsGamepadButton6MacroSequencePresent)
                {
                    GamepadButton6OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_6, 0, false, 32768);
                    GamepadButton6OpCodeLength = GamepadButton6OpCode.Length;
                }
                if (activator.IsGamepadDpadDownMacroSequencePresent)
                {
                    GamepadDpadDownOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_DOWN, 0, false, 32768);
                    GamepadDpadDownOpCodeLength = GamepadDpadDownOpCode.Length;
                }
                if (activator.IsGamepadDpadUpMacroSequencePresent)
                {
                    GamepadDpadUpOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_UP, 0, false, 32768);
                    GamepadDpadUpOpCodeLength = GamepadDpadUpOpCode.Length;
                }
                if (activator.IsGamepadDpadLeftMacroSequencePresent)
                {
                    GamepadDpadLeftOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_LEFT, 0, false, 32768);
                    GamepadDpadLeftOpCodeLength = GamepadDpadLeftOpCode.Length;
                }
                if (activator.IsGamepadDpadRightMacroSequencePresent)
                {
                    GamepadDpadRightOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_RIGHT, 0, false, 32768);
                    GamepadDpadRightOpCodeLength = GamepadDpadRightOpCode.Length;
                }
            }
            // 5. JumpToLayer - если есть то
            byte[] ActivatorCompiledResetHoldJumpToLayerMappingBytes = null;
            int ActivatorCompiledResetHoldJumpToLayerMappingBytesLength = 0;
            // The jump-to-layer reset bytes are taken only when all four conditions hold:
            // onlyJumpToLayer is set, a jump-to-shift exists, the current shift type is Hold, and
            // the compiled bytes are reported non-null. The array is reused from the activator's
            // binding, not compiled here.
            if (onlyJumpToLayer && // если не только в jump to layer - ничего не делаем
                activator.IsJumpToShiftPresent && activator.GetCurrentShiftType() == ActivatorShiftType.Hold
                && activator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull
            )
            {
                ActivatorCompiledResetHoldJumpToLayerMappingBytes = activator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes;
                ActivatorCompiledResetHoldJumpToLayerMappingBytesLength = ActivatorCompiledResetHoldJumpToLayerMappingBytes.Length;
            }

            // Trailer of the block. Its first four bytes have the CompileSetVar(31, 0) shape,
            // clearing the same variable the header tests, and one extra byte 4 follows.
            byte[] RET_RELEASE = new byte[] { 0x96, 31, 0x00, 0, 4 };

            // Sum of every byte emitted after the header, including the 5-byte trailer. Example:
            // with no optional pieces, len = toggle length + axis length + 5.
            int len = RESET_TOGGLE.Length + VGC_ResetWheelAxis.Length + VGC_TwoFingersReleaseByteCodeLength + GamepadLeftTriggerButtonOpCodeLength + GamepadRightTriggerButtonOpCodeLength + ActivatorCompiledResetHoldJumpToLayerMappingBytesLength + RET_RELEASE.Length;
            // The DS3 lengths are already 0 unless isVirtualDS3 is true, so this guard only
            // mirrors the one used when compiling them.
            if (isVirtualDS3)
            {
                len += GamepadButton1OpCodeLength;
                len += GamepadButton2OpCodeLength;
                len += GamepadButton3OpCodeLength;
                len += GamepadButton4OpCodeLength;
                len += GamepadButton5OpCodeLength;
                len += GamepadButton6OpCodeLength;
                len += GamepadDpadDownOpCodeLength;
                len += GamepadDpadUpOpCodeLength;
                len += GamepadDpadLeftOpCodeLength;
                len += GamepadDpadRightOpCodeLength;
            }
            // Six-byte header: opcode 0xAE, variable 31, two zero bytes, then len as low byte and
            // high byte. Values above 65535 would lose their upper bits here, so a block must stay
            // below that size.
            byte[] RET_IF_DOUBLE_HOLD = new byte[] { 0xAE, 31, 0x00, 0, Convert.ToByte(len & 0xFF), Convert.ToByte((len >> 8) & 0xFF) };
            allBytesList.Add(RET_IF_DOUBLE_HOLD);
            // Jump-to-layer bytes go first, right after the header. An empty array is skipped,
            // which matches its zero contribution to len.
            if (ActivatorCompiledResetHoldJumpToLayerMappingBytesLength > 0 && ActivatorCompiledResetHoldJumpToLayerMappingBytes != null)
            {
                allBytesList.Add(ActivatorCompiledResetHoldJumpToLayerMappingBytes);

            }
            // Emission order is fixed: toggle, axis, touchpad, left trigger, right trigger, then
            // DS3 buttons 1–6 and d-pad down, up, left, right. Each condition repeats the one used
            // at compile time, so what is emitted always matches what len counted.
            allBytesList.Add(RESET_TOGGLE);
            allBytesList.Add(VGC_ResetWheelAxis);
            if (activator.IsVirtualTouchpadMacroMappingPresent && VGC_TwoFingersReleaseByteCodeLength > 0)
            {
                allBytesList.Add(VGC_TwoFingersRelease);
            }

            if (activator.IsGamepadLeftTriggerMacroSequencePresent && GamepadLeftTriggerButtonOpCodeLength > 0)
            {
                allBytesList.Add(GamepadLeftTriggerButtonOpCode);
            }

            if (activator.IsGamepadRightTriggerMacroSequencePresent && GamepadRightTriggerButtonOpCodeLength > 0)
            {
                allBytesList.Add(GamepadRightTriggerButtonOpCode);
            }
            if (isVirtualDS3)
            {
                if (activator.IsGamepadButton1MacroSequencePresent && GamepadButton1OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton1OpCode);
                }
                if (activator.IsGamepadButton2MacroSequencePresent && GamepadButton2OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton2OpCode);
                }
                if (activator.IsGamepadButton3MacroSequencePresent && GamepadButton3OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton3OpCode);
                }
                if (activator.IsGamepadButton4MacroSequencePresent && GamepadButton4OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton4OpCode);
                }
                if (activator.IsGamepadButton5MacroSequencePresent && GamepadButton5OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton5OpCode);
                }
                if (activator.IsGamepadButton6MacroSequencePresent && GamepadButton6OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton6OpCode);
                }
                if (activator.IsGamepadDpadDownMacroSequencePresent && GamepadDpadDownOpCodeLength > 0)
                {
                    allBytesList.Add(GamepadDpadDownOpCode);
                }
                if (activator.IsGamepadDpadUpMacroSequencePresent && GamepadDpadUpOpCodeLength > 0)
                {
                    allBytesList.Add(GamepadDpadUpOpCode);
                }
                if (activator.IsGamepadDpadLeftMacroSequencePresent && GamepadDpadLeftOpCodeLength > 0)
                {
                    allBytesList.Add(GamepadDpadLeftOpCode);
                }
                if (activator.IsGamepadDpadRightMacroSequencePresent && GamepadDpadRightOpCodeLength > 0)
                {
                    allBytesList.Add(GamepadDpadRightOpCode);
                }
            }
            // The trailer must come last, because the header length was computed with it at the
            // end of the block.
            allBytesList.Add(RET_RELEASE);
            // Flattens the pieces in list order into one contiguous array.
            return allBytesList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Header on the given variable with length 5, which covers a clear of that variable (0x96,
        /// variable, 0, 0) and then a trailing byte 0x02. The array is 11 bytes.
        /// </summary>
        private byte[] CompileStopTurboMacroRunning(byte variable)
        {
            return new byte[] { 0xAE, variable, 0x00, 0, 0x05, 0, 0x96, variable, 0, 0, 0x02 };
        }

        /// <summary>
        /// Same layout as CompileReturnIfReleaseMacroRunning, but it tests variable 25 instead of
        /// 26.
        /// </summary>
        private byte[] CompileReturnIfPressMacroRunning()
        {
            return new byte[] { 0xAE, 25, 0x00, 0, 0b1, 0, 0 };
        }

        /// <summary>
        /// Emits a header on the variable followed by a clear of that same variable. The caller's
        /// own block of len bytes must be appended directly after the returned array.
        /// </summary>
        private byte[] CompileJmpIfVarZero(byte variable, ushort len)
        {
            // Adds 4 so the header length also covers the 4-byte clear inside the returned array.
            // Example: len 20 becomes 24, encoded as 18 00.
            len += 4;
            byte len1 = Convert.ToByte(len & 0xFF);
            byte len2 = Convert.ToByte((len >> 8) & 0xFF);
            return new byte[] { 0xAE, variable, 0x00, 0, len1, len2, 0x96, variable, 0, 0 };
        }

        /// <summary>
        /// Header on the variable with length 8, covering two set instructions: the counter
        /// (variable 0) set to 1, and the variable cleared to 0. The array is 14 bytes in total.
        /// </summary>
        private byte[] CompileResetCounterAfterHoldActivator(byte variable)
        {
            return new byte[] { 0xAE, variable, 0x00, 0, 0x08, 0, 0x96, 0x00, 1, 0, 0x96, variable, 0, 0 };
        }

        /// <summary>
        /// Always emits a 20-byte sequence guarded on variable 28. When compileTrigger is true and
        /// bitmask is non-zero, it also appends a 10-byte sequence that carries the bitmask, and
        /// the header length grows to cover it.
        /// </summary>
        private byte[] CompileRumbleStop(bool compileTrigger, ushort bitmask)
        {
            List<byte[]> allBytesList = new List<byte[]>();
            // The base 14 counts the bytes after the header's length field: a 4-byte clear of
            // variable 28 plus two 5-byte instructions starting with 80 and 81.
            byte len = 14;
            if (compileTrigger && bitmask != 0)
            {
                len += 10;
            }
            // The header length byte len sits at index 4. Every appended instruction therefore has
            // to be reflected in len before this array is built.
            byte[] VIBRATION_RESET = new byte[] { 0xAE, 28, 0x00, 0, len, 0, 0x96, 28, 0x00, 0, 80, 0xFF, 0x7F, 1, 0, 81, 0xFF, 0x7F, 1, 0 };
            allBytesList.Add(VIBRATION_RESET);
            if (compileTrigger && bitmask != 0)
            {
                // The bitmask is split low byte first. Example: 259 gives 259 % 256 = 3 and 259 /
                // 256 = 1, so the bytes are 03 01. The same two bytes are written for both
                // instructions in the array.
                byte[] RUMBLE_RESET = new byte[] { 0x52, (byte)(bitmask % 256), (byte)(bitmask / 256), 1, 0, 83, (byte)(bitmask % 256), (byte)(bitmask / 256), 1, 0 }; //reset rumble
                allBytesList.Add(RUMBLE_RESET);
            }
            return allBytesList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Collects the same optional release pieces as CompileReturnIfDoubleHoldMacroRunning,
        /// under the same conditions, but guards them with a test on the given variable. The header
        /// ends with an extra 0x05 byte, and the block finishes by setting the counter to 1 and
        /// clearing the variable, not variable 31. A change to either method's release list usually
        /// needs the same change in the other.
        /// </summary>
        private byte[] CompileResetCounterAfterDoubleHoldActivator(byte variable, bool onlyJumpToLayer, ActivatorXBBinding activator, bool isVirtualDS3)
        {
            List<byte[]> allBytesList = new List<byte[]>();
            byte[] RESET_TOGGLE = ResetVirtualStickToggle();
            // 1. Release_Joystick_Axis
            byte[] VGC_ResetWheelAxis = ResetVirtualStickAxis(true);
            // 2. Release_Touchpad_Finger_Button
            byte[] VGC_TwoFingersRelease = null;
            int VGC_TwoFingersReleaseByteCodeLength = 0;
            if (activator.IsVirtualTouchpadMacroMappingPresent)
            {
                VGC_TwoFingersRelease = CompileVirtualGamepadTouchpadTwoFingersRelease();
                VGC_TwoFingersReleaseByteCodeLength = VGC_TwoFingersRelease.Length;
            }
            // 3. Release_RTrigger_LTrigger
            byte[] GamepadLeftTriggerButtonOpCode = null;
            int GamepadLeftTriggerButtonOpCodeLength = 0;
            if (activator.IsGamepadLeftTriggerMacroSequencePresent)
            {
                GamepadLeftTriggerButtonOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_LEFT_TRIGGER, 0, false, 32768);
                GamepadLeftTriggerButtonOpCodeLength = GamepadLeftTriggerButtonOpCode.Length;
            }
            byte[] GamepadRightTriggerButtonOpCode = null;
            int GamepadRightTriggerButtonOpCodeLength = 0;

            if (activator.IsGamepadRightTriggerMacroSequencePresent)
            {
                GamepadRightTriggerButtonOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_RIGHT_TRIGGER, 0, false, 32768);
                GamepadRightTriggerButtonOpCodeLength = GamepadRightTriggerButtonOpCode.Length;
            }
            // 4. Release_B1_B2_B3_B4_B5_B6_BTN_DPAD_DOWN_BTN_DPAD_UP_BTN_DPAD_LEFT_BTN_DPAD_RIGHT - все только для DS3, на остальных кроме DS3 этот код не выполняется
            byte[] GamepadButton1OpCode = null;
            int GamepadButton1OpCodeLength = 0;
            byte[] GamepadButton2OpCode = null;
            int GamepadButton2OpCodeLength = 0;
            byte[] GamepadButton3OpCode = null;
            int GamepadButton3OpCodeLength = 0;
            byte[] GamepadButton4OpCode = null;
            int GamepadButton4OpCodeLength = 0;
            byte[] GamepadButton5OpCode = null;
            int GamepadButton5OpCodeLength = 0;
            byte[] GamepadButton6OpCode = null;
            int GamepadButton6OpCodeLength = 0;
            byte[] GamepadDpadDownOpCode = null;
            int GamepadDpadDownOpCodeLength = 0;
            byte[] GamepadDpadUpOpCode = null;
            int GamepadDpadUpOpCodeLength = 0;
            byte[] GamepadDpadLeftOpCode = null;
            int GamepadDpadLeftOpCodeLength = 0;
            byte[] GamepadDpadRightOpCode = null;
            int GamepadDpadRightOpCodeLength = 0;
            if (isVirtualDS3)
            {
                if (activator.IsGamepadButton1MacroSequencePresent)
                {
                    GamepadButton1OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_1, 0, false, 32768);
                    GamepadButton1OpCodeLength = GamepadButton1OpCode.Length;
                }
                if (activator.IsGamepadButton2MacroSequencePresent)
                {
                    GamepadButton2OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_2, 0, false, 32768);
                    GamepadButton2OpCodeLength = GamepadButton2OpCode.Length;
                }
                if (activator.IsGamepadButton3MacroSequencePresent)
                {
                    GamepadButton3OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_3, 0, false, 32768);
                    GamepadButton3OpCodeLength = GamepadButton3OpCode.Length;
                }
                if (activator.IsGamepadButton4MacroSequencePresent)
                {
                    GamepadButton4OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_4, 0, false, 32768);
                    GamepadButton4OpCodeLength = GamepadButton4OpCode.Length;
                }
                if (activator.IsGamepadButton5MacroSequencePresent)
                {
                    GamepadButton5OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_5, 0, false, 32768);
                    GamepadButton5OpCodeLength = GamepadButton5OpCode.Length;
                }
                if (activator.IsGamepadButton6MacroSequencePresent)
                {
                    GamepadButton6OpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_6, 0, false, 32768);
                    GamepadButton6OpCodeLength = GamepadButton6OpCode.Length;
                }
                if (activator.IsGamepadDpadDownMacroSequencePresent)
                {
                    GamepadDpadDownOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_DOWN, 0, false, 32768);
                    GamepadDpadDownOpCodeLength = GamepadDpadDownOpCode.Length;
                }
                if (activator.IsGamepadDpadUpMacroSequencePresent)
                {
                    GamepadDpadUpOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_UP, 0, false, 32768);
                    GamepadDpadUpOpCodeLength = GamepadDpadUpOpCode.Length;
                }
                if (activator.IsGamepadDpadLeftMacroSequencePresent)
                {
                    GamepadDpadLeftOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_LEFT, 0, false, 32768);
                    GamepadDpadLeftOpCodeLength = GamepadDpadLeftOpCode.Length;
                }
                if (activator.IsGamepadDpadRightMacroSequencePresent)
                {
                    GamepadDpadRightOpCode = CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_RIGHT, 0, false, 32768);
                    GamepadDpadRightOpCodeLength = GamepadDpadRightOpCode.Length;
                }
            }
            // 5. JumpToLayer - если есть то
            byte[] ActivatorCompiledResetHoldJumpToLayerMappingBytes = null;
            int ActivatorCompiledResetHoldJumpToLayerMappingBytesLength = 0;
            if (onlyJumpToLayer && // если не только в jump to layer - ничего не делаем
                activator.IsJumpToShiftPresent && activator.GetCurrentShiftType() == ActivatorShiftType.Hold
                && activator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull
            )
            {
                ActivatorCompiledResetHoldJumpToLayerMappingBytes = activator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes;
                ActivatorCompiledResetHoldJumpToLayerMappingBytesLength = ActivatorCompiledResetHoldJumpToLayerMappingBytes.Length;
            }


            // Equivalent to CompileSetCounter(1) followed by CompileSetVar(variable, 0). These are
            // the same 8 bytes that CompileResetCounterAfterHoldActivator places inside its
            // header.
            byte[] RESET_COUNTER = new byte[] { 0x96, 0x00, 1, 0, 0x96, variable, 0, 0 };

            // The leading 1 counts the 0x05 byte that ends the header, because that byte sits
            // after the length field. Example: with no optional pieces, len = 1 + toggle length +
            // axis length + 8.
            int len = 1 + RESET_TOGGLE.Length + VGC_ResetWheelAxis.Length + VGC_TwoFingersReleaseByteCodeLength + GamepadLeftTriggerButtonOpCodeLength + GamepadRightTriggerButtonOpCodeLength + ActivatorCompiledResetHoldJumpToLayerMappingBytesLength + RESET_COUNTER.Length;
            if (isVirtualDS3)
            {
                len += GamepadButton1OpCodeLength;
                len += GamepadButton2OpCodeLength;
                len += GamepadButton3OpCodeLength;
                len += GamepadButton4OpCodeLength;
                len += GamepadButton5OpCodeLength;
                len += GamepadButton6OpCodeLength;
                len += GamepadDpadDownOpCodeLength;
                len += GamepadDpadUpOpCodeLength;
                len += GamepadDpadLeftOpCodeLength;
                len += GamepadDpadRightOpCodeLength;
            }
            // Seven-byte header: opcode 0xAE, the variable, two zero bytes, len low and high, then
            // 0x05. That last byte is already included in len.
            byte[] RET_IF_DOUBLE_RELEASE = new byte[] { 0xAE, variable, 0x00, 0, Convert.ToByte(len & 0xFF), Convert.ToByte((len >> 8) & 0xFF), 0x05 };

            allBytesList.Add(RET_IF_DOUBLE_RELEASE);

            // Same emission order and the same length-and-flag guards as in
            // CompileReturnIfDoubleHoldMacroRunning, so the emitted bytes match the counted len.
            if (ActivatorCompiledResetHoldJumpToLayerMappingBytesLength > 0 && ActivatorCompiledResetHoldJumpToLayerMappingBytes != null)
            {
                allBytesList.Add(ActivatorCompiledResetHoldJumpToLayerMappingBytes);
            }
            allBytesList.Add(RESET_TOGGLE);
            allBytesList.Add(VGC_ResetWheelAxis);
            if (activator.IsVirtualTouchpadMacroMappingPresent && VGC_TwoFingersReleaseByteCodeLength > 0)
            {
                allBytesList.Add(VGC_TwoFingersRelease);
            }
            if (activator.IsGamepadLeftTriggerMacroSequencePresent && GamepadLeftTriggerButtonOpCodeLength > 0)
            {
                allBytesList.Add(GamepadLeftTriggerButtonOpCode);
            }

            if (activator.IsGamepadRightTriggerMacroSequencePresent && GamepadRightTriggerButtonOpCodeLength > 0)
            {
                allBytesList.Add(GamepadRightTriggerButtonOpCode);
            }

            if (isVirtualDS3)
            {
                if (activator.IsGamepadButton1MacroSequencePresent && GamepadButton1OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton1OpCode);
                }
                if (activator.IsGamepadButton2MacroSequencePresent && GamepadButton2OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton2OpCode);
                }
                if (activator.IsGamepadButton3MacroSequencePresent && GamepadButton3OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton3OpCode);
                }
                if (activator.IsGamepadButton4MacroSequencePresent && GamepadButton4OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton4OpCode);
                }
                if (activator.IsGamepadButton5MacroSequencePresent && GamepadButton5OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton5OpCode);
                }
                if (activator.IsGamepadButton6MacroSequencePresent && GamepadButton6OpCodeLength > 0)
                {
                    allBytesList.Add(GamepadButton6OpCode);
                }
                if (activator.IsGamepadDpadDownMacroSequencePresent && GamepadDpadDownOpCodeLength > 0)
                {
                    allBytesList.Add(GamepadDpadDownOpCode);
                }
                if (activator.IsGamepadDpadUpMacroSequencePresent && GamepadDpadUpOpCodeLength > 0)
                {
                    allBytesList.Add(GamepadDpadUpOpCode);
                }
                if (activator.IsGamepadDpadLeftMacroSequencePresent && GamepadDpadLeftOpCodeLength > 0)
                {
                    allBytesList.Add(GamepadDpadLeftOpCode);
                }
                if (activator.IsGamepadDpadRightMacroSequencePresent && GamepadDpadRightOpCodeLength > 0)
                {
                    allBytesList.Add(GamepadDpadRightOpCode);
                }
            }
            // The counter reset comes last, because len was summed with it at the end of the
            // block.
            allBytesList.Add(RESET_COUNTER);
            return allBytesList.SelectMany(x => x).ToArray();
        }
        /// <summary>
        /// Encodes time × 10 as a 16-bit little-endian value after a fixed four-byte prefix,
        /// followed by two zero bytes. Because 255 × 10 = 2550, the value always fits in the two
        /// bytes.
        /// </summary>
        private byte[] CompileCheckReleaseTime(byte time)
        {
            // Example: time 50 gives 500, which encodes as F4 01.
            int temp = time * 10;
            byte a1 = (byte)(temp & 0xFF);
            byte a2 = (byte)((temp >> 8) & 0xFF);
            return new byte[] { 0x18, 0x02, 0xAA, 0x02, a1, a2, 0x00, 0x00 };
        }


        /// <summary>
        /// Same encoding as CompileCheckReleaseTime, but with a different fixed prefix. Time 30
        /// gives 300, which encodes as 2C 01.
        /// </summary>
        private byte[] CompileCheckPressTime(byte time)
        {
            int temp = time * 10;
            byte a1 = (byte)(temp & 0xFF);
            byte a2 = (byte)((temp >> 8) & 0xFF);
            return new byte[] { 0x17, 0x01, 0xAC, 0x01, a1, a2, 0x00, 0x00 };
        }
        /// <summary>
        /// Counter comparison against variable 0 with a zero length field. Unlike the 0xAC header
        /// in CompileToggleCounterCheckMax_PressMacro, it guards no bytes after itself.
        /// </summary>
        private byte[] CompileCounterCheck(byte value)
        {
            return new byte[] { 0xAC, 0x00, value, 0x00, 0x00, 0x00 };
        }
        /// <summary>
        /// Builds an 0xAC test of counter variable 0 against maxCounter. The guarded block holds
        /// the requested releases and ends with 0x05 0x03. The inclusion of each piece depends only
        /// on the boolean arguments, not on an activator. The stick resets are optional here,
        /// whereas the double-hold methods always emit them.
        /// </summary>
        private byte[] CompileToggleCounterCheckMax_PressMacro(byte maxCounter, bool isGamepadStickPresent, bool isVirtualTouchpadPresent, bool isGamepadLeftTriggerMacroSequencePresent, bool isGamepadRightTriggerMacroSequencePresent, bool isVirtualDS3, bool isGamepadButton1MacroSequencePresent, bool isGamepadButton2MacroSequencePresent, bool isGamepadButton3MacroSequencePresent, bool isGamepadButton4MacroSequencePresent, bool isGamepadButton5MacroSequencePresent, bool isGamepadButton6MacroSequencePresent, bool isGamepadDpadDownMacroSequencePresent, bool isGamepadDpadUpMacroSequencePresent, bool isGamepadDpadLeftMacroSequencePresent, bool isGamepadDpadRightMacroSequencePresent)
        {
            List<byte[]> allBytesList = new List<byte[]>();
            // Two-byte trailer that ends the guarded block. It is counted in len from the start.
            byte[] ret_counter_max = new byte[] { 0x05, 0x03 };
            // Example: with every flag false, len stays 2, and the result is AC 00 maxCounter 00
            // 02 00 05 03, which is 8 bytes.
            int len = ret_counter_max.Length;
            byte[] VGC_Hold = null, VGC_RELEASE = null, VGC_RELEASE2 = null;
            // Lengths are added in the order touchpad, then stick, while emission below puts the
            // stick first. Only the total matters, so the two orders may differ.
            if (isVirtualTouchpadPresent)
            {
                VGC_Hold = CompileVirtualGamepadTouchpadTwoFingersRelease();
                len += VGC_Hold.Length;
            }
            // The stick flag adds both the toggle reset and the axis reset together; neither is
            // ever added without the other.
            if (isGamepadStickPresent)
            {
                VGC_RELEASE = ResetVirtualStickToggle();
                VGC_RELEASE2 = ResetVirtualStickAxis(true);
                len += VGC_RELEASE.Length;
                len += VGC_RELEASE2.Length;
            }

            byte[] LTriggerButtonOpCode = null;
            if (isGamepadLeftTriggerMacroSequencePresent)
            {
                LTriggerButtonOpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_LEFT_TRIGGER, 0, false, 32768);
                len += LTriggerButtonOpCode.Length;
            }

            byte[] RTriggerButtonOpCode = null;
            if (isGamepadRightTriggerMacroSequencePresent)
            {
                RTriggerButtonOpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_RIGHT_TRIGGER, 0, false, 32768);
                len += RTriggerButtonOpCode.Length;
            }
            byte[] GamepadButton1OpCode = null;
            byte[] GamepadButton2OpCode = null;
            byte[] GamepadButton3OpCode = null;
            byte[] GamepadButton4OpCode = null;
            byte[] GamepadButton5OpCode = null;
            byte[] GamepadButton6OpCode = null;
            byte[] GamepadDpadDownOpCode = null;
            byte[] GamepadDpadUpOpCode = null;
            byte[] GamepadDpadLeftOpCode = null;
            byte[] GamepadDpadRightOpCode = null;
            // The DS3 button flags are ignored unless isVirtualDS3 is true, both here and at
            // emission, so a flag without DS3 adds nothing.
            if (isVirtualDS3)
            {
                if (isGamepadButton1MacroSequencePresent)
                {
                    GamepadButton1OpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_1, 0, false, 32768);
                    len += GamepadButton1OpCode.Length;
                }
                if (isGamepadButton2MacroSequencePresent)
                {
                    GamepadButton2OpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_2, 0, false, 32768);
                    len += GamepadButton2OpCode.Length;
                }
                if (isGamepadButton3MacroSequencePresent)
                {
                    GamepadButton3OpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_3, 0, false, 32768);
                    len += GamepadButton3OpCode.Length;
                }
                if (isGamepadButton4MacroSequencePresent)
                {
                    GamepadButton4OpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_4, 0, false, 32768);
                    len += GamepadButton4OpCode.Length;
                }
                if (isGamepadButton5MacroSequencePresent)
                {
                    GamepadButton5OpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_5, 0, false, 32768);
                    len += GamepadButton5OpCode.Length;
                }
                if (isGamepadButton6MacroSequencePresent)
                {
                    GamepadButton6OpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_6, 0, false, 32768);
                    len += GamepadButton6OpCode.Length;
                }
                if (isGamepadDpadDownMacroSequencePresent)
                {
                    GamepadDpadDownOpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_DOWN, 0, false, 32768);
                    len += GamepadDpadDownOpCode.Length;
                }
                if (isGamepadDpadUpMacroSequencePresent)
                {
                    GamepadDpadUpOpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_UP, 0, false, 32768);
                    len += GamepadDpadUpOpCode.Length;
                }
                if (isGamepadDpadLeftMacroSequencePresent)
                {
                    GamepadDpadLeftOpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_LEFT, 0, false, 32768);
                    len += GamepadDpadLeftOpCode.Length;
                }
                if (isGamepadDpadRightMacroSequencePresent)
                {
                    GamepadDpadRightOpCode = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_RIGHT, 0, false, 32768);
                    len += GamepadDpadRightOpCode.Length;
                }
            }

            // Header: opcode 0xAC, counter variable 0, maxCounter, a zero byte, then len low and
            // high, covering every byte appended after it.
            byte[] count_change = new byte[] { 0xAC, 0x00, maxCounter, 0x00, Convert.ToByte(len & 0xFF), Convert.ToByte((len >> 8) & 0xFF) };
            allBytesList.Add(count_change);
            // Emission order: stick resets, touchpad, left trigger, right trigger, DS3 buttons
            // 1–6, d-pad down, up, left, right. Each test reuses the flag that decided whether the
            // piece was compiled, so no null array is added.
            if (isGamepadStickPresent)
            {
                allBytesList.Add(VGC_RELEASE);
                allBytesList.Add(VGC_RELEASE2);
            }
            if (isVirtualTouchpadPresent) allBytesList.Add(VGC_Hold);
            if (isGamepadLeftTriggerMacroSequencePresent)
            {
                allBytesList.Add(LTriggerButtonOpCode);
            }
            if (isGamepadRightTriggerMacroSequencePresent)
            {
                allBytesList.Add(RTriggerButtonOpCode);
            }
            if (isVirtualDS3)
            {
                if (isGamepadButton1MacroSequencePresent)
                {
                    allBytesList.Add(GamepadButton1OpCode);
                }
                if (isGamepadButton2MacroSequencePresent)
                {
                    allBytesList.Add(GamepadButton2OpCode);
                }
                if (isGamepadButton3MacroSequencePresent)
                {
                    allBytesList.Add(GamepadButton3OpCode);
                }
                if (isGamepadButton4MacroSequencePresent)
                {
                    allBytesList.Add(GamepadButton4OpCode);
                }
                if (isGamepadButton5MacroSequencePresent)
                {
                    allBytesList.Add(GamepadButton5OpCode);
                }
                if (isGamepadButton6MacroSequencePresent)
                {
                    allBytesList.Add(GamepadButton6OpCode);
                }
                if (isGamepadDpadDownMacroSequencePresent)
                {
                    allBytesList.Add(GamepadDpadDownOpCode);
                }
                if (isGamepadDpadUpMacroSequencePresent)
                {
                    allBytesList.Add(GamepadDpadUpOpCode);
                }
                if (isGamepadDpadLeftMacroSequencePresent)
                {
                    allBytesList.Add(GamepadDpadLeftOpCode);
                }
                if (isGamepadDpadRightMacroSequencePresent)
                {
                    allBytesList.Add(GamepadDpadRightOpCode);
                }
            }
            // The trailer goes last, after every release, matching the 2 bytes counted when len
            // was initialised.
            allBytesList.Add(ret_counter_max);
            // Concatenates the header, the releases and the trailer into the single returned
            // array.
            return allBytesList.SelectMany(x => x).ToArray();
        }
    }
}
