/*
 * Compiles two kinds of macro loop fragments into byte commands for the activator binding.
 * CompileLoopGoto builds a block with one section per usable mask condition. Each section is a
 * conditional jump over commands that zero keys, virtual gamepad buttons, triggers, stick axes and
 * touchpad touches, ending with a 0x00 byte. The block then adds key commands, a keyboard-repeat
 * pause or random command, an optional gyro command pair, and a backward jump to its own first
 * byte. CompileLoopPause compiles one slice of a pause and shortens both the shared pauseDuration
 * and the per-key timings in keyDict through their ref parameters, so what is left after one call
 * is the input for the next; CompileLoopPauseWithRumble adds a rumble command to that slice.
 * Multi-byte offsets and values are written low byte first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class MacroCompilerActivatorBinding
        {
            /// <summary>
            /// Returns null when there is nothing to release, or when a gamepad button or stick
            /// entry is rejected or a compiled command comes back null. With keyDict set, it also
            /// returns null for a repeat type other than Fast, Slow or RandomV2, unless the type is
            /// Disabled with a zero value. The ref collections are only read, never reassigned or
            /// changed. maskItemConditions is dereferenced without a null check, and
            /// controllerTypeList and controllerBitmaskList are indexed in step with it, so they
            /// must be at least as long.
            /// </summary>
            private byte[] CompileLoopGoto(ref Dictionary<KeyScanCodeV2, uint> keyDict,
                ref Dictionary<KeyScanCodeV2, uint> keyDictPressed,
                ref List<MacroGamepadBinding> gamepadButtonDict, ref List<MacroGamepadBinding> touchpadDict,
                ref List<MacroGamepadStick> gamepadStickDict, ref List<MaskItemConditionCompiler> maskItemConditions,
                ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList,
                KeyboardData keyboardData, bool breakOnShiftChange, byte modeIndex, bool isVirtualDS3)
            {
                // Stick entries alone are not enough: with every key, button and touchpad
                // collection null, the method gives up before gamepadStickDict is looked at.
                if ((keyDict == null && gamepadButtonDict == null && touchpadDict == null && keyDictPressed == null))
                    return null;


                // The two key counts only feed offsetForward, which budgets two bytes per key of
                // each dictionary.
                var keysCount = 0;
                if (keyDict != null)
                {
                    keysCount = keyDict.Count;
                }

                var keysCountPressed = 0;
                if (keyDictPressed != null)
                {
                    keysCountPressed = keyDictPressed.Count;
                }

                var keysVgpCount = 0;
                var keysVgpCountTrigger = 0;
                if (gamepadButtonDict != null)
                {
                    // Buttons released as absolute trigger values are counted apart from digital
                    // ones because their release commands have a different length. On a virtual
                    // DS3 the analog face buttons join the trigger group, matching the choice made
                    // when they are released below.
                    keysVgpCountTrigger = gamepadButtonDict
                        .Where(x => x.GamepadButtonDescription.Button.IsAnyTriggerPress()).ToList().Count;

                    if (isVirtualDS3)
                    {
                        keysVgpCountTrigger += gamepadButtonDict
                            .Where(x => x.GamepadButtonDescription.Button.IsDS3AnalogButton()).ToList().Count;
                    }

                    keysVgpCount = gamepadButtonDict.Count - keysVgpCountTrigger;

                    // Every entry, triggers included, must pass the digital-button check,
                    // otherwise the whole block is rejected.
                    if (gamepadButtonDict.Count > 0)
                    {
                        if (gamepadButtonDict.Any(x =>
                                !IsVirtualGamepadDigitalButtonValid(x.GamepadButtonDescription.Button)))
                        {
                            return null;
                        }
                    }
                }

                var touchpadCommandsLen = 0;
                byte[] touchpadReleaseCommandData = null;
                if (touchpadDict != null)
                {
                    // Either kind of touch is released by the same two-finger release command,
                    // compiled once here and reused in every section.
                    var isOneFingerTouch =
                        touchpadDict.Any(x => x.GamepadButtonDescription.Button.IsTouchpadOneFingerTouch());
                    var isTwoFingersTouch =
                        touchpadDict.Any(x => x.GamepadButtonDescription.Button.IsTouchpadTwoFingersTouch());

                    if (isOneFingerTouch || isTwoFingersTouch)
                    {
                        touchpadReleaseCommandData = CompileVirtualGamepadTouchpadTwoFingersRelease();
                        touchpadCommandsLen = touchpadReleaseCommandData.Length;
                    }
                }

                // When any stick entry is relative, one reset of all relative directions (argument
                // 0xff) goes into each section; its length is measured here for the jump offset.
                var vgsJumpLen = 0;
                var hasAnyStickRelative = gamepadStickDict != null && gamepadStickDict.Any(x => x.Relative);
                if (hasAnyStickRelative)
                {
                    vgsJumpLen = ResetVirtualGamepadStickRelativeDirection(0xff).Length;
                }

                // Stick bindings are reduced to the axes they touch. Each of the four axes is
                // added to relativeKeys at most once, named by its right or up direction, so the
                // release emits one zero-value command per axis however many of its directions
                // were bound.
                var keysVgsCount = 0;
                var relativeKeys = new List<GamepadButton>();
                if (gamepadStickDict != null)
                {
                    // Any stick entry without a valid virtual analog mapping rejects the whole
                    // block.
                    if (gamepadStickDict.Any(x => !IsVirtualGlobalAnalogEnumValid(x.GamepadButtonDescription.Button, false)))
                    {
                        return null;
                    }

                    if (gamepadStickDict.Any(x => !x.Relative &&
                                                  x.GamepadButtonDescription.Button ==
                                                  GamepadButton.BTN_LEFT_THUMBSTICK_LEFT ||
                                                  x.GamepadButtonDescription.Button ==
                                                  GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT))
                    {
                        relativeKeys.Add(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT);
                        keysVgsCount++;
                    }

                    if (gamepadStickDict.Any(x => !x.Relative &&
                                                  x.GamepadButtonDescription.Button ==
                                                  GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
                                                  x.GamepadButtonDescription.Button ==
                                                  GamepadButton.BTN_LEFT_THUMBSTICK_DOWN))
                    {
                        relativeKeys.Add(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
                        keysVgsCount++;
                    }

                    if (gamepadStickDict.Any(x => !x.Relative &&
                                                  x.GamepadButtonDescription.Button ==
                                                  GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT ||
                                                  x.GamepadButtonDescription.Button ==
                                                  GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT))
                    {
                        relativeKeys.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);
                        keysVgsCount++;
                    }

                    if (gamepadStickDict.Any(x => !x.Relative &&
                                                  x.GamepadButtonDescription.Button ==
                                                  GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
                                                  x.GamepadButtonDescription.Button ==
                                                  GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN))
                    {
                        relativeKeys.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
                        keysVgsCount++;
                    }
                }

                // Null when none of the collections would yield a release command.
                if (keysCount == 0 && keysVgpCount == 0 && keysVgpCountTrigger == 0 && keysVgsCount == 0 &&
                    !hasAnyStickRelative && keysCountPressed == 0 && touchpadCommandsLen == 0)
                    return null;

                // Applies only to exactly one condition that is a gamepad gyro tilt direction, and
                // it does not depend on isMaskItemConditionsValid.
                var hasGyroCondition = maskItemConditions.Count == 1 && maskItemConditions[0].ControllerButton.IsGamepad &&
                                       maskItemConditions[0].ControllerButton.GamepadButton.IsAnyGyroTiltDirection();

                // An empty or invalid condition list leaves out every conditional section. The key
                // commands, pacing, gyro commands and back jump are still built after it.
                var isMaskItemConditionsValid = maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList);

                // One byte array per command; they are concatenated at the end, and their total
                // size sets the back jump.
                var commandList = new List<byte[]>();

                if (isMaskItemConditionsValid)
                {
                    // cnt indexes controllerTypeList and controllerBitmaskList for the current
                    // condition, and is advanced on both the skip path and the normal path.
                    var cnt = 0;
                    foreach (var maskCondition in maskItemConditions)
                    {
                        // Stays -1 when the condition is neither a valid gamepad button for its
                        // controller type nor a valid keyboard or mouse key; such a condition
                        // emits nothing, not even the shift-switch command.
                        var maskKeyIndexCond = -1;
                        var keyMaskCond = controllerBitmaskList[cnt];
                        if (maskCondition.ControllerFamily.IsGamepad() && IsGamepadButtonValid(maskCondition.GamepadButton,
                            controllerTypeList[cnt], maskCondition.IsTiltMode))
                        {
                            // A global virtual button is addressed by its global index with a zero
                            // bitmask instead of the controller bitmask.
                            if (maskCondition.VirtualGlobalButton.IsGlobal)
                            {
                                maskKeyIndexCond = (int) maskCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                                keyMaskCond = 0;
                            }
                            else
                            {
                                // Cast to byte, so the high index byte of the jump command is
                                // always zero here.
                                maskKeyIndexCond =
                                    (byte) GetGamepadButtonIndex(maskCondition.GamepadButton, controllerTypeList[cnt],
                                        maskCondition.IsTiltMode, false, false);
                            }
                        }
                        else if (maskCondition.ControllerFamily.IsKeyboardOrMouse() &&
                                 KeyScanCodeV2.IsPeripheralValid(maskCondition.KeyScanCode))
                        {
                            if (maskCondition.VirtualGlobalButton.IsGlobal)
                            {
                                maskKeyIndexCond = (int) maskCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                                keyMaskCond = 0;
                            }
                            else
                            {
                                // Keyboard and mouse indices are stored one lower than the service
                                // button or key index, e.g. key index 30 becomes 29.
                                maskKeyIndexCond = (byte) ((maskCondition.KeyScanCode.IsMouse
                                    ? (ushort) KeyScanCodeV2.GetMouseServiceButton(maskCondition.KeyScanCode)
                                    : (ushort) KeyScanCodeV2.GetIndex(maskCondition.KeyScanCode)) - 1);
                            }
                        }

                        if (maskKeyIndexCond == -1)
                        {
                            cnt += 1;
                            continue;
                        }

                        // With breakOnShiftChange, a fixed 8-byte command carrying modeIndex comes
                        // before the section's jump, only for mode indices 1 to 19. It sits
                        // outside the distance the jump skips.
                        if (breakOnShiftChange && modeIndex >= 1 &&
                            modeIndex <= 19)
                        {
                            var shiftSwitchCommand = new byte[]
                                {0xD0, 0x01, modeIndex, 0x03, 0x00, 0x06, 0x07, 0x00};
                            commandList.Add(shiftSwitchCommand);
                        }

                        // offsetForward is the byte length from the end of the jump command to the
                        // end of this section. It adds the release commands sized from sample
                        // compiles, two bytes per key in each dictionary, the stick reset, the
                        // touchpad release, and 1 for the trailing 0x00. Example: two keyboard
                        // keys and one digital button whose release is B bytes give 1*B + 2*2 + 1
                        // = B + 5.
                        var offsetForward = (keysVgpCount * CompileVirtualGamepadButtonUp(0, true).Length +
                                             keysVgpCountTrigger *
                                             CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_LEFT_TRIGGER, 0,
                                                 true).Length +
                                             keysCount * 2 +
                                             keysCountPressed * 2 +
                                             keysVgsCount *
                                             CompileVirtualGamepadStickAbsoluteDirection(
                                                 VirtualGlobalAnalogButtonEnum.Invalid, 0, true)
                                                 .Length + vgsJumpLen +
                                             touchpadCommandsLen + 1);
                        // Only the low 16 bits of the offset are kept, split low byte first.
                        var lo = (byte) (offsetForward & 0xFF);
                        var hi = (byte) ((offsetForward >> 8) & 0xFF);
                        // Conditional jump: opcode 0x1E, then the bitmask, the condition index and
                        // the forward offset, each as two bytes low first; bitmask bits above 16
                        // are lost in the byte cast.
                        var offset = new byte[] {
                            0x1E,
                            (byte) (keyMaskCond % 0x100),
                            (byte) (keyMaskCond / 0x100),
                            (byte) (maskKeyIndexCond % 0x100),
                            (byte) (maskKeyIndexCond / 0x100),
                            lo,
                            hi
                        };

                        cnt += 1;
                        commandList.Add(offset);

                        if (keyDictPressed != null)
                        {
                            // Only keys whose remaining timing is 0 get a command; keys still
                            // counting down are skipped here and in the later key loops.
                            var pressedKeysCopy = new List<KeyScanCodeV2>(keyDictPressed.Keys);
                            foreach (var key in pressedKeysCopy)
                            {
                                if (keyDictPressed[key] == 0 && KeyScanCodeV2.IsValid(key))
                                {
                                    // Digital mouse buttons use opcode 0x41 with their mouse
                                    // service index, other keys 0x3D with their key index; either
                                    // index is truncated to one byte.
                                    var keyDown = new byte[]
                                    {
                                        key.IsMouseDigital ? (byte) 0x41 : (byte) 0x3D,
                                        key.IsMouseDigital
                                            ? (byte) KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(key)
                                            : (byte) KeyScanCodeV2.GetIndex(key)
                                    };
                                    commandList.Add(keyDown);
                                }
                            }
                        }

                        if (keyDict != null)
                        {
                            var keysCopy = new List<KeyScanCodeV2>(keyDict.Keys);
                            foreach (var key in keysCopy)
                            {
                                if (keyDict[key] == 0 && KeyScanCodeV2.IsValid(key))
                                {
                                    var keyDown = new byte[]
                                    {
                                        key.IsMouseDigital ? (byte) 0x41 : (byte) 0x3D,
                                        key.IsMouseDigital
                                            ? (byte) KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(key)
                                            : (byte) KeyScanCodeV2.GetIndex(key)
                                    };
                                    commandList.Add(keyDown);
                                }
                            }
                        }

                        if (gamepadButtonDict != null)
                        {
                            foreach (var vgpButton in gamepadButtonDict)
                            {
                                // Triggers, and DS3 analog buttons on a virtual DS3, are set to an
                                // absolute value of 0, the rest get a button-up command; a null
                                // result abandons the whole block.
                                var keyDown = vgpButton.GamepadButtonDescription.Button.IsAnyTriggerPress() ||
                                              (isVirtualDS3 && vgpButton.GamepadButtonDescription.Button.IsDS3AnalogButton())
                                    ? CompileVirtualGamepadTriggerButtonAbs(vgpButton.GamepadButtonDescription.Button, 0)
                                    : CompileVirtualGamepadButtonUp(GetVirtualGamepadDigitalButton(vgpButton.GamepadButtonDescription.Button),
                                        false);
                                if (keyDown != null)
                                {
                                    commandList.Add(keyDown);
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }

                        if (keysVgsCount > 0)
                        {
                            // Each axis gathered in relativeKeys is set to an absolute value of 0.
                            foreach (var vgsItem in relativeKeys)
                            {
                                var keyDown = CompileVirtualGamepadStickAbsoluteDirection(
                                    GetVirtualGlobalAnalogEnum(vgsItem, false), 0, false);
                                if (keyDown != null)
                                {
                                    commandList.Add(keyDown);
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }

                        // The relative reset and the touchpad release compiled above are appended
                        // again in every section.
                        if (hasAnyStickRelative)
                        {
                            var keyDown = ResetVirtualGamepadStickRelativeDirection(0xff);
                            if (keyDown != null)
                            {
                                commandList.Add(keyDown);
                            }
                            else
                            {
                                return null;
                            }
                        }

                        if (touchpadCommandsLen > 0 && touchpadReleaseCommandData != null &&
                            touchpadReleaseCommandData.Length > 0)
                        {
                            commandList.Add(touchpadReleaseCommandData);
                        }

                        // This 0x00 ends the section and is the 1 counted in offsetForward.
                        var breakCommand = new byte[] { 0x00 };
                        commandList.Add(breakCommand);
                    }
                }

                // After the sections, the keyboard bindings decide how each pass of the loop is
                // paced.
                if (keyDict != null)
                {
                    // Repeat Disabled with a zero value returns the sections as they stand, with
                    // no key commands, pause, gyro commands or back jump. The result is an empty
                    // array when no condition produced a section.
                    if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Disabled &&
                        keyboardData.VirtualKeyboardRepeatValueInMs == 0)
                    {
                        return commandList.SelectMany(x => x).ToArray();
                    }

                    // Zero-timing keys get one more command each, outside the conditional
                    // sections: opcode 0x40 for digital mouse buttons and 0x3C otherwise.
                    var pressedKeysCopy = new List<KeyScanCodeV2>(keyDict.Keys);
                    foreach (var key in pressedKeysCopy)
                    {
                        if (keyDict[key] == 0 && KeyScanCodeV2.IsValid(key))
                        {
                            var keyUp = new byte[]
                            {
                                key.IsMouseDigital ? (byte) 0x40 : (byte) 0x3C,
                                key.IsMouseDigital
                                    ? (byte) KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(key)
                                    : (byte) KeyScanCodeV2.GetIndex(key)
                            };
                            commandList.Add(keyUp);
                        }
                    }


                    // Fast uses a 10-unit pause, and so does Slow unless its value is exactly 50
                    // ms, which gives 50. RandomV2 appends a fixed 8-byte command. Any other type,
                    // Disabled with a non-zero value included, yields null.
                    switch (keyboardData.VirtualKeyboardRepeatRate)
                    {
                        case KeyboardRepeatType.Fast:
                        case KeyboardRepeatType.Slow:
                            {
                                ushort duration = 10;
                                if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Slow &&
                                    keyboardData.VirtualKeyboardRepeatValueInMs == 50)
                                {
                                    duration = 50;
                                }

                                var pauseBytes = CompilePauseDuration(duration);
                                if (pauseBytes != null && pauseBytes.Length > 0)
                                {
                                    commandList.Add(pauseBytes);
                                }
                            }
                            break;
                        case KeyboardRepeatType.RandomV2:
                            {
                                var rndCommand = new byte[]
                                {
                                    0xD6,
                                    0x18,
                                    0x00,

                                    0x24,
                                    0x00,
                                    0x20,
                                    0x16,
                                    0x20
                                };
                                commandList.Add(rndCommand);
                            }
                            break;
                        default:
                            return null;
                    }
                }
                else
                {
                    // Without keyboard bindings each pass always waits 10 units.
                    var pauseBytes = CompilePauseDuration(10);
                    if (pauseBytes != null && pauseBytes.Length > 0)
                    {
                        commandList.Add(pauseBytes);
                    }
                }

                // For the single gyro tilt condition, a SetVarGlobalBitToLocal command (0x24, 159,
                // the first non-zero bit of the low 16 bits of the first bitmask) is followed by a
                // fixed 7-byte command.
                if (hasGyroCondition)
                {
                    var resetGyroBit = new byte[]
                    {
                        0xAE,
                        0x9F,
                        0x00,
                        0x00,
                        0x01,
                        0x00,
                        0x00
                    };
                    commandList.Add(SetVarGlobalBitToLocal(0x24, 159, MacroCompiler.GetFirstNonZeroBit((ushort)controllerBitmaskList[0])));
                    commandList.Add(resetGyroBit);
                }

                // The back jump spans every command in the list, shift-switch and gyro commands
                // included, plus its own 3 bytes, so measured from its end it lands on the first
                // byte of the block. Example: 40 bytes of commands give -43, written 0xD5 0xFF.
                var totalLen = XBUtils.GetListRangeElementsTotalSize(ref commandList, 0, commandList.Count);
                var offsetBack = 0 - (totalLen + 3);
                var lo1 = (byte) (offsetBack & 0xFF);
                var hi1 = (byte) ((offsetBack >> 8) & 0xFF);

                var command = new byte[] {0x06, lo1, hi1};
                commandList.Add(command);

                return commandList.SelectMany(x => x).ToArray();
            }

            /// <summary>
            /// Null without a rumble; otherwise CompileLoopPause with the rumble bytes placed ahead
            /// of the pause bytes, consuming rumbleDuration as the pause.
            /// </summary>
            private byte[] CompileLoopPauseWithRumble(ref uint rumbleDuration, ref Dictionary<KeyScanCodeV2, uint> keyDict,
                MacroRumble macroRumble)
            {
                return macroRumble != null ? CompileLoopPause(ref rumbleDuration, ref keyDict, insertRumble: true, macroRumble: macroRumble) : null;
            }
            
            /// <summary>
            /// Compiles one slice of a pause against keyDict, whose values count down in the same
            /// units as pauseDuration. Both are reduced by the slice length through ref. Returns
            /// null for a zero pause, for a null or empty dictionary, and when neither branch
            /// applies.
            /// </summary>
            private byte[] CompileLoopPause(ref uint pauseDuration, ref Dictionary<KeyScanCodeV2, uint> keyDict, bool insertRumble = false, MacroRumble macroRumble = null)
            {
                if (pauseDuration == 0)
                {
                    return null;
                }

                if (keyDict == null)
                {
                    return null;
                }

                if (keyDict.Count == 0)
                {
                    return null;
                }

                // idx is the write position; every write is checked against the precomputed buffer
                // length, and a piece that would not fit whole is left out.
                var idx = 0;
                byte[] command;
                var pauseLeftTimeMin = pauseDuration;           
                var minKeyTiming = GetMinKeyTiming(ref keyDict);
                var minKeyTimingNotZero = GetMinNonZeroKeyTiming(ref keyDict);
                var zeroKeys = keyDict.Count(b => b.Value == 0);
                
                byte pauseStep = 0x01;

                // When the smallest timing is above zero, a single pause runs until the earliest
                // key timing or the end of the pause, whichever comes first. Example:
                // pauseDuration 5 with timings A=3 and B=7 gives a slice of 3, leaving
                // pauseDuration 2, A 0, B 4, and a pause of 30.
                if (minKeyTiming > 0)
                {
                    var pauseLeftTime = Math.Min(minKeyTiming, pauseLeftTimeMin);
                    
                    // The buffer is sized from a 10-unit pause plus the rumble, whose length is
                    // cast to byte.
                    var length = CompilePauseDuration(10).Length;
                    if (insertRumble && macroRumble != null)
                    {
                        length += (byte)CompileRumble(macroRumble).Length;
                    }
                    command = new byte[length];

                    if (insertRumble && macroRumble != null)
                    {
                        var buff = CompileRumble(macroRumble);
                        if (buff != null && buff.Length > 0 && (idx + buff.Length - 1) < length)
                        {
                            foreach (var b in buff)
                            {
                                if (idx < length)
                                {
                                    command[idx] = b;
                                    idx += 1;
                                }
                            }
                        }
                    }

                    // Every key timing drops by the slice, so at least one key reaches zero unless
                    // the pause ran out first.
                    pauseDuration -= pauseLeftTime;
                    var keysCopy = new List<KeyScanCodeV2>(keyDict.Keys);
                    foreach (var key in keysCopy)
                    {
                        keyDict[key] -= pauseLeftTime;
                    }

                    // The slice is multiplied by 10 for the pause duration argument.
                    var buffPause = CompilePauseDuration(pauseLeftTime * 10u);
                    if (buffPause != null && buffPause.Length > 0 && (idx + buffPause.Length - 1) < length)
                    {
                        foreach (var b in buffPause)
                        {
                            if (idx < length)
                            {
                                command[idx] = b;
                                idx += 1;
                            }
                        }
                    }

                    return command;
                }
                
                // When some keys are already at zero, their commands repeat once per step. The
                // slice ends at the next non-zero key timing or the end of the pause; with
                // minKeyTimingNotZero 0, the whole remaining pause is used instead of a zero
                // slice.
                if (minKeyTiming == 0 && zeroKeys > 0)
                {
                    var pauseLeftTime = Math.Min(minKeyTimingNotZero, pauseLeftTimeMin);
                    if (minKeyTimingNotZero == 0)
                    {
                        pauseLeftTime = pauseLeftTimeMin;
                    }

                    // Two bytes per due key plus one 10-unit pause. A slice longer than one step
                    // adds 4 bytes for the loop counter and 4 for the closing jump. Example: two
                    // due keys and a 3-step slice need 4 + pause length + 8.
                    uint totalLen = 0;
                    if (pauseLeftTime == 1)
                    {
                        totalLen = (uint)(zeroKeys * 2 + CompilePauseDuration(10).Length);
                    }else if (pauseLeftTime > 1)
                    {
                        totalLen = (uint)(zeroKeys * 2 + CompilePauseDuration(10).Length + 4 + 4);
                    }
                    
                    if (insertRumble && macroRumble != null)
                    {
                        totalLen += (byte)CompileRumble(macroRumble).Length;
                    }
                    
                    command = new byte[totalLen];

                    pauseDuration -= pauseLeftTime;
                    if (pauseLeftTime > 1)
                    {
                        // Loop counter 0x12 is set to the slice length; the closing jump names the
                        // same counter.
                        var buffCounter = CompileSetLoopCounter(0x12, pauseLeftTime);                       
                        if (buffCounter != null && buffCounter.Length > 0 && (idx + buffCounter.Length - 1) < totalLen)
                        {
                            foreach (var b in buffCounter)
                            {
                                if (idx < totalLen)
                                {
                                    command[idx] = b;
                                    idx += 1;
                                }
                            }
                        }                        
                    }

                    // loopStart is the first byte after the counter, where each repetition
                    // restarts.
                    var loopStart = (uint) idx;

                    // Due keys emit opcode 0x40 for digital mouse buttons or 0x3C otherwise. Keys
                    // not yet due are reduced by the whole slice here, once, not per repetition.
                    var keysCopy = new List<KeyScanCodeV2>(keyDict.Keys);
                    foreach (var key in keysCopy)
                    {
                        if (keyDict[key] == 0)
                        {
                            if (KeyScanCodeV2.IsValid(key) && (idx + 1) < totalLen)
                            {
                                command[idx] = key.IsMouseDigital ? (byte) 0x40 : (byte) 0x3C;
                                command[idx + 1] = key.IsMouseDigital
                                    ? (byte) KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(key)
                                    : (byte) KeyScanCodeV2.GetIndex(key);
                                idx += 2;
                            }
                        }
                        else
                        {
                            keyDict[key] -= pauseLeftTime;
                        }
                    }

                    if (insertRumble && macroRumble != null)
                    {
                        var buff = CompileRumble(macroRumble);
                        if (buff != null && buff.Length > 0 && (idx + buff.Length - 1) < totalLen)
                        {
                            foreach (var b in buff)
                            {
                                if (idx < totalLen)
                                {
                                    command[idx] = b;
                                    idx += 1;
                                }
                            }
                        }
                    }

                    // Each repetition waits one step (pauseStep * 10 units), so a slice of n steps
                    // spans n such pauses.
                    var buffPause = CompilePauseDuration(pauseStep * 10u);
                    if (buffPause.Length > 0 && (idx + buffPause.Length - 1) < totalLen)
                    {
                        foreach (var b in buffPause)
                        {
                            if (idx < totalLen)
                            {
                                command[idx] = b;
                                idx += 1;
                            }
                        }
                    }

                    // The 4-byte jump 0x09 on counter 0x12 returns to loopStart, with its offset
                    // counted from the end of the jump. Example: loopStart 4 and idx 10 give rel =
                    // 4 - 14 = -10, written 0xF6 0xFF.
                    if (pauseLeftTime > 1 && idx + 3 < totalLen)
                    {
                        var rel = (long) loopStart - (idx + 4);
                        var lo = (byte) (rel & 0xFF);
                        var hi = (byte) ((rel >> 8) & 0xFF);
                        command[idx] = 0x09;
                        command[idx + 1] = 0x12;
                        command[idx + 2] = lo;
                        command[idx + 3] = hi;
                    }
                    
                    // A one-step slice has no counter or jump, so its key commands and pause run
                    // once.
                    return command;
                }

                // Reached only when the smallest timing is 0 yet no key has the value 0.
                return null;
            }
        }
    }
}
