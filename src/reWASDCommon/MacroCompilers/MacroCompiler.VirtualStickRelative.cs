/*
 * Builds byte sequences for macro command streams that drive virtual gamepad sticks and triggers,
 * including relative direction moves and resets of their running error slots. Each builder creates
 * small byte arrays, each starting with a command byte followed by slot numbers or little-endian
 * constants, and flattens them with SelectMany into one array. Per-axis slot numbers come from
 * fixed switch tables, so press, update and reset code for the same axis refer to the same slots;
 * for the left stick X axis these are restore 106, overflow 107, lack 108 and temp 109. Several
 * builders return null for input they reject. Some length bytes are written after the parts are
 * built, from the byte lengths of the arrays that follow them.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Produces the press sequence only when the source button is a stick or gyro-tilt
        /// direction and the mapped key is a virtual gamepad direction, and otherwise returns null.
        /// The deflection point list is passed by reference straight through to the template.
        /// </summary>
        public static byte[] CompileDirectionToVirtualDirectionPressBytes(
           ushort controllerIndexBitmask,
           bool isTiltMode,
           ushort mappedKeysByte,
           GamepadButton gamepadButton,
           ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints,
           bool additionalStickNativeMode,
           Performance performance,
           byte modeIndex = 0)
        {
            // Both checks must pass; failing either yields null instead of bytes, so callers must
            // handle null.
            if (!gamepadButton.IsAnyStickOrGyroTiltDirection() ||
                !XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.IsMappedVirtualGamepadDirection(mappedKeysByte))
            {
                return null;
            }
            return DirectionToVirtualDirectionPressTemplate(controllerIndexBitmask, isTiltMode, mappedKeysByte, ref deflectionPoints, gamepadButton, modeIndex, additionalStickNativeMode, performance);
        }

        /// <summary>
        /// Release counterpart of the press builder, with the same two guards; it needs no
        /// controller bitmask, deflection points, mode or performance data.
        /// </summary>
        public static byte[] CompileDirectionToVirtualDirectionReleaseBytes(bool isTiltMode, ushort mappedKeysByte, GamepadButton gamepadButton)
        {
            if (!gamepadButton.IsAnyStickOrGyroTiltDirection() ||
                !XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.IsMappedVirtualGamepadDirection(mappedKeysByte))
            {
                return null;
            }
            return DirectionToVirtualDirectionReleaseTemplate(isTiltMode, mappedKeysByte, gamepadButton);
        }

        /// <summary>
        /// Emits one axis-read instruction: the command byte, the controller bitmask as low byte
        /// then high byte, then operands that depend on the command. For example, 32768 (0x8000)
        /// becomes the bytes 0, 128.
        /// </summary>
        private static byte[] CompileGetAxisValue(REWASD_MACRO_COMMAND command, int triggerIndex, ushort controllerIndexBitmask, byte resultVar, bool isAxisY = false)
        {
            // A trigger read needs a 1-based trigger index, so index 0 is traced and rejected with
            // null.
            if (IsTriggerCommand(command) && triggerIndex == 0)
            {
                Tracer.TraceWrite("VirtualDirectionPress: invalid TriggerIndex!");
                return null;
            }

            // Converts the index to 0-based, so 1 becomes 0 and 2 becomes 1; for non-trigger calls
            // with index 0 it wraps to 255, but only the m_get_trigger form writes it.
            byte varGlobalVirtualTrigger = (byte)(triggerIndex - 1);
            // Stick reads take 5 bytes, with resultVar in the fourth byte and 32 in the fifth for
            // X, swapped for Y. Trigger reads put the 0-based index in the fifth byte, and any
            // other command gives 4 bytes ending in resultVar.
            byte[] get_axis_value = (command == REWASD_MACRO_COMMAND.m_get_left_stick || command == REWASD_MACRO_COMMAND.m_get_right_stick) ?
                (!isAxisY ? new byte[5] { (byte)command, (byte)(controllerIndexBitmask % 0x100), (byte)(controllerIndexBitmask / 0x100), resultVar, 32 } : new byte[5] { (byte)command, (byte)(controllerIndexBitmask % 0x100), (byte)(controllerIndexBitmask / 0x100), 32, resultVar }) :
                (command == REWASD_MACRO_COMMAND.m_get_trigger) ? new byte[5] { (byte)command, (byte)(controllerIndexBitmask % 0x100), (byte)(controllerIndexBitmask / 0x100), resultVar, varGlobalVirtualTrigger } :
                new byte[4] { (byte)command, (byte)(controllerIndexBitmask % 0x100), (byte)(controllerIndexBitmask / 0x100), resultVar };

            return get_axis_value;
        }

        /// <summary>
        /// True only for the four up/down directions; left/right directions and triggers count as
        /// X, which picks the operand order in CompileGetAxisValue.
        /// </summary>
        private static bool IsAxisY(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            return virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.LeftStickUp ||
                                virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.LeftStickDown ||
                                virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.RightStickUp ||
                                virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.RightStickDown;
        }

        /// <summary>
        /// Builds a fixed refresh sequence for one whole stick. step_1 covers X, step_2 covers Y
        /// with the same layout, and step_3 is a closing block ending in the stick's own command
        /// byte (91 for left, 102 for right).
        /// </summary>
        private static byte[] VirtualGamepadStickUpdate(Stick stick)
        {
            var bytes_list = new List<byte[]>();

            byte curr_stick_x_xyz;
            byte curr_stick_y_xyz;
            byte axis_value_x;
            byte axis_value_y;

            byte r_sign_x;
            byte r_sign_y;
            byte curr_sign_x;
            byte curr_sign_y;

            byte axis_abs_command;

            // The left stick's 11/12 and 17/18 are the same slots that the absolute and relative
            // global lookups at the end of this class return for left X/Y; the right stick uses
            // 13/14 and 19/20.
            switch (stick)
            {
                case Stick.Left:
                    curr_stick_x_xyz = 11;
                    curr_stick_y_xyz = 12;
                    axis_value_x = 17;
                    axis_value_y = 18;

                    r_sign_x = 23;
                    r_sign_y = 24;
                    curr_sign_x = 130;
                    curr_sign_y = 131;

                    axis_abs_command = 91;
                    break;

                case Stick.Right:
                    curr_stick_x_xyz = 13;
                    curr_stick_y_xyz = 14;
                    axis_value_x = 19;
                    axis_value_y = 20;

                    r_sign_x = 25;
                    r_sign_y = 26;
                    curr_sign_x = 132;
                    curr_sign_y = 133;

                    axis_abs_command = 102;
                    break;

                // Any other Stick value yields null.
                default:
                    return null;
            }

            // Uses 32 and 33 as scratch operands for the absolute slot, the relative slot and the
            // r_sign slot, and ends with curr_sign_x followed by 0, 128, 32.
            byte[] step_1 =
            {
                200, curr_stick_x_xyz,    32, 8,
                200, axis_value_x,    33, 8,

                183, 32, 33,
                200, r_sign_x,    33, 8,

                183, 32, 33,

                curr_sign_x, 0, 128, 32
            };

            // Same layout as step_1, with the Y-axis numbers.
            byte[] step_2 =
            {
                200, curr_stick_y_xyz,    32, 8,
                200, axis_value_y,    33, 8,

                183, 32, 33,
                200, r_sign_y,    33, 8,

                183, 32, 33,

                curr_sign_y, 0, 128, 32
            };

            byte[] step_3 =
            {
                20, 1, 0, 8,
                axis_abs_command,
            };

            // X block, then Y block, then the closing block.
            bytes_list.Add(step_1);
            bytes_list.Add(step_2);
            bytes_list.Add(step_3);

            return bytes_list.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Never null, since Stick.Left has a case in the switch.
        /// </summary>
        public static byte[] VirtualGamepadLeftStickUpdate()
        {
            return VirtualGamepadStickUpdate(Stick.Left);
        }

        /// <summary>
        /// Never null, since Stick.Right has a case in the switch.
        /// </summary>
        public static byte[] VirtualGamepadRightStickUpdate()
        {
            return VirtualGamepadStickUpdate(Stick.Right);
        }

        /// <summary>
        /// Compiles one relative move of stickDirectionValue on a virtual stick axis or trigger. It
        /// returns null for a non-virtual-stick button (unless skipValidation is set) or for a zero
        /// value. Otherwise it loads the magnitude, reads the current axis, runs the overflow and
        /// error steps, adds second-axis bookkeeping for sticks, emits the command from
        /// GetVirtualStickAbsoluteCommand, and clears the restore, overflow and global error slots.
        /// </summary>
        public static byte[] CompileVirtualGamepadStickRelativeDirection(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton, int stickDirectionValue, bool skipCutStickDirectionValue = false, bool skipValidation = false, bool isMouseZone = false)
        {
            if (!skipValidation)
            {
                if (!IsVirtualStickDirection(virtualGlobalAnalogButton))
                {
                    return null;
                }
            }

            // A zero move produces null, not an empty array.
            if (stickDirectionValue == 0)
            {
                return null;
            }

            // Clamps to the 16-bit signed range unless the caller opts out: 40000 becomes 32767
            // and -40000 becomes -32768.
            if (!skipCutStickDirectionValue)
            {
                if (stickDirectionValue > short.MaxValue)
                {
                    stickDirectionValue = short.MaxValue;
                }
                else if (stickDirectionValue < short.MinValue)
                {
                    stickDirectionValue = short.MinValue;
                }
            }

            // The sign is kept apart from the magnitude; zero was already excluded, so true here
            // means positive.
            bool sign = (stickDirectionValue >= 0) ? true : false;
            // If clamping was skipped, int.MinValue makes Math.Abs throw OverflowException. For
            // example, -300 gives a magnitude of 300.
            stickDirectionValue = Math.Abs(stickDirectionValue);

            // Splits the magnitude little-endian: 300 = 0x012C gives 0x2C, 0x01, 0, 0, and a
            // clamped -32768 gives 0, 0x80, 0, 0.
            byte byte_0 = (byte)((stickDirectionValue) & 0xFF);
            byte byte_1 = (byte)((stickDirectionValue >> 8) & 0xFF);
            byte byte_2 = (byte)((stickDirectionValue >> 16) & 0xFF);
            byte byte_3 = (byte)((stickDirectionValue >> 24) & 0xFF);

            // The trigger index returned here is reused for every read below, including the reads
            // of the second axis.
            var get_axis_command = StickGetAxisCommand(virtualGlobalAnalogButton, out int triggerIndex);
            var virtual_stick_abs_cmd = GetVirtualStickAbsoluteCommand(virtualGlobalAnalogButton, out _);
            var var_tgv_stick = GetVirtualStickVar(virtualGlobalAnalogButton);

            // For LeftStickLeft or LeftStickRight, the restore, overflow and temp slots resolve to
            // 106, 107 and 109 from the switches below; the lack slot is 108.
            var var_gl_rel_axis = GetVarGlobalVirtualStickRelativeAxis(virtualGlobalAnalogButton);
            var var_lcl_rel_axis = GetVarLocalVirtualStickRelativeAxis(virtualGlobalAnalogButton);
            var var_rel_axis_rstor = GetVarVirtualStickRelativeAxisRestore(virtualGlobalAnalogButton);
            var var_rel_axis_ovrf = GetVarVirtualStickRelativeAxisOverflow(virtualGlobalAnalogButton);
            var var_rel_axis_lack = GetVarVirtualStickRelativeAxisLack(virtualGlobalAnalogButton);
            var var_rel_axis_tmp = GetVarVirtualStickRelativeAxisTemp(virtualGlobalAnalogButton);

            // The other axis of the same stick; only its read command and its overflow, lack and
            // temp slots are used, in step_05_08 and step_20_24.
            var virtualGlobalAnalogButtonSecond = StickGetSecondAxisButton(virtualGlobalAnalogButton);

            var get_axis_command_second = StickGetAxisCommand(virtualGlobalAnalogButtonSecond, out _);

            var var_rel_axis_ovrf_second = GetVarVirtualStickRelativeAxisOverflow(virtualGlobalAnalogButtonSecond);
            var var_rel_axis_lack_second = GetVarVirtualStickRelativeAxisLack(virtualGlobalAnalogButtonSecond);

            var var_rel_axis_tmp_second = GetVarVirtualStickRelativeAxisTemp(virtualGlobalAnalogButtonSecond);

            // Triggers have no second axis, so the two blocks that use it are left out for them.
            bool is_trigger = (virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.LeftTrigger || virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.RightTrigger);

            List<byte[]> bytes_list_00 = new List<byte[]>();
            // Stores the 4-byte magnitude into the temp slot, then works on the relative global,
            // local and restore slots. Bytes 6 and 7 (192 and the temp slot) may be overwritten
            // below depending on the sign.
            bytes_list_00.Add(new byte[]
            {
                151, var_rel_axis_tmp, byte_0, byte_1, byte_2, byte_3,
                192, var_rel_axis_tmp,
                200, var_gl_rel_axis, var_lcl_rel_axis, 8,
                183, var_lcl_rel_axis, var_rel_axis_tmp,
                183, var_rel_axis_rstor, var_rel_axis_tmp
            });
            // Reads the moved axis into the stick slot using bitmask 32768, then combines it with
            // the temp and overflow slots.
            bytes_list_00.Add(CompileGetAxisValue(get_axis_command, triggerIndex: triggerIndex, controllerIndexBitmask: 32768, resultVar: var_tgv_stick, isAxisY: IsAxisY(virtualGlobalAnalogButton)));
            bytes_list_00.Add(new byte[] { 183, var_tgv_stick, var_rel_axis_tmp });
            bytes_list_00.Add(new byte[] { 183, var_tgv_stick, var_rel_axis_ovrf });
            // Flattened before the sign patch, so indices 6 and 7 refer to this array, not to the
            // final output.
            byte[] step_02_04 = bytes_list_00.SelectMany(x => x).ToArray();

            bytes_list_00 = new List<byte[]>();
            // The lack slot is derived from the stick slot; then the second axis is read into its
            // own lack slot.
            bytes_list_00.Add(new byte[] { 182, var_rel_axis_lack, var_tgv_stick });
            bytes_list_00.Add(CompileGetAxisValue(get_axis_command_second, triggerIndex: triggerIndex, controllerIndexBitmask: 32768, resultVar: var_rel_axis_lack_second, isAxisY: IsAxisY(virtualGlobalAnalogButtonSecond)));
            byte[] step_05_08 = bytes_list_00.SelectMany(x => x).ToArray();

            List<byte[]> bytes_list_01 = new List<byte[]>();
            // Trigger commands carry the 0-based trigger index as a fifth byte, the same form
            // CompileGetAxisValue uses for m_get_trigger.
            if (IsTriggerCommand(virtual_stick_abs_cmd))
            {
                bytes_list_01.Add(new byte[] { virtual_stick_abs_cmd, 0, 128, var_tgv_stick, (byte)(triggerIndex - 1) });
            }
            else
            {
                bytes_list_01.Add(new byte[] { virtual_stick_abs_cmd, 0, 128, var_tgv_stick });
            }
            // Ends with the relative global/local pair followed by the bytes 20, 2, 0.
            bytes_list_01.Add(new byte[] { 201, var_gl_rel_axis, var_lcl_rel_axis, 20, 2, 0 });

            byte[] step_11_14 = bytes_list_01.SelectMany(x => x).ToArray();

            List<byte[]> bytes_list_02 = new List<byte[]>();
            // Re-reads both axes after step_11_14 and updates each axis's lack slot and then its
            // overflow slot from the new reading.
            bytes_list_02.Add(CompileGetAxisValue(get_axis_command, triggerIndex: triggerIndex, controllerIndexBitmask: 32768, resultVar: var_rel_axis_tmp, isAxisY: IsAxisY(virtualGlobalAnalogButton)));
            bytes_list_02.Add(new byte[] { 184, var_rel_axis_lack, var_rel_axis_tmp });
            bytes_list_02.Add(new byte[] { 183, var_rel_axis_ovrf, var_rel_axis_lack });

            bytes_list_02.Add(CompileGetAxisValue(get_axis_command_second, triggerIndex: triggerIndex, controllerIndexBitmask: 32768, resultVar: var_rel_axis_tmp_second, isAxisY: IsAxisY(virtualGlobalAnalogButtonSecond)));
            bytes_list_02.Add(new byte[] { 184, var_rel_axis_lack_second, var_rel_axis_tmp_second });
            bytes_list_02.Add(new byte[] { 183, var_rel_axis_ovrf_second, var_rel_axis_lack_second });

            byte[] step_20_24 = bytes_list_02.SelectMany(x => x).ToArray();

            // For a non-negative move, bytes 6 and 7 of step_02_04 become 0xFF, 0xFF; a negative
            // move keeps 192 and the temp slot. So +300 is patched and -300 is not.
            if (sign)
            {
                step_02_04[6] = 0xFF;
                step_02_04[7] = 0xFF;
            }

            List<byte[]> bytes_list = new List<byte[]>() { step_02_04 };
            // With isMouseZone, the stick slot is filtered once before and once after the overflow
            // and error steps; otherwise it is filtered only after them.
            if (isMouseZone)
            {
                bytes_list.Add(FilterStickPosition(var_tgv_stick));
            }
            // Overflow is computed before the local error reset and the filter, and all three act
            // on the same stick slot.
            bytes_list.Add(CalculateStickOverflow(var_tgv_stick, var_rel_axis_ovrf, var_rel_axis_tmp));
            bytes_list.Add(ResetLocalVirtualGamepadStickRelativeErrorInternal(var_tgv_stick));
            bytes_list.Add(FilterStickPosition(var_tgv_stick));
            // Skipped for triggers, as is step_20_24.
            if (!is_trigger)
            {
                bytes_list.Add(step_05_08);
            }
            bytes_list.Add(step_11_14);
            if (!is_trigger)
            {
                bytes_list.Add(step_20_24);
            }

            // Closes by clearing restore and overflow with the default deadzone 0xFF, then all six
            // global relative error slots.
            bytes_list.Add(ResetLocalVirtualGamepadStickRelativeErrorInternal(var_rel_axis_rstor));
            bytes_list.Add(ResetLocalVirtualGamepadStickRelativeErrorInternal(var_rel_axis_ovrf));
            bytes_list.Add(ResetGlobalVirtualDirectionRelativeError());

            return bytes_list.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Two-byte instruction: 194 followed by the slot number.
        /// </summary>
        private static byte[] FilterStickPosition(byte stickVar)
        {
            return new byte[] { 194, stickVar };
        }

        /// <summary>
        /// Fixed 37-byte sequence over three slots, where only the slot numbers vary. The constants
        /// 0, 128 and 255, 127 are the little-endian values 0x8000 and 0x7FFF.
        /// </summary>
        private static byte[] CalculateStickOverflow(byte stickVar, byte varOverflow, byte varTemp)
        {
            byte[] step_00 = new byte[] { 182, varTemp, stickVar,
                195, stickVar, 2, 0,
                192, varTemp,
                170, varTemp, 0, 128, 9, 0,
                151, varOverflow, 0, 0, 0, 0,
                6, 13, 0,
                154, varTemp, 255, 127,
                195, stickVar, 2, 0,
                192, varTemp,

                            182, varOverflow, varTemp
            };
            // Wrapping the single array and flattening it returns a new array holding the same 37
            // bytes.
            return new List<byte[]>() { step_00 }.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Four-part sequence on one slot, with the deadzone written little-endian twice; the
        /// default 0xFF becomes 255, 0. The steps are 8, 4, 22 and 12 bytes long.
        /// </summary>
        private static byte[] ResetLocalVirtualGamepadStickRelativeErrorInternal(byte varLocal, ushort deadzone = 0xFF)
        {
            List<byte[]> bytes_list = new List<byte[]>();

            byte deadzone_0 = (byte)((deadzone) & 0xFF);
            byte deadzone_1 = (byte)((deadzone >> 8) & 0xFF);

            byte[] step_0 = new byte[]
            {
                175, varLocal, 0, 0, 0, 0, 0, 0
            };
            byte[] step_1 = new byte[]
            {
                195, varLocal, 0, 0
            };
            byte[] step_2 = new byte[]
            {
                191, varLocal, 170, varLocal, deadzone_0, deadzone_1, 9, 0,
                151, varLocal, 0, 0, 0, 0,
                6, 2, 0,
                190, varLocal, 6, 0, 0
            };
            byte[] step_3 = new byte[]
            {
                170, varLocal, deadzone_0, deadzone_1, 6, 0,
                151, varLocal, 0, 0, 0, 0
            };

            // Each patched byte holds the byte count of what follows: step_0 gets 4+22+12 = 38,
            // step_1 gets 22 and step_2 gets 12. Only one byte is written, so the totals must stay
            // below 256.
            step_0[step_0.Length - 2] = (byte)(step_1.Length + step_2.Length + step_3.Length);
            step_1[step_1.Length - 2] = (byte)step_2.Length;
            // In step_2 this lands on index 20, inside the trailing 190 group, which leaves the 6
            // at index 19 unchanged.
            step_2[step_2.Length - 2] = (byte)step_3.Length;

            bytes_list.Add(step_0);
            bytes_list.Add(step_1);
            bytes_list.Add(step_2);
            bytes_list.Add(step_3);

            return bytes_list.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Emits one fixed 29-byte block per global slot, with varTemp as scratch and the deadzone
        /// in bytes 16 and 17. No byte is patched here, unlike the local reset.
        /// </summary>
        private static byte[] ResetGlobalVirtualAxisRelativeErrorInternal(byte varGlobal, byte varTemp, ushort deadzone = 0xFF)
        {
            List<byte[]> bytes_list = new List<byte[]>();

            byte deadzone_0 = (byte)((deadzone) & 0xFF);
            byte deadzone_1 = (byte)((deadzone >> 8) & 0xFF);

            byte[] step_0 = new byte[]
            {
                200, varGlobal, varTemp, 8,
                175, varTemp, 0, 0, 0, 0, 17, 0,
                191, varTemp, 170, varTemp, deadzone_0, deadzone_1, 9, 0,
                151, varTemp, 0, 0, 0, 0,
                201, varGlobal, varTemp,
            };
            bytes_list.Add(step_0);

            return bytes_list.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Stick slots 17-20 use the caller's deadzone, while trigger slots 21 and 22 always use
        /// 0xFF. The temp slots 109, 114, 119, 124, 129 and 134 match
        /// GetVarVirtualStickRelativeAxisTemp.
        /// </summary>
        private static byte[] ResetGlobalVirtualDirectionRelativeError(ushort virtualStickRelativeDeadzone = 0xFF)
        {
            List<byte[]> bytes_list = new List<byte[]>()
            {
                ResetGlobalVirtualAxisRelativeErrorInternal(17, 109, virtualStickRelativeDeadzone),
                ResetGlobalVirtualAxisRelativeErrorInternal(18, 114, virtualStickRelativeDeadzone),
                ResetGlobalVirtualAxisRelativeErrorInternal(19, 119, virtualStickRelativeDeadzone),
                ResetGlobalVirtualAxisRelativeErrorInternal(20, 124, virtualStickRelativeDeadzone),
                ResetGlobalVirtualAxisRelativeErrorInternal(21, 129, 0xFF),
                ResetGlobalVirtualAxisRelativeErrorInternal(22, 134, 0xFF)
            };

            return bytes_list.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Resets one axis. step_0 is a header whose bytes 6-7 receive the 16-bit length of the
        /// rest. step_1 reads the source axis into temp and combines it with overflow and restore.
        /// step_2 runs the local error reset on temp. step_3 emits the destination command with
        /// temp, updates the global/local pair and ends with all-zero 4-byte constants for restore
        /// and overflow.
        /// </summary>
        private static byte[] ResetVirtualDirectionRelativeInternal(
            byte globalVar,
            byte localVar,
            byte restoreVar,
            byte overflowVar,
            byte tempVar,
            REWASD_MACRO_COMMAND srcAxisCommand,
            int srcTriggerIndex,
            byte dstAxisCommand,
            int dstTriggerIndex,
            ushort deadzone = 0xFF,
            bool isAxisY = false)
        {
            // A trigger command on either side with index 0 is traced and yields null.
            if (IsTriggerCommand(srcAxisCommand) && srcTriggerIndex == 0 ||
                IsTriggerCommand(dstAxisCommand) && dstTriggerIndex == 0)
            {
                Tracer.TraceWrite("ResetVirtualDirectionRelativeInternal: invalid TriggerIndex!");
                return null;
            }

            byte dstVarGlobalVirtualTrigger = (byte)(dstTriggerIndex - 1);

            // The last two bytes are placeholders filled once the later steps' lengths are known.
            byte[] step_0 = new byte[]
                   {
                175, restoreVar, 0, 0, 0, 0, 0, 0
                   };

            List<byte[]> bytes_list_01 = new List<byte[]>();
            bytes_list_01.Add(CompileGetAxisValue(srcAxisCommand, srcTriggerIndex, 32768, tempVar, isAxisY));
            bytes_list_01.Add(new byte[] { 183, tempVar, overflowVar,
                                                184, tempVar, restoreVar });
            byte[] step_1 = bytes_list_01.SelectMany(x => x).ToArray();

            byte[] step_2 = ResetLocalVirtualGamepadStickRelativeErrorInternal(tempVar, deadzone);

            List<byte[]> bytes_list_03 = new List<byte[]>();
            if (IsTriggerCommand(dstAxisCommand))
            {
                bytes_list_03.Add(new byte[] { dstAxisCommand, 0, 128, tempVar, dstVarGlobalVirtualTrigger });
            }
            else
            {
                bytes_list_03.Add(new byte[] { dstAxisCommand, 0, 128, tempVar });
            }

            bytes_list_03.Add(new byte[] { 200, globalVar, localVar, 8,
                                                184, localVar, restoreVar,
                                                201, globalVar, localVar,
                                                151, restoreVar, 0, 0, 0, 0,
                                                151, overflowVar, 0, 0, 0, 0,
            });
            byte[] step_3 = bytes_list_03.SelectMany(x => x).ToArray();

            // For a stick axis, step_1 = 5+6 = 11, step_2 = 8+4+22+12 = 46 and step_3 = 4+22 = 26,
            // so size is 83 (bytes 83, 0); a trigger's step_3 has 27 bytes, giving 84.
            int size = step_1.Length + step_2.Length + step_3.Length;
            byte size_0 = (byte)((size) & 0xFF);
            byte size_1 = (byte)((size >> 8) & 0xFF);

            step_0[6] = size_0;
            step_0[7] = size_1;

            List<byte[]> bytes_list = new List<byte[]>() { step_0, step_1, step_2, step_3 };
            return bytes_list.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Resets all six axes in a fixed order (left X, left Y, right X, right Y, left trigger,
        /// right trigger), then the global error slots. The per-axis deadzone is fixed at 255, and
        /// only the global reset uses the parameter.
        /// </summary>
        public static byte[] ResetVirtualGamepadStickRelativeDirection(ushort virtualStickRelativeDeadzone = 0xFF)
        {
            List<byte[]> bytes_list = new List<byte[]>();

            // Left X uses global 17 and local 105 to temp 109, matching the lookup tables.
            // Destination 130 is the same lead byte VirtualGamepadStickUpdate uses for left X.
            bytes_list.Add(ResetVirtualDirectionRelativeInternal(
                globalVar: 17,
                localVar: 105,
                restoreVar: 106,
                overflowVar: 107,
                tempVar: 109,
                srcAxisCommand: REWASD_MACRO_COMMAND.m_get_left_stick,
                srcTriggerIndex: 0,
                dstAxisCommand: 130,
                dstTriggerIndex: 0,
                deadzone: 255,
                isAxisY: false));

            // isAxisY selects the Y operand order when reading the left stick.
            bytes_list.Add(ResetVirtualDirectionRelativeInternal(
                globalVar: 18,
                localVar: 110,
                restoreVar: 111,
                overflowVar: 112,
                tempVar: 114,
                srcAxisCommand: REWASD_MACRO_COMMAND.m_get_left_stick,
                srcTriggerIndex: 0,
                dstAxisCommand: 131,
                dstTriggerIndex: 0,
                deadzone: 255,
                isAxisY: true));

            bytes_list.Add(ResetVirtualDirectionRelativeInternal(
                globalVar: 19,
                localVar: 115,
                restoreVar: 116,
                overflowVar: 117,
                tempVar: 119,
                srcAxisCommand: REWASD_MACRO_COMMAND.m_get_right_stick,
                srcTriggerIndex: 0,
                dstAxisCommand: 132,
                dstTriggerIndex: 0,
                deadzone: 255,
                isAxisY: false));

            bytes_list.Add(ResetVirtualDirectionRelativeInternal(
                globalVar: 20,
                localVar: 120,
                restoreVar: 121,
                overflowVar: 122,
                tempVar: 124,
                srcAxisCommand: REWASD_MACRO_COMMAND.m_get_right_stick,
                srcTriggerIndex: 0,
                dstAxisCommand: 133,
                dstTriggerIndex: 0,
                deadzone: 255,
                isAxisY: true));

            // Both triggers share the same read and destination bytes and differ only in the index
            // from GetLeftTriggerIndex or GetRightTriggerIndex.
            bytes_list.Add(ResetVirtualDirectionRelativeInternal(
                globalVar: 21,
                localVar: 125,
                restoreVar: 126,
                overflowVar: 127,
                tempVar: 129,
                srcAxisCommand: REWASD_MACRO_COMMAND.m_get_trigger,
                srcTriggerIndex: GetLeftTriggerIndex(),
                dstAxisCommand: 128,
                dstTriggerIndex: GetLeftTriggerIndex(),
                deadzone: 255,
                isAxisY: false));

            bytes_list.Add(ResetVirtualDirectionRelativeInternal(
                globalVar: 22,
                localVar: 130,
                restoreVar: 131,
                overflowVar: 132,
                tempVar: 134,
                srcAxisCommand: REWASD_MACRO_COMMAND.m_get_trigger,
                srcTriggerIndex: GetRightTriggerIndex(),
                dstAxisCommand: 128,
                dstTriggerIndex: GetRightTriggerIndex(),
                deadzone: 255,
                isAxisY: false));

            // The global reset comes last, applying the caller's deadzone to the four stick slots.
            bytes_list.Add(ResetGlobalVirtualDirectionRelativeError(virtualStickRelativeDeadzone));

            return bytes_list.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Casts the enum value directly to ushort and uses it as the deadzone.
        /// </summary>
        public static byte[] ResetVirtualGamepadStickRelativeDirection(VirtualGlobalStickDirectionEnum direction)
            => ResetVirtualGamepadStickRelativeDirection((ushort)direction);

        /// <summary>
        /// Maps an absolute axis command to global slots 11-16; for triggers, index 1 gives 15 and
        /// any other nonzero index gives 16. Returns 0 for an invalid index or any other command.
        /// </summary>
        private static byte GetVarGlobalVirtualStickAbsoluteAxisByCommand(REWASD_MACRO_COMMAND command, int triggerIndex = 0)
        {
            if (IsTriggerCommand(command) && triggerIndex == 0)
            {
                Tracer.TraceWrite("GetVarGlobalVirtualStickAbsoluteAxisByCommand: invalid TriggerIndex!");
                return 0;
            }

            switch (command)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    return 11;
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    return 12;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    return 13;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    return 14;
                case REWASD_MACRO_COMMAND.m_virtual_trigger_abs:
                    return (byte)(triggerIndex - 1 == 0 ? 15 : 16);
            }
            return 0;
        }

        /// <summary>
        /// Local counterpart with slots 141-146 and the same trigger rule; 0 signals failure.
        /// </summary>
        private static byte GetVarLocalVirtualStickAbsoluteAxisByCommand(REWASD_MACRO_COMMAND command, int triggerIndex = 0)
        {
            if (IsTriggerCommand(command) && triggerIndex == 0)
            {
                Tracer.TraceWrite("GetVarLocalVirtualStickAbsoluteAxisByCommand: invalid TriggerIndex!");
                return 0;
            }

            switch (command)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    return 141;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    return 143;
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    return 142;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    return 144;
                case REWASD_MACRO_COMMAND.m_virtual_trigger_abs:
                    return (byte)(triggerIndex - 1 == 0 ? 145 : 146);
            }
            return 0;
        }

        /// <summary>
        /// Both directions of an axis share one slot. Each axis owns a run of five (left X 105-109,
        /// left Y 110-114, right X 115-119, right Y 120-124, triggers 125-129 and 130-134), with
        /// temp last. Unknown buttons give 0.
        /// </summary>
        public static byte GetVarVirtualStickRelativeAxisTemp(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    return 109;
                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return 119;
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    return 114;
                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    return 124;
                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    return 129;
                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    return 134;
            }
            return 0;
        }

        /// <summary>
        /// Restore slot is the second of each axis's run of five; unknown buttons give 0.
        /// </summary>
        private static byte GetVarVirtualStickRelativeAxisRestore(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    return 106;
                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return 116;
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    return 111;
                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    return 121;
                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    return 126;
                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    return 131;
            }
            return 0;
        }

        /// <summary>
        /// Overflow slot is the third of each run; unknown buttons give 0.
        /// </summary>
        private static byte GetVarVirtualStickRelativeAxisOverflow(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    return 107;
                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return 117;
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    return 112;
                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    return 122;
                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    return 127;
                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    return 132;
            }
            return 0;
        }

        /// <summary>
        /// Lack slot is the fourth of each run; unknown buttons give 0.
        /// </summary>
        private static byte GetVarVirtualStickRelativeAxisLack(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    return 108;
                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return 118;
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    return 113;
                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    return 123;
                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    return 128;
                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    return 133;
            }
            return 0;
        }

        /// <summary>
        /// Relative global slots 17-22, each 6 above the matching absolute slot from
        /// GetVarGlobalVirtualStickAbsoluteAxisByCommand; 0 signals failure.
        /// </summary>
        public static byte GetVarGlobalVirtualStickRelativeAxisByCommand(REWASD_MACRO_COMMAND command, int triggerIndex = 0)
        {
            if (IsTriggerCommand(command) && triggerIndex == 0)
            {
                Tracer.TraceWrite("GetVarGlobalVirtualStickRelativeAxisByCommand: invalid TriggerIndex!");
                return 0;
            }

            switch (command)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    return 17;
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    return 18;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    return 19;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    return 20;
                case REWASD_MACRO_COMMAND.m_virtual_trigger_abs:
                    // Index 1 gives 21 and any other nonzero index gives 22.
                    return (byte)(triggerIndex - 1 == 0 ? 21 : 22);
            }
            return 0;
        }
    }
}
