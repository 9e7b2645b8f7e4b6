/*
 * Compiles virtual gamepad buttons, analog triggers, DS3 analog buttons and motor output into
 * macro bytecode. Each builder collects small byte[] fragments in a List, measures them where an
 * offset is needed, and joins them in order with SelectMany. Two-byte operands are written low
 * byte first, through % 256 and / 256 or shifts. The press builders end with a JUMP whose negative
 * offset leads back to an earlier byte, so their body repeats. Inside that body each usable mask
 * condition adds an IFEXT block whose skip length is counted from the fragments that follow it.
 * Invalid trigger or button indices make a builder return null.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.KeyBindingsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Emits the five-byte press command: opcode, controller bitmask low then high, button
        /// number, and a trailing zero. With the default bitmask 32768 (0x8000) the bitmask bytes
        /// are 0x00 then 0x80. Button 3 therefore gives opcode, 0x00, 0x80, 0x03, 0x00. Button
        /// numbers of 35 and above return null.
        /// </summary>
        public static byte[] CompileVirtualGamepadButtonDown(byte virtualButton, ushort controllerIndexBitmask = 32768)
        {
            if (virtualButton >= 35)
            {
                return null;
            }
            //        VIRT_X_BUTTON_DA_B_C, // 90(0x5a) DA_B_C – down
            return new byte[] { (byte)REWASD_MACRO_COMMAND.VIRT_X_BUTTON_DA_B_C, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), virtualButton, 0 };
        }

        /// <summary>
        /// Emits two commands, nine bytes in total. VAR_SET_IMM loads value into variable 32, then
        /// VIRT_X_AXIS_LOAD_ABS applies variable 32 to the zero-based trigger for the controllers
        /// in the bitmask. For value 1000 the immediate bytes are 0xE8, 0x03.
        /// </summary>
        public static byte[] CompileVirtualGamepadTriggerButtonAbs(GamepadButton button, ushort value, bool skipValidation = false, ushort controllerIndexBitmask = 32768, bool additionalStickNativeMode = false, ushort minThreshold = 0)
        {
            // Unless skipValidation is set, only trigger presses and DS3 analog buttons pass.
            if (!skipValidation && !button.IsAnyTriggerPress() && !button.IsDS3AnalogButton())
            {
                return null;
            }
            var triggerIndex = GetTriggerIndex(button);
            // The trigger index is treated as one-based, with zero meaning no trigger, and the
            // command stores triggerIndex - 1.
            if (triggerIndex == 0)
            {
                return null;
            }
            return new byte[] {
                (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, 32, // VAR_VIRTUAL, imm
                (byte)(value % 256), (byte)(value / 256),   // imm
                (byte)REWASD_MACRO_COMMAND.VIRT_X_AXIS_LOAD_ABS, // class
                (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), // controller bitmask
                32, (byte)(triggerIndex - 1),
            };
        }

        /// <summary>
        /// Uses the same five-byte layout as the press command with the release opcode.
        /// skipValidation lets button numbers of 35 and above through.
        /// </summary>
        public static byte[] CompileVirtualGamepadButtonUp(byte virtualButton, bool skipValidation = false, ushort controllerIndexBitmask = 32768)
        {
            if (!skipValidation && virtualButton >= 35)
            {
                return null;
            }
            //        VIRT_X_BUTTON_DUA_B_C, // 91(0x5b) DUA_B_C – up
            return new byte[] { (byte)REWASD_MACRO_COMMAND.VIRT_X_BUTTON_DUA_B_C, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), virtualButton, 0 };
        }

        /// <summary>
        /// Builds a repeating press body for a digital virtual button. The press is emitted once,
        /// then a timer wait follows. Each usable mask condition adds an IFEXT block, a release and
        /// a zero byte. A second timer wait and a JUMP back to the first timer close the body. The
        /// ref lists are only read here.
        /// </summary>
        public static byte[] VirtualDigitalButtonPressTemplateWithMask(ref List<MaskItemConditionCompiler> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte virtualButton, Performance performance, bool isMaskItem = false, bool breakOnShiftChange = false, byte modeIndex = 0)
        {

            var virtButtonDAB = CompileVirtualGamepadButtonDown(virtualButton);
            // TIMER_BLOCK takes a period derived from performance and a zero high byte. The same
            // array is appended again after the mask conditions, so the body waits both before and
            // after them.
            byte[] varvirtTimerSet = { (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, GetVirtualTimerPeriod(performance), 0x00 };

            List<byte[]> maskItemCommands = new List<byte[]>();
            maskItemCommands.Add(virtButtonDAB);
            maskItemCommands.Add(varvirtTimerSet);
            // Only the press command's length (5) is kept. The closing JUMP targets this byte
            // position, so the press runs once and the repetition restarts at the first timer.
            int innerCommandsLen = virtButtonDAB.Length;

            // Conditions are compiled only when at least one exists and the helper accepts them
            // together with the parallel type and bitmask lists. Otherwise the body is just timer,
            // timer, JUMP.
            if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                // i is the position in controllerTypeList and controllerBitmaskList that matches
                // the current condition. It must advance on every iteration, skipped ones
                // included, or later conditions would read the wrong type and bitmask.
                int i = 0;
                foreach (var expression in maskItemConditions)
                {
                    // -1 marks a condition whose family or input is not valid. Such a condition
                    // emits nothing.
                    int index = -1;
                    int controllerBitmask = controllerBitmaskList[i];
                    if (expression.ControllerFamily.IsGamepad() && IsGamepadButtonValid(expression.GamepadButton, controllerTypeList[i], expression.IsTiltMode))
                    {
                        // Global virtual buttons use their global index and a zero controller
                        // bitmask instead of the per-condition bitmask.
                        if (expression.VirtualGlobalButton.IsGlobal)
                        {
                            index = (int)expression.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0;
                        }
                        else
                        {
                            index = (byte)GetGamepadButtonIndex(expression.GamepadButton, controllerTypeList[i], expression.IsTiltMode);
                        }
                    }
                    else if (expression.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(expression.KeyScanCode))
                    {
                        if (expression.VirtualGlobalButton.IsGlobal)
                        {
                            index = (int)expression.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0;
                        }
                        else
                        {
                            // Mouse inputs use the mouse service button number and other keys use
                            // the scan-code index. Either value is reduced by one before the byte
                            // cast.
                            index = (byte)((expression.KeyScanCode.IsMouse ? (ushort)KeyScanCodeV2.GetMouseServiceButton(expression.KeyScanCode) : (ushort)KeyScanCodeV2.GetIndex(expression.KeyScanCode)) - 1);
                        }
                    }

                    if (index == -1)
                    {
                        i++;
                        continue;
                    }

                    // BREAK is added only when modeIndex is within 1..19, because the compound
                    // test rejects 0 and anything above 19. It is emitted once per usable
                    // condition, ahead of that condition's IFEXT block.
                    if (breakOnShiftChange)
                    {
                        if (!(modeIndex == 0 || modeIndex < 1 || modeIndex > 19))
                        {
                            //        BREAK   D0 01 01 03 00 06 07_00                                          ; D0 to scancode after IFINT
                            var breakCommand = new byte[] { (byte)REWASD_MACRO_COMMAND.BREAK, 0x01, modeIndex, (byte)REWASD_MACRO_COMMAND.BINDING_TYPE_SCANCODE, 0, 0x06, 0x07, 0x00 };
                            maskItemCommands.Add(breakCommand);
                        }
                    }
                    // Holds a seven-byte IFEXT header followed by a tail that depends on the
                    // mapping style. The header is opcode, bitmask, input index and skip length,
                    // the last three two bytes each, low first.
                    byte[] virtXBUpOnSuccess;

                    if (isMaskItem && Constants.ShortcutPressTimeInMs > 100)
                    {
                        // old style mapping. preserve compatibility; skip the rest of this command, the release command and 0x00
                        int jumpOverReleaseCommand = CompileVirtualGamepadButtonUp(virtualButton).Length + 14 + 1;

                        // Old-style skip length: 5 bytes for the release, plus 14 for this tail,
                        // plus 1 for the trailing zero byte, gives 20. The tail is PAUSE with two
                        // operands (3 bytes), the five-byte group and two three-byte timers. The
                        // low byte is 0x14 and the high byte 0.
                        byte jumpOverReleaseLowBits      = (byte)((jumpOverReleaseCommand >> 00) & 0xFF); 
                        byte jumpOverReleaseHighBits     = (byte)((jumpOverReleaseCommand >> 08) & 0xFF);

                        virtXBUpOnSuccess = new byte[] {
                            (byte)REWASD_MACRO_COMMAND.IFEXT, 
                                (byte)(controllerBitmask % 256), (byte)(controllerBitmask / 256), 
                                (byte)(index % 256), (byte)(index / 256),
                                jumpOverReleaseLowBits, jumpOverReleaseHighBits, 
                            (byte)REWASD_MACRO_COMMAND.PAUSE, 49, 170,
                            49, 0x0A, 0x00, 0x03, 0x00, // 49 0a 00 03 00
                            (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, 70, 0x00, // 14 46 00
                            (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, 20, 0x00     // virtual timer sample 14 14 00
                        };
                    }
                    else
                    {
                        // new style mapping; skip the rest of this command, the release command and 0x00
                        int jumpOverReleaseCommand = CompileVirtualGamepadButtonUp(virtualButton).Length + 3 + 1;

                        // New-style skip length: 3 bytes for the single timer, plus 5 for the
                        // release, plus 1, gives 9, so the bytes are 0x09, 0x00.
                        byte jumpOverReleaseLowBits      = (byte)((jumpOverReleaseCommand >> 00) & 0xFF);
                        byte jumpOverReleaseHighBits     = (byte)((jumpOverReleaseCommand >> 08) & 0xFF);

                        virtXBUpOnSuccess = new byte[] {
                            (byte)REWASD_MACRO_COMMAND.IFEXT, 
                                (byte)(controllerBitmask % 256), (byte)(controllerBitmask / 256), 
                                (byte)(index % 256), (byte)(index / 256),
                                jumpOverReleaseLowBits, jumpOverReleaseHighBits, 
                            (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, 20, 0x00     // virtual timer sample 14 14 00
                        };
                    }

                    i++;

                    // The per-condition order is optional BREAK, IFEXT block, release, then one
                    // zero byte. Both skip lengths above assume exactly this layout.
                    maskItemCommands.Add(virtXBUpOnSuccess);

                    // release right away
                    var virtXBDAB_C = CompileVirtualGamepadButtonUp(virtualButton);
                    if (virtXBDAB_C != null)
                    {
                        maskItemCommands.Add(virtXBDAB_C);
                    }
                    // This zero byte is the +1 in the skip lengths.
                    maskItemCommands.Add(new byte[] { 0x00 });
                }
            }

            maskItemCommands.Add(varvirtTimerSet);

            // This is the byte size of every fragment so far. The JUMP's own three bytes are added
            // in the next step.
            int innerCommandsLenTotal = XBUtils.GetListRangeElementsTotalSize(ref maskItemCommands, 0, maskItemCommands.Count);

            // The offset runs from just past the JUMP back to byte innerCommandsLen. With no
            // usable conditions the fragments total 5 + 3 + 3 = 11, so the offset is 5 - (11 + 3)
            // = -9.
            int jumpToEndOfMaskCommand = innerCommandsLen - (innerCommandsLenTotal + 3);

            // The negative int is written as 16-bit two's complement, low byte first, so -9
            // becomes 0xF7, 0xFF.
            byte jumpToEndOfMaskCommandLowBits = (byte)((jumpToEndOfMaskCommand >> 00) & 0xFF);
            byte jumpToEndOfMaskCommandHighBits = (byte)((jumpToEndOfMaskCommand >> 8) & 0xFF);

            byte[] varvirtJumpOverIt = { (byte)REWASD_MACRO_COMMAND.JUMP, jumpToEndOfMaskCommandLowBits, jumpToEndOfMaskCommandHighBits };

            maskItemCommands.Add(varvirtJumpOverIt);

            // Concatenate commands
            return maskItemCommands.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds a repeating analog-trigger press. Optional scaling limits come first, set once,
        /// then an optional lock check. The body reads the source into varVirtual, optionally
        /// clamps it and carries it through the destination's absolute and relative axis variables
        /// to the destination trigger. A timer follows, then mask conditions that zero the output
        /// when matched, then a JUMP back. Axis and lock variable numbers come from helpers keyed
        /// by dstTrigger and its index.
        /// </summary>
        public static byte[] VirtualTriggerPressWithMask(ushort controllerIndexBitmask, ref List<MaskItemConditionCompiler> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte srcTrigger, int srcTriggerIndex, byte dstTrigger, int dstTriggerIndex, byte varVirtual, Performance performance, bool scaleTrigger = false, ushort triggerLow = 0, ushort triggerMax = 0)
        {
            // Indices are one-based with zero meaning missing, but only trigger commands are
            // checked. A digital source may pass zero.
            if ((IsTriggerCommand(srcTrigger) && srcTriggerIndex == 0) || (IsTriggerCommand(dstTrigger) && dstTriggerIndex == 0))
            {
                Tracer.TraceWrite($"VirtualTriggerPressWithMask: invalid TriggerIndex!");
                return null;
            }

            // get trigger indices
            byte srcTriggerIndexZeroBase = (byte)(srcTriggerIndex - 1);
            // Both indices become the zero-based bytes the commands carry. The source byte is
            // emitted only for trigger sources.
            byte dstTriggerIndexZeroBase = (byte)(dstTriggerIndex - 1);

            var commandList = new List<byte[]>();
            // This stays 0 without scaling, so the closing JUMP returns to the very start. With
            // scaling it becomes 32, so the limit setup runs only once.
            int innerCommandsLenBeforeScale = 0;

            // get trigger axes
            byte varAxisG = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger, dstTriggerIndex);
            byte varAxisL = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger, dstTriggerIndex);

            byte varAxisRelG = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger, dstTriggerIndex);
            byte varAxisRelL = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger, dstTriggerIndex);

            // get locked axes if exist

            bool locksAvailable = false;

            // The global lock variable is derived from the global relative axis, and the local
            // lock from the global lock. A zero result means there is no lock.
            byte varRelLockG = GetVarGlobalLockedVirtualRelativeAxis(varAxisRelG);
            byte varRelLockL = GetVarLocalLockedVirtualRelativeAxis(varRelLockG);

            // Locks are used only when both the global relative axis and its lock variable are
            // non-zero.
            if (varAxisRelG != 0 && varRelLockG != 0)
            {
                locksAvailable = true;
            }

            if (scaleTrigger)
            {
                // Eight four-byte VAR_SET_IMM commands (32 bytes) fill VAR1 through VAR8. Each
                // 0x00, 0x80 pair stores 32768 (0x8000) low byte first.
                byte[] scaleLimitsSetter = {
                    //        VAR_SET_IMM var_virtual, imm ; Trigger value lower limit
                    (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, (byte)REWASD_MACRO_EXTERNAL_VARIABLES.REWASD_EXTERNAL_VAR_VAR1, (byte)(triggerLow % 256), (byte)(triggerLow / 256),
                    //        VAR_SET_IMM var_virtual, imm ; Output value lower limit
                    (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, (byte)REWASD_MACRO_EXTERNAL_VARIABLES.REWASD_EXTERNAL_VAR_VAR2, 0x00, 0x00,
                    //        VAR_SET_IMM var_virtual, imm ; Trigger value upper limit
                    (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, (byte)REWASD_MACRO_EXTERNAL_VARIABLES.REWASD_EXTERNAL_VAR_VAR3, (byte)(triggerMax % 256), (byte)(triggerMax / 256),
                    //        VAR_SET_IMM var_virtual, imm ; Output value upper limit
                    (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, (byte)REWASD_MACRO_EXTERNAL_VARIABLES.REWASD_EXTERNAL_VAR_VAR4, 0x00, 0x80,
                    //        VAR_SET_IMM var_virtual, imm ; Output limit function lower limit
                    (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, (byte)REWASD_MACRO_EXTERNAL_VARIABLES.REWASD_EXTERNAL_VAR_VAR5, (byte)(triggerMax % 256), (byte)(triggerMax / 256),
                    //        VAR_SET_IMM var_virtual, imm ; Output limit
                    (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, (byte)REWASD_MACRO_EXTERNAL_VARIABLES.REWASD_EXTERNAL_VAR_VAR6, 0x00, 0x80,
                    //        VAR_SET_IMM var_virtual, imm ; Remap lower limit
                    (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, (byte)REWASD_MACRO_EXTERNAL_VARIABLES.REWASD_EXTERNAL_VAR_VAR7, (byte)(triggerMax % 256), (byte)(triggerMax / 256),
                    //        VAR_SET_IMM var_virtual, imm ; Remap upper limit
                    (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, (byte)REWASD_MACRO_EXTERNAL_VARIABLES.REWASD_EXTERNAL_VAR_VAR8, 0x00, 0x80,
                };

                commandList.Add(scaleLimitsSetter);

                innerCommandsLenBeforeScale = commandList.SelectMany(x => x).ToArray().Length;
            }

            // The press body is collected separately so its total length is known for the lock
            // skip.
            List<byte[]> commandListMacro = new List<byte[]>();

            //        srcTrigger ( trigger_id ), var_virtual
            if (IsTriggerCommand(srcTrigger))
            {
                // Trigger sources take five bytes: opcode, bitmask, target variable and zero-based
                // trigger index.
                commandListMacro.Add(new byte[]
                {
                    (byte)srcTrigger, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
                    varVirtual, srcTriggerIndexZeroBase
                });
            }
            else // srcTrigger is a digital button
            {
                // Digital sources omit the index byte and take four bytes.
                commandListMacro.Add(new byte[]
                {
                    (byte)srcTrigger, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
                    varVirtual
                });
            }
                            

            if (scaleTrigger)
            {
                // The clamp sits directly after the read, so the clamped value is what propagates.
                commandListMacro.Add(new byte[] {
                    //        CLAMP var_virtual, 4, var1
                    (byte)REWASD_MACRO_COMMAND.CLAMP, varVirtual, 0x04, (byte)REWASD_MACRO_EXTERNAL_VARIABLES.REWASD_EXTERNAL_VAR_VAR1
                });
            }

            // The 0x00, 0x80 after dstTrigger is the 0x8000 bitmask low byte first, the same value
            // as the default controllerIndexBitmask. It is not the caller's bitmask.
            commandListMacro.Add(new byte[] {
                //        VTF local_abs_axis, var_virtual
                (byte)REWASD_MACRO_COMMAND.VTF, varAxisL, varVirtual,
                //        VAR_VIRT_TO_ABS_BRIDGE global_abs_axis, local_abs_axis
                (byte)REWASD_MACRO_COMMAND.VAR_VIRT_TO_ABS_BRIDGE, varAxisG, varAxisL,
                //        VAR_VIRTUAL_INCLAMP global_rel_axis, local_rel_axis, 8
                (byte)REWASD_MACRO_COMMAND.VAR_VIRTUAL_INCLAMP, varAxisRelG, varAxisRelL, 8,
                //        VIRT_X_AXIS_STICK_LOAD_REL var_virtual, local_rel_axis
                (byte)REWASD_MACRO_COMMAND.VIRT_X_AXIS_STICK_LOAD_REL, varVirtual, varAxisRelL,
                (byte)dstTrigger, 0x00, 0x80, varVirtual, dstTriggerIndexZeroBase
            });

            byte[] macroPressTrigger = commandListMacro.SelectMany(x => x).ToArray();

            if (locksAvailable)
            {
                byte[] varG2L_A = SetVarGlobalToLocal(varRelLockG, varRelLockL, 8);
                // VAR_SET_IF_ZERO on the local lock variable carries macroPressTrigger.Length as
                // its two-byte operand. macroPressTrigger is appended immediately after it, so the
                // operand matches that block's size exactly and must be computed once the block is
                // complete.
                byte[] varG2L_B = { (byte)REWASD_MACRO_COMMAND.VAR_SET_IF_ZERO, varRelLockL, 0x01, 0x00, (byte)(macroPressTrigger.Length % 256), (byte)(macroPressTrigger.Length / 256) };
                commandList.Add(varG2L_A);
                commandList.Add(varG2L_B);
            }
            commandList.Add(macroPressTrigger);

            // The timer sits after the press body and before the mask conditions, and the JUMP
            // brings control back above it.
            byte[] timerSetter = { (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, GetVirtualTimerPeriod(performance), 0x00 };
            commandList.Add(timerSetter);

            // MASK BEGINS
            if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                // i indexes the parallel type and bitmask lists, exactly as in the digital
                // template.
                int i = 0;
                foreach (var expression in maskItemConditions)
                {
                    int index = -1;
                    int controllerBitmask = controllerBitmaskList[i];
                    if (expression.ControllerFamily.IsGamepad() && IsGamepadButtonValid(expression.GamepadButton, controllerTypeList[i], expression.IsTiltMode))
                    {
                        if (expression.VirtualGlobalButton.IsGlobal)
                        {
                            index = (int)expression.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0;
                        }
                        else
                        {
                            index = (byte)GetGamepadButtonIndex(expression.GamepadButton, controllerTypeList[i], expression.IsTiltMode);
                        }
                    }
                    else if (expression.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(expression.KeyScanCode))
                    {
                        if (expression.VirtualGlobalButton.IsGlobal)
                        {
                            index = (int)expression.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0;
                        }
                        else
                        {
                            index = (byte)((expression.KeyScanCode.IsMouse ? (ushort)KeyScanCodeV2.GetMouseServiceButton(expression.KeyScanCode) : (ushort)KeyScanCodeV2.GetIndex(expression.KeyScanCode)) - 1);
                        }
                    }

                    if (index == -1)
                    {
                        i++;
                        continue;
                    }

                    // The last two bytes are placeholders, filled in once virtXBOnSuccess is
                    // sized.
                    byte[] innerCommands = { (byte)REWASD_MACRO_COMMAND.IFEXT, (byte)(controllerBitmask % 256), (byte)(controllerBitmask / 256), (byte)(index % 256), (byte)(index / 256),  0x00, 0x00 };
                    // On a match this waits 20, zeroes varVirtual and pushes zero through the
                    // absolute axis variables to the destination trigger. It then emits
                    // TIMER_BLOCK 1 and a zero byte. The total is 3+4+3+3+5+4 = 22 bytes, so the
                    // IFEXT skip is 0x16, 0x00. Unlike the press body, the relative axis variables
                    // are not updated here.
                    byte[] virtXBOnSuccess = {
                        (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, 20, 0x00,
                        (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, varVirtual, 0x00, 0x00,
                        (byte)REWASD_MACRO_COMMAND.VTF,
                            varAxisL, varVirtual,
                        (byte)REWASD_MACRO_COMMAND.VAR_VIRT_TO_ABS_BRIDGE,
                            varAxisG, varAxisL,
                        (byte)dstTrigger, 0x00, 128, varVirtual, dstTriggerIndexZeroBase,
                        (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, 0x01, 0x00, 0x00
                    };

                    // Writes the skip length low byte first into the two trailing header bytes.
                    innerCommands[innerCommands.Length - 2] = (byte)(virtXBOnSuccess.Length % 256);
                    innerCommands[innerCommands.Length - 1] = (byte)(virtXBOnSuccess.Length / 256);

                    commandList.Add(innerCommands);
                    commandList.Add(virtXBOnSuccess);
                    i++;
                }
            }
            // MASK ENDS

            int innerCommandsLenTotal = XBUtils.GetListRangeElementsTotalSize(ref commandList, 0, commandList.Count);

            // For example, with scaling, no lock and no conditions, the total is 32 plus the body
            // plus the three-byte timer. The offset measured from past the JUMP then lands on byte
            // 32, the first byte after the limit setters.
            int jumpToEndOfMaskCommand = innerCommandsLenBeforeScale - (innerCommandsLenTotal + 3); // jmp command bytes

            byte jumpToEndOfMaskCommandLowBits = (byte)((jumpToEndOfMaskCommand >> 00) & 0xFF);
            byte jumpToEndOfMaskCommandHighBits = (byte)((jumpToEndOfMaskCommand >> 8) & 0xFF);

            byte[] varvirtJumpOverIt = { (byte)REWASD_MACRO_COMMAND.JUMP, jumpToEndOfMaskCommandLowBits, jumpToEndOfMaskCommandHighBits };

            commandList.Add(varvirtJumpOverIt);

            return commandList.SelectMany(x => x).ToArray();
        }
        /// <summary>
        /// Builds the release for an analog trigger. A one-byte 0x02 command comes first. With
        /// locks, a copy of the global lock to the local lock and a conditional section follow,
        /// then a JUMP back to byte 1. After that, varVirtual is zeroed and pushed through the axis
        /// variables to dstTrigger, then TIMER_BLOCK 1 and DEREFERENCE close the sequence. The lock
        /// test differs from the press builder: both lock variables must be non-zero.
        /// </summary>
        public static byte[] VirtualTriggerRelease(byte dstTrigger, int dstTriggerIndex, byte varVirtual)
        {
            if (IsTriggerCommand(dstTrigger) && dstTriggerIndex == 0)
            {
                Tracer.TraceWrite($"VirtualTriggerRelease: invalid TriggerIndex!");

                return null;
            }

            byte dstTriggerIndexZeroBase = (byte)(dstTriggerIndex - 1);

            List<byte[]> commandList = new List<byte[]>();

            byte varAxisG = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger, dstTriggerIndex);
            byte varAxisL = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger, dstTriggerIndex);

            byte varAxisRelG = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger, dstTriggerIndex);
            byte varAxisRelL = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstTrigger, dstTriggerIndex);


            bool locksAvailable = false;

            byte varRelLockG = GetVarGlobalLockedVirtualRelativeAxis(varAxisRelG);
            byte varRelLockL = GetVarLocalLockedVirtualRelativeAxis(varRelLockG);

            if (varRelLockG != 0 && varRelLockL != 0)
            {
                locksAvailable = true;
            }

            // This is a single byte, and its size becomes holdCommandSize, the JUMP target.
            byte[] timerSetter = { 0x02 };
            commandList.Add(timerSetter);

            int holdCommandSize = timerSetter.Length;

            if (locksAvailable)
            {
                byte[] varG2L_A = SetVarGlobalToLocal(varRelLockG, varRelLockL, 8);
                commandList.Add(varG2L_A);

                // The operand 6 equals the three-byte timer at the end of this array plus the
                // three-byte JUMP appended after it.
                byte[] varUnhold = { (byte)REWASD_MACRO_COMMAND.VAR_SET_IF_ZERO, varRelLockL, 0x00, 0x00, 6, 0x00, 0x14, 0x01, 0x00 };

                commandList.Add(varUnhold);

                int innerCommandsLenTotal = XBUtils.GetListRangeElementsTotalSize(ref commandList, 0, commandList.Count);

                // If SetVarGlobalToLocal returns N bytes, the total is 1 + N + 9. The offset 1 -
                // (N + 13) then leads back to byte 1, just past the 0x02, so the copy and test
                // repeat.
                int jumpToEndOfMaskCommand = holdCommandSize - (innerCommandsLenTotal + 3);

                byte jumpToEndOfMaskCommandLowBits = (byte)((jumpToEndOfMaskCommand >> 00) & 0xFF);
                byte jumpToEndOfMaskCommandHighBits = (byte)((jumpToEndOfMaskCommand >> 8) & 0xFF);

                byte[] varvirtJumpOverIt = { (byte)REWASD_MACRO_COMMAND.JUMP, jumpToEndOfMaskCommandLowBits, jumpToEndOfMaskCommandHighBits };

                commandList.Add(varvirtJumpOverIt);
            }

            // Zeroes varVirtual and pushes zero through the absolute and relative axis variables
            // to dstTrigger, using bitmask 0x8000 again. It then emits TIMER_BLOCK 1 with a zero
            // high byte.
            byte[] dataClassTrigger = {
                (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, varVirtual, 0x00, 0x00,                             // redo zero
                (byte)REWASD_MACRO_COMMAND.VTF, varAxisL, varVirtual,
                (byte)REWASD_MACRO_COMMAND.VAR_VIRT_TO_ABS_BRIDGE, varAxisG, varAxisL,
                (byte)REWASD_MACRO_COMMAND.VAR_VIRTUAL_INCLAMP, varAxisRelG, varAxisRelL, 8,
                (byte)REWASD_MACRO_COMMAND.VIRT_X_AXIS_STICK_LOAD_REL, varVirtual, varAxisRelL,
                (byte)dstTrigger, 0x00, 0x80, varVirtual, dstTriggerIndexZeroBase,
                            (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, 0x01, 0x00
            };

            commandList.Add(dataClassTrigger);

            // DEREFERENCE is the last command of the release.
            byte[] clearVirtual = { (byte)REWASD_MACRO_COMMAND.DEREFERENCE };
            commandList.Add(clearVirtual);

            return commandList.SelectMany(x => x).ToArray();

        }
        /// <summary>
        /// Follows the same repeating shape as the analog trigger press, without scaling, axis
        /// variables or locks. The source read and destination write share one fragment, followed
        /// by a timer, the mask conditions and a JUMP back to byte 0.
        /// </summary>
        public static byte[] VirtualDS3PressWithMask(ushort controllerIndexBitmask, ref List<MaskItemConditionCompiler> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte srcTrigger, int srcTriggerIndex, byte dstTrigger, int dstTriggerIndex, byte varVirtual, Performance performance)
        {
            if ((IsTriggerCommand(srcTrigger) && srcTriggerIndex == 0) || (IsTriggerCommand(dstTrigger) && dstTriggerIndex == 0))
            {
                Tracer.TraceWrite($"VirtualTriggerPressWithMask: invalid TriggerIndex!");

                return null;
            }

            byte srcTriggerIndexZeroBase = (byte)(srcTriggerIndex - 1);
            byte dstTriggerIndexZeroBase = (byte)(dstTriggerIndex - 1);

            var commandList = new List<byte[]>();
            // Never changed in this builder, so the JUMP always targets the first byte.
            int innerCommandsLenBeforeScale = 0;


            List<byte[]> commandListMacro = new List<byte[]>();

            // Ten bytes. The source always carries its index byte here, unlike the trigger press,
            // followed directly by the destination write with bitmask 0x8000.
            commandListMacro.Add(new byte[]
            {
                (byte)srcTrigger, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
                varVirtual, srcTriggerIndexZeroBase,
                (byte)dstTrigger, 0x00, 128, varVirtual, dstTriggerIndexZeroBase
            });

            byte[] macroPressTrigger = commandListMacro.SelectMany(x => x).ToArray();

            commandList.Add(macroPressTrigger);
            byte[] timerSetter = { (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, GetVirtualTimerPeriod(performance), 0x00 };
            commandList.Add(timerSetter);

            if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                // i indexes the parallel type and bitmask lists, as in the other builders.
                int i = 0;
                foreach (var expression in maskItemConditions)
                {
                    int index = -1;
                    int controllerBitmask = controllerBitmaskList[i];
                    if (expression.ControllerFamily.IsGamepad() && IsGamepadButtonValid(expression.GamepadButton, controllerTypeList[i], expression.IsTiltMode))
                    {
                        if (expression.VirtualGlobalButton.IsGlobal)
                        {
                            index = (int)expression.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0;
                        }
                        else
                        {
                            index = (byte)GetGamepadButtonIndex(expression.GamepadButton, controllerTypeList[i], expression.IsTiltMode);
                        }
                    }
                    else if (expression.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(expression.KeyScanCode))
                    {
                        if (expression.VirtualGlobalButton.IsGlobal)
                        {
                            index = (int)expression.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0;
                        }
                        else
                        {
                            index = (byte)((expression.KeyScanCode.IsMouse ? (ushort)KeyScanCodeV2.GetMouseServiceButton(expression.KeyScanCode) : (ushort)KeyScanCodeV2.GetIndex(expression.KeyScanCode)) - 1);
                        }
                    }

                    if (index == -1)
                    {
                        i++;
                        continue;
                    }

                    byte[] innerCommands = { (byte)REWASD_MACRO_COMMAND.IFEXT, (byte)(controllerBitmask % 256), (byte)(controllerBitmask / 256), (byte)(index % 256), (byte)(index / 256), 0x00, 0x00 };
                    // Zeroes varVirtual, writes it to the destination and emits TIMER_BLOCK 1 and
                    // a zero byte. The total is 3+4+5+4 = 16 bytes, so the skip is 0x10, 0x00.
                    byte[] virtXBOnSuccess = {
                        (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, 20, 0x00,
                        (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, varVirtual, 0x00, 0x00,
                        (byte)dstTrigger, 0x00, 128, varVirtual, dstTriggerIndexZeroBase,
                        (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, 0x01, 0x00, 0x00
                    };

                    // Writes the skip length low byte first.
                    innerCommands[innerCommands.Length - 2] = (byte)(virtXBOnSuccess.Length % 256);
                    innerCommands[innerCommands.Length - 1] = (byte)(virtXBOnSuccess.Length / 256);

                    commandList.Add(innerCommands);
                    commandList.Add(virtXBOnSuccess);
                    i++;
                }
            }

            int innerCommandsLenTotal = XBUtils.GetListRangeElementsTotalSize(ref commandList, 0, commandList.Count);

            // With no usable conditions the fragments total 10 + 3 = 13 bytes. The offset is 0 -
            // 16 = -16, written as 0xF0, 0xFF.
            int jumpToEndOfMaskCommand = innerCommandsLenBeforeScale - (innerCommandsLenTotal + 3); // jmp command bytes

            byte jumpToEndOfMaskCommandLowBits = (byte)((jumpToEndOfMaskCommand >> 00) & 0xFF);
            byte jumpToEndOfMaskCommandHighBits = (byte)((jumpToEndOfMaskCommand >> 8) & 0xFF);

            byte[] varvirtJumpOverIt = { (byte)REWASD_MACRO_COMMAND.JUMP, jumpToEndOfMaskCommandLowBits, jumpToEndOfMaskCommandHighBits };

            commandList.Add(varvirtJumpOverIt);

            return commandList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the DS3 release. It emits the 0x02 byte, zeroes varVirtual, writes it to
        /// dstTrigger, then TIMER_BLOCK 1 and DEREFERENCE. The result is 1 + 12 + 1 = 14 bytes,
        /// with no lock handling and no JUMP.
        /// </summary>
        public static byte[] VirtualDS3Release(byte dstTrigger, int dstTriggerIndex, byte varVirtual)
        {
            if (IsTriggerCommand(dstTrigger) && dstTriggerIndex == 0)
            {
                Tracer.TraceWrite($"VirtualTriggerRelease: invalid TriggerIndex!");

                return null;
            }

            byte dstTriggerIndexZeroBase = (byte)(dstTriggerIndex - 1);

            List<byte[]> commandList = new List<byte[]>();

            byte[] timerSetter = { 0x02 };
            commandList.Add(timerSetter);
            byte[] dataClassTrigger = {
                (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, varVirtual, 0x00, 0x00,                             // redo zero
                (byte)dstTrigger, 0x00, 128, varVirtual, dstTriggerIndexZeroBase,
                            (byte)REWASD_MACRO_COMMAND.TIMER_BLOCK, 0x01, 0x00
            };

            commandList.Add(dataClassTrigger);

            byte[] clearVirtual = { (byte)REWASD_MACRO_COMMAND.DEREFERENCE };
            commandList.Add(clearVirtual);

            return commandList.SelectMany(x => x).ToArray();

        }

        /// <summary>
        /// Four bytes: the motor opcode, 0x00, 0x80 (bitmask 0x8000 low byte first) and the
        /// variable.
        /// </summary>
        private static byte[] GetVirtualMotorInternal(Byte srcMotor, byte varVirtual)
        {
            return new byte[] { srcMotor, 0x00, 128, varVirtual };
        }

        /// <summary>
        /// Finds the settings for the motor named by srcMotor. vibrationSettings stays null when
        /// srcMotor is not one of the four motor opcodes, when any settings object is null, or when
        /// the motor is off with no other motor redirected to it.
        /// </summary>
        private static void CheckVibrationSettings(Byte srcMotor, VibrationSettings mainLeft, VibrationSettings mainRight, VibrationSettings triggerLeft, VibrationSettings triggerRight,  out VibrationSettings vibrationSettings, out bool vibrationTurnedOff, out bool externalVibrationPresent)
        {
            vibrationSettings = null;
            vibrationTurnedOff = false;
            externalVibrationPresent = false;
            bool mainLeftSelected = srcMotor == (int)REWASD_MACRO_COMMAND.MOTOR_X;
            bool mainRightSelected = srcMotor == (int)REWASD_MACRO_COMMAND.MOTOR_Y;
            bool triggerLeftSelected = srcMotor == (int)REWASD_MACRO_COMMAND.MOTOR_LEFT_TRIGGER;
            bool triggerRightSelected = srcMotor == (int)REWASD_MACRO_COMMAND.MOTOR_RIGHT_TRIGGER;
            if (!mainLeftSelected && !mainRightSelected && !triggerLeftSelected && !triggerRightSelected)
                return;

            if (mainLeft == null || mainRight == null || triggerLeft == null || triggerRight == null)
                return;

            // A motor counts as off when its intensity is 0 or it is not turned on. It counts as
            // fed externally when any other motor's InsteadOf flag for it is set. An off motor
            // that is fed externally still gets its settings returned.
            if (mainLeftSelected)
            {
                vibrationTurnedOff = mainLeft.Intensivity == 0 || !mainLeft.TurnedOn;
                externalVibrationPresent = mainRight.InsteadOfMainLeft || triggerLeft.InsteadOfMainLeft || triggerRight.InsteadOfMainLeft;
                if (vibrationTurnedOff && !externalVibrationPresent)
                    return;
                vibrationSettings = mainLeft;
            }
            if (mainRightSelected)
            {
                vibrationTurnedOff = mainRight.Intensivity == 0 || !mainRight.TurnedOn;
                externalVibrationPresent = mainLeft.InsteadOfMainRight || triggerLeft.InsteadOfMainRight || triggerRight.InsteadOfMainRight;
                if (vibrationTurnedOff && !externalVibrationPresent)
                    return;
                vibrationSettings = mainRight;
            }
            if (triggerLeftSelected)
            {
                vibrationTurnedOff = triggerLeft.Intensivity == 0 || !triggerLeft.TurnedOn;
                externalVibrationPresent = mainLeft.InsteadOfTriggerLeft || mainRight.InsteadOfTriggerLeft || triggerRight.InsteadOfTriggerLeft;
                if (vibrationTurnedOff && !externalVibrationPresent)
                    return;
                vibrationSettings = triggerLeft;
            }
            if (triggerRightSelected)
            {
                vibrationTurnedOff = triggerRight.Intensivity == 0 || !triggerRight.TurnedOn;
                externalVibrationPresent = mainLeft.InsteadOfTriggerRight || mainRight.InsteadOfTriggerRight || triggerLeft.InsteadOfTriggerRight;
                if (vibrationTurnedOff && !externalVibrationPresent)
                    return;
                vibrationSettings = triggerRight;
            }
        }

        /// <summary>
        /// vibrationSettings must be non-null, since it is dereferenced at once. The emitted code
        /// copies varVirtualCur into variable 0x20, scales it by the intensity and sends it to
        /// dstMotor.
        /// </summary>
        private static byte[] ApplyMotorInternal(ushort bitmask, byte dstMotor, byte varVirtualCur, VibrationSettings vibrationSettings)
        {
            // Intensities above 100 are capped at 100.
            byte intensivity = vibrationSettings.Intensivity > 100 ? (byte)100 : (byte)vibrationSettings.Intensivity;


            // Variable 0x20 (32) is the same variable number that
            // CompileVirtualGamepadTriggerButtonAbs loads.
            List<byte[]> commandList = new List<byte[]>
            { new byte[] { (byte)REWASD_MACRO_COMMAND.VTF, 0x20, varVirtualCur } };     //VTF target out, varvirtual

            // Intensity 0 overwrites the copied value with zero.
            if (intensivity == 0)
                commandList.Add(new byte[] { (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, 0x20, 0x00, 0x00 });
            // For example, at 50 the value is multiplied by 50 and divided by 100, which halves
            // it. At 100 neither command is emitted and the value passes unchanged.
            if (intensivity > 0 && intensivity < 100)
                commandList.Add(new byte[] { (byte)REWASD_MACRO_COMMAND.VAR_MUL_IMM, 0x20, intensivity, 0x00, (byte)REWASD_MACRO_COMMAND.VAR_DIV_IMM, 0x20, 100, 0x00 });

            // Motor command: opcode, bitmask low then high, operand 1 and variable 0x20.
            commandList.Add(new byte[] { dstMotor, (byte)(bitmask % 256), (byte)(bitmask / 256), 1, 0x20 });
            return commandList.SelectMany(x => x).ToArray();
        }

        private static byte[] ApplyZeroMotorInternal(ushort bitmask, byte dstMotor)
        {
            // Uses the same five-byte motor layout with 0 in the last byte instead of variable
            // 0x20.
            return new byte[] { dstMotor, (byte)(bitmask % 256), (byte)(bitmask / 256), 1, 0 };
        }
    }
}
