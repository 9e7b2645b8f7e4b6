/*
 * Builds byte programs for the macro interpreter that drive virtual touchpad fingers and relative
 * virtual stick and trigger axes, and maps analog buttons or axis commands to the macro variable
 * indices those programs use. Each emitter writes small byte arrays, each an opcode followed by
 * its operands with 16-bit operands low byte first, into a List<byte[]>. It then flattens the list
 * with SelectMany, so list order is execution order. Jump operands are byte counts measured from
 * the end of the jump instruction, so array lengths feed directly into offsets. The touchpad
 * emitters share the rma_v_touchpad_* variables and run the release sequence before placing a
 * finger. The relative-axis emitter chains the lookup methods below to pick its variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using static BelsaZo.REWASD_MACRO_VAR;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Picks the gyro global relative variable for an absolute axis command. For
        /// m_virtual_trigger_abs, triggerIndex picks the side: 1 gives the left trigger variable
        /// and any other non-zero value gives the right one. Every command not listed in the switch
        /// yields 0.
        /// </summary>
        private static byte GetVarGlobalVirtualStickGyroRelativeAxisByCommand(REWASD_MACRO_COMMAND command, int triggerIndex = 0)
        {
            // A trigger command needs a non-zero triggerIndex to choose a side. With the default 0
            // the call is traced and 0 is returned instead of falling back to either trigger.
            if (IsTriggerCommand(command) && triggerIndex == 0)
            {
                Tracer.TraceWrite("GetVarGlobalVirtualStickGyroRelativeAxisByCommand: invalid TriggerIndex!", false);
                return 0;
            }

            switch (command)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_left_x_gyro_gr;
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_left_y_gyro_gr;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_right_x_gyro_gr;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_right_y_gyro_gr;
                case REWASD_MACRO_COMMAND.m_virtual_trigger_abs:
                    return triggerIndex == 1
                        ? (byte)REWASD_MACRO_VAR.rma_v_virtual_trigger_left_gyro_gr
                        : (byte)REWASD_MACRO_VAR.rma_v_virtual_trigger_right_gyro_gr;
            }

            // Reached for any command outside the five cases, including axis commands that are not
            // the absolute X/Y or trigger ones.
            return 0;
        }

        /// <summary>
        /// Same command-to-variable choice as the gyro variant above, but yields the local (_r)
        /// relative variables. Here too, triggerIndex 1 means left and any other non-zero value
        /// means right.
        /// </summary>
        public static byte GetVarLocalVirtualStickRelativeAxisByCommand(REWASD_MACRO_COMMAND command, int triggerIndex = 0)
        {
            // Guards against an unset trigger side and returns 0, the same result the gyro variant
            // gives.
            if (IsTriggerCommand(command) && triggerIndex == 0)
            {
                Tracer.TraceWrite("GetVarGlobalVirtualStickGyroRelativeAxisByCommand: invalid TriggerIndex!", false);
                return 0;
            }

            switch (command)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_left_x_r;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_right_x_r;
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_left_y_r;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_right_y_r;
                case REWASD_MACRO_COMMAND.m_virtual_trigger_abs:
                    return triggerIndex == 1
                        ? (byte)REWASD_MACRO_VAR.rma_v_virtual_trigger_left_r
                        : (byte)REWASD_MACRO_VAR.rma_v_virtual_trigger_right_r;
            }

            return 0;
        }

        /// <summary>
        /// Maps a global relative axis variable (a _gr value as returned by
        /// GetVarGlobalVirtualStickRelativeAxis) to its locked counterpart. Its output is the input
        /// GetVarLocalLockedVirtualRelativeAxis accepts, so chaining the two goes gr → locked →
        /// locked_r.
        /// </summary>
        public static byte GetVarGlobalLockedVirtualRelativeAxis(byte globalRelativeAxis)
        {
            switch (globalRelativeAxis)
            {
                case (byte)rma_v_virtual_stick_left_x_gr:
                    return (byte)rma_v_virtual_stick_left_x_locked;
                case (byte)rma_v_virtual_stick_left_y_gr:
                    return (byte)rma_v_virtual_stick_left_y_locked;
                case (byte)rma_v_virtual_stick_right_x_gr:
                    return (byte)rma_v_virtual_stick_right_x_locked;
                case (byte)rma_v_virtual_stick_right_y_gr:
                    return (byte)rma_v_virtual_stick_right_y_locked;
                case (byte)rma_v_virtual_trigger_left_gr:
                    return (byte)rma_v_virtual_trigger_left_locked;
                case (byte)rma_v_virtual_trigger_right_gr:
                    return (byte)rma_v_virtual_trigger_right_locked;
                default:
                    break;
            }

            // Any byte that is not one of the six global axis variables maps to 0, including a 0
            // passed on from a failed lookup.
            return 0;
        }

        /// <summary>
        /// Despite the parameter name, the input must be a locked variable, that is, the output of
        /// GetVarGlobalLockedVirtualRelativeAxis. Passing a raw _gr value falls through to 0.
        /// </summary>
        public static byte GetVarLocalLockedVirtualRelativeAxis(byte globalRelativeAxis)
        {
            switch (globalRelativeAxis)
            {
                case (byte)rma_v_virtual_stick_left_x_locked:
                    return (byte)rma_v_virtual_stick_left_x_locked_r;
                case (byte)rma_v_virtual_stick_left_y_locked:
                    return (byte)rma_v_virtual_stick_left_y_locked_r;
                case (byte)rma_v_virtual_stick_right_x_locked:
                    return (byte)rma_v_virtual_stick_right_x_locked_r;
                case (byte)rma_v_virtual_stick_right_y_locked:
                    return (byte)rma_v_virtual_stick_right_y_locked_r;
                case (byte)rma_v_virtual_trigger_left_locked:
                    return (byte)rma_v_virtual_trigger_left_locked_r;
                case (byte)rma_v_virtual_trigger_right_locked:
                    return (byte)rma_v_virtual_trigger_right_locked_r;
                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Collapses a direction to its axis: both directions of one stick axis share a single
        /// local relative variable, so LeftStickUp and LeftStickDown both give the left Y variable.
        /// Triggers map one-to-one, and whole sticks or any other value give 0.
        /// </summary>
        static byte GetVarLocalVirtualStickRelativeAxis(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    return (byte)rma_v_virtual_stick_left_y_r;

                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    return (byte)rma_v_virtual_stick_right_y_r;

                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    return (byte)rma_v_virtual_stick_left_x_r;

                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return (byte)rma_v_virtual_stick_right_x_r;

                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    return (byte)rma_v_virtual_trigger_left_r;

                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    return (byte)rma_v_virtual_trigger_right_r;

                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Global (_gr) counterpart of the lookup above, with the same direction-to-axis
        /// collapsing. GyroTiltCompileVirtualGamepadStickRelativeDirection calls both to pair a
        /// global axis with its local copy.
        /// </summary>
        public static byte GetVarGlobalVirtualStickRelativeAxis(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    return (byte)rma_v_virtual_stick_left_y_gr;

                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    return (byte)rma_v_virtual_stick_left_x_gr;


                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    return (byte)rma_v_virtual_stick_right_y_gr;

                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return (byte)rma_v_virtual_stick_right_x_gr;

                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    return (byte)rma_v_virtual_trigger_left_gr;

                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    return (byte)rma_v_virtual_trigger_right_gr;

                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Returns the temp global variable for a whole stick, the additional stick or a trackpad
        /// rather than for a direction. Direction values such as LeftStickUp fall to the default
        /// and give 0.
        /// </summary>
        static byte GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStick:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_left_temp_gr;

                case VirtualGlobalAnalogButtonEnum.RightStick:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_right_temp_gr;

                case VirtualGlobalAnalogButtonEnum.AdditionalStick:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_stick_additional_temp_gr;

                case VirtualGlobalAnalogButtonEnum.TrackPad1:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_touchpad_1_temp_gr;
                case VirtualGlobalAnalogButtonEnum.TrackPad2:
                    return (byte)REWASD_MACRO_VAR.rma_v_virtual_touchpad_2_temp_gr;

                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Emits a program that moves one virtual stick or trigger axis by the amount held in the
        /// variable varValue. It also keeps in overflow variables the part that the write did not
        /// deliver and, for sticks, measures the same for the perpendicular axis. It returns null
        /// when the button is not a stick or trigger direction, unless skipValidation is set. With
        /// reset true it also clears the error variables after the measurements.
        /// </summary>
        static byte[] GyroTiltCompileVirtualGamepadStickRelativeDirection(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType, byte varValue, bool reset, bool skipValidation = false)
        {
            // Without skipValidation, a whole-stick or unrelated button produces null and no bytes
            // at all, so callers get null instead of an empty program.
            if (!skipValidation && !IsVirtualStickOrTriggerDirection(virtualGlobalAnalogButtonType))
                return null;

            // This triggerIndex is reused for every later axis read, including the perpendicular
            // ones, and for the trigger operand of the absolute write.
            REWASD_MACRO_COMMAND command = StickGetAxisCommand(virtualGlobalAnalogButtonType, out int triggerIndex);

            byte commandSetCurrentValue = GetVirtualStickAbsoluteCommand(virtualGlobalAnalogButtonType, out int unusedTriggerIndex);
            byte stickVar = GetVirtualStickVar(virtualGlobalAnalogButtonType);
            // Global and local relative axis variables are looked up from the direction, so both
            // directions of one axis (for example Up and Down) share the same pair.
            byte globalRelativeAxis = GetVarGlobalVirtualStickRelativeAxis(virtualGlobalAnalogButtonType);
            byte localRelativeAxis = GetVarLocalVirtualStickRelativeAxis(virtualGlobalAnalogButtonType);

            // Per-axis helper variables: overflow is added into the stick value on each run and
            // refilled by the post-write measurement, lack holds the pre-write snapshot for that
            // measurement, and relativeTemp carries the delta and later the re-read axis value.
            byte restoreRelativeValue = GetVarVirtualStickRelativeAxisRestore(virtualGlobalAnalogButtonType);
            byte overflowRelativeValue = GetVarVirtualStickRelativeAxisOverflow(virtualGlobalAnalogButtonType);
            byte lackRelativeValue = GetVarVirtualStickRelativeAxisLack(virtualGlobalAnalogButtonType);
            byte relativeTemp = GetVarVirtualStickRelativeAxisTemp(virtualGlobalAnalogButtonType);

            // The perpendicular axis of the same stick; its lack, overflow and temp variables
            // receive the same before-and-after measurement as the main axis.
            var secondGradientButton = StickGetSecondAxisButton(virtualGlobalAnalogButtonType);
            REWASD_MACRO_COMMAND secondGradientCommand = StickGetAxisCommand(secondGradientButton, out unusedTriggerIndex);

            byte directionSetOverflowRestore = GetVarVirtualStickRelativeAxisOverflow(secondGradientButton);
            byte directionSetLackRestore = GetVarVirtualStickRelativeAxisLack(secondGradientButton);
            byte directionSetTemp = GetVarVirtualStickRelativeAxisTemp(secondGradientButton);

            // For triggers, the second-axis blocks are left out below, even though their variables
            // are still looked up above.
            var isTrigger = (virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.LeftTrigger)
                          || (virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.RightTrigger);

            // Until the global relative axis drops below the local copy, the temp delta is added
            // to both the local relative axis and the restore variable. The two-byte skip of 6
            // jumps exactly over those two 3-byte adds.
            List<byte[]> temp = new List<byte[]>()
            {
                new byte[]
                {
                    /* Set temp var to relative axis value */
                    (byte)REWASD_MACRO_COMMAND.m_copy_var_to_var,
                        relativeTemp,
                        varValue,

                    /* Relative axis compare */
                    (byte)REWASD_MACRO_COMMAND.m_jump_if_var_less_var,
                        globalRelativeAxis,
                        localRelativeAxis,
                        6,
                        0,

                    (byte)REWASD_MACRO_COMMAND.m_add_v_var,
                        localRelativeAxis,
                        relativeTemp,

                    (byte)REWASD_MACRO_COMMAND.m_add_v_var,
                        restoreRelativeValue,
                        relativeTemp,
                },

                CompileGetAxisValue(command, triggerIndex, 32768, stickVar, IsAxisY(virtualGlobalAnalogButtonType)),

                new byte[]
                {
                    (byte)REWASD_MACRO_COMMAND.m_add_v_var,
                    stickVar,
                    relativeTemp,

                    (byte)REWASD_MACRO_COMMAND.m_add_v_var,
                    stickVar,
                    overflowRelativeValue,
                },
            };

            // First block: load the delta, add it to the local and restore variables only while
            // the global axis is not below its local copy, then fill stickVar through
            // CompileGetAxisValue and add the delta plus the carried overflow. Example: if the
            // axis block leaves 1000 in stickVar, with delta 50 and overflow 5 the value becomes
            // 1055.
            var byteDirectionArray = temp.SelectMany(x => x).ToArray();

            // Pre-write snapshot: lack takes the stickVar value that is about to be written, and
            // the perpendicular axis is read into its lack variable. This block is placed after
            // FilterStickPosition, so the snapshot sees the filtered value.
            temp = new List<byte[]>()
            {
                new byte[]
                {
                    (byte)REWASD_MACRO_COMMAND.m_copy_var_to_var,
                        lackRelativeValue,
                        stickVar,
                },

                CompileGetAxisValue(secondGradientCommand, triggerIndex, 32768, directionSetLackRestore, IsAxisY(secondGradientButton)),
            };

            var byteSecondDirectionArray = temp.SelectMany(x => x).ToArray();

            List<byte[]> arrayGlobalRawData = new List<byte[]>();

            // Absolute write of stickVar. Trigger commands carry one extra operand, triggerIndex -
            // 1, so trigger index 1 is sent as 0 and index 2 as 1.
            if (IsTriggerCommand(commandSetCurrentValue))
                arrayGlobalRawData.Add(new byte[]
                {
                    commandSetCurrentValue,
                        0,
                        128,
                        stickVar,
                        (byte)(triggerIndex - 1),
                })
                ;
            else
                arrayGlobalRawData.Add(new byte[]
                {
                    commandSetCurrentValue,
                        0,
                        128,
                        stickVar,
                })
                ;

            // The first block compares globalRelativeAxis with localRelativeAxis, and this copy is
            // what seeds the local value that comparison runs against. The trailing operands go to
            // the interpreter as they stand.
            arrayGlobalRawData.Add(new byte[]
            {
                /* Copy relative axis (only once) */
                (byte)REWASD_MACRO_COMMAND.m_copy_var_to_var_once,
                    globalRelativeAxis,
                    localRelativeAxis,
                    20,
                    1,
                    0,
            }
            );

            var byteGlobalRawDataArray = arrayGlobalRawData.SelectMany(x => x).ToArray();

            List<byte[]> secondArrayDirection = new List<byte[]>();

            // Post-write measurement: the axis is read again into relativeTemp and subtracted from
            // the snapshot in lack, and the remainder goes into overflow, which the first block
            // adds back on the next run. Example: a snapshot of 1055 and a read of 1040 leave 15
            // in lack, which is added to overflow.
            secondArrayDirection.Add(CompileGetAxisValue(command, triggerIndex, 32768, relativeTemp, IsAxisY(virtualGlobalAnalogButtonType)));

            secondArrayDirection.Add(new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_sub_v_var,
                lackRelativeValue,
                relativeTemp,

                (byte)REWASD_MACRO_COMMAND.m_add_v_var,
                overflowRelativeValue,
                lackRelativeValue,
            }
            );

            // Same measurement for the perpendicular axis: its value read before the write minus
            // its value read after is banked into its overflow variable.
            secondArrayDirection.Add(CompileGetAxisValue(secondGradientCommand, triggerIndex, 32768, directionSetTemp, IsAxisY(secondGradientButton)));

            secondArrayDirection.Add(new byte[]
            {
                    (byte)REWASD_MACRO_COMMAND.m_sub_v_var,
                        directionSetLackRestore,
                        directionSetTemp,

                    (byte)REWASD_MACRO_COMMAND.m_add_v_var,
                        directionSetOverflowRestore,
                        directionSetLackRestore,

            });

            var secondByteDirectionArray = secondArrayDirection.SelectMany(x => x).ToArray();

            // Both branches emit the same core order: move, overflow calculation, filter,
            // second-axis snapshot, write, second-axis measurement. The snapshot has to come
            // before the write and the measurement after it; otherwise the difference banked into
            // overflow would not reflect the write.
            List<byte[]> arrayDirectionTemp;
            if (!reset)
            {
                arrayDirectionTemp = new List<byte[]>()
                {
                    byteDirectionArray,

                    CalculateStickOverflow(stickVar, overflowRelativeValue, relativeTemp),

                    FilterStickPosition(stickVar),
                };

                if (!isTrigger)
                    arrayDirectionTemp.Add(byteSecondDirectionArray);

                arrayDirectionTemp.Add(byteGlobalRawDataArray);

                if (!isTrigger)
                    arrayDirectionTemp.Add(secondByteDirectionArray);
            }
            else
            {
                // Reset variant: it also clears the stick value's relative error right after the
                // overflow calculation and before filtering, then appends the three clears below.
                arrayDirectionTemp = new List<byte[]>()
                {
                    byteDirectionArray,

                    CalculateStickOverflow(stickVar, overflowRelativeValue, relativeTemp),

                    ResetLocalVirtualGamepadStickRelativeErrorInternal(stickVar, 255),
                    FilterStickPosition(stickVar),
                };

                if (!isTrigger)
                    arrayDirectionTemp.Add(byteSecondDirectionArray);

                arrayDirectionTemp.Add(byteGlobalRawDataArray);

                if (!isTrigger)
                    arrayDirectionTemp.Add(secondByteDirectionArray);

                // These clears run after the measurement blocks, so the overflow banked on this
                // run is cleared instead of being carried into the next run.
                arrayDirectionTemp.Add(ResetLocalVirtualGamepadStickRelativeErrorInternal(restoreRelativeValue, 255));
                arrayDirectionTemp.Add(ResetLocalVirtualGamepadStickRelativeErrorInternal(overflowRelativeValue, 255));
                arrayDirectionTemp.Add(ResetGlobalVirtualDirectionRelativeError(255));
            }

            var arrayTemp = arrayDirectionTemp;

            // The flattened bytes keep list order, which is the order the interpreter executes
            // them in.
            return arrayTemp.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Emits a single-finger tap at one of three X positions on a fixed Y row; any other button
        /// returns null.
        /// </summary>
        static byte[] CompileVirtualGamepadTouchpadOneFingerPress(GamepadButton gamepadButton)
        {
            List<byte[]> rawData = new List<byte[]>();

            /* X coordinate of the tap (low and high byte) */
            byte valueLeftRight = 0;
            byte valueFinger = 0;

            // valueLeftRight and valueFinger are the low and high bytes of one 16-bit X value:
            // left gives 0x01E0 (480), center 0x03C0 (960) and right 0x05A0 (1440).
            switch (gamepadButton)
            {
                case GamepadButton.BTN_TOUCHPAD_TAP_LEFT:
                    valueLeftRight = 0xE0;
                    valueFinger = 0x01;
                    break;

                case GamepadButton.BTN_TOUCHPAD_TAP_RIGHT:
                    valueLeftRight = 0xA0;
                    valueFinger = 0x05;
                    break;

                case GamepadButton.BTN_TOUCHPAD_TAP_CENTER:
                    valueLeftRight = 0xC0;
                    valueFinger = 0x03;
                    break;

                default:
                    return null;
            }

            // Each coordinate is first stored in its _gr variable with m_copy_const_to_var and
            // then applied with the matching absolute command, which takes the variable and not
            // the constant. Y is 0x01D7 (471) for every tap.
            var byteArrayPress = new byte[]
            {
                /* Set X */
                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                (byte)rma_v_touchpad_one_x_gr,
                valueLeftRight,
                valueFinger,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_x_abs,
                0x00,
                0x80,
                (byte)rma_v_touchpad_one_x_gr,

                /* Set Y */
                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                (byte)rma_v_touchpad_one_y_gr,
                0xD7,
                0x01,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_y_abs,
                0x00,
                0x80,
                (byte)rma_v_touchpad_one_y_gr,
            };

            // Release comes before the press. In the other order, the release's zero writes would
            // clear the tap that was just placed.
            rawData.Add(CompileVirtualGamepadTouchpadTwoFingersRelease());

            rawData.Add(byteArrayPress);

            return rawData.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Emits two contacts on the same Y row, 0x01D7 (471): finger one at X 0x0280 (640) and
        /// finger two at X 0x0500 (1280). Each coordinate is stored in its _gr variable and applied
        /// through its absolute command.
        /// </summary>
        static byte[] CompileVirtualGamepadTouchpadTwoFingersPress()
        {
            List<byte[]> rawData = new List<byte[]>();

            var byteArrayPress = new byte[]
            {
                /* First finger X */
                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                    (byte)rma_v_touchpad_one_x_gr,
                    0x80,
                    0x02,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_x_abs,
                    0x00,
                    0x80,
                    (byte)rma_v_touchpad_one_x_gr,

                /* First finger Y */
                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                    (byte)rma_v_touchpad_one_y_gr,
                    0xD7,
                    0x01,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_y_abs,
                    0x00,
                    0x80,
                    (byte)rma_v_touchpad_one_y_gr,

                /* Second finger X */
                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                    (byte)rma_v_touchpad_two_x_gr,
                    0x00,
                    0x05,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_two_x_abs,
                    0x00,
                    0x80,
                    (byte)rma_v_touchpad_two_x_gr,

                /* Second finger Y */
                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                    (byte)rma_v_touchpad_two_y_gr,
                    0xD7,
                    0x01,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_two_y_abs,
                    0x00,
                    0x80,
                    (byte)rma_v_touchpad_two_y_gr,
            };

            // Release first, as in the one-finger tap, so the touchpad-one coordinates are written
            // only after the zeroing passes have run.
            rawData.Add(CompileVirtualGamepadTouchpadTwoFingersRelease());

            rawData.Add(byteArrayPress);

            return rawData.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Emits two identical passes that read the touchpad into the touchpad-one variables and,
        /// unless both read values are within 1 of zero, write 0 to both touchpad-one absolute
        /// coordinates. It takes no input and builds a new array on each call.
        /// </summary>
        static byte[] CompileVirtualGamepadTouchpadTwoFingersRelease()
        {
            // In each pass a scratch counter starts at 0. Each coordinate whose absolute value is
            // not greater than 1 adds 1 to it (otherwise the jump of 4 skips the 4-byte add). A
            // count of 2 jumps 12 bytes, past the zeroing and both writes. Example: a read of X
            // 300 and Y 0 gives count 1, so the scratch is set to 0 and written to X and Y. The
            // scratch is rma_v_virtual_stick_right_y_locked, so whatever that variable held is
            // overwritten and left at 0 or 2.
            var byteArrayRelease = new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_read_virtual_touchpad,
                    0x00,
                    0x80,
                    (byte)rma_v_touchpad_one_x_gr,
                    (byte)rma_v_touchpad_one_y_gr,
                    0xAC,

                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x00,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_abs_var,
                    (byte)rma_v_touchpad_one_x_gr,

                (byte)REWASD_MACRO_COMMAND.m_jump_if_var_greater_c,
                    (byte)rma_v_touchpad_one_x_gr,
                    0x01,
                    0x00,
                    0x04,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_add_c_var,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x01,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_abs_var,
                    (byte)rma_v_touchpad_one_y_gr,

                (byte)REWASD_MACRO_COMMAND.m_jump_if_var_greater_c,
                    (byte)rma_v_touchpad_one_y_gr,
                    0x01,
                    0x00,
                    0x04,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_add_c_var,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x01,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_jump_if_var_equal_c,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x02,
                    0x00,
                    0x0C,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x00,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_x_abs,
                    0x00,
                    0x80,
                    (byte)rma_v_virtual_stick_right_y_locked,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_y_abs,
                    0x00,
                    0x80,
                    (byte)rma_v_virtual_stick_right_y_locked,

                (byte)REWASD_MACRO_COMMAND.m_read_virtual_touchpad,
                    0x00,
                    0x80,
                    (byte)rma_v_touchpad_one_x_gr,
                    (byte)rma_v_touchpad_one_y_gr,
                    0xAC,

                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x00,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_abs_var,
                    (byte)rma_v_touchpad_one_x_gr,

                (byte)REWASD_MACRO_COMMAND.m_jump_if_var_greater_c,
                    (byte)rma_v_touchpad_one_x_gr,
                    0x01,
                    0x00,
                    0x04,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_add_c_var,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x01,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_abs_var,
                    (byte)rma_v_touchpad_one_y_gr,

                (byte)REWASD_MACRO_COMMAND.m_jump_if_var_greater_c,
                    (byte)rma_v_touchpad_one_y_gr,
                    0x01,
                    0x00,
                    0x04,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_add_c_var,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x01,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_jump_if_var_equal_c,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x02,
                    0x00,
                    0x0C,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                    (byte)rma_v_virtual_stick_right_y_locked,
                    0x00,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_x_abs,
                    0x00,
                    0x80,
                    (byte)rma_v_virtual_stick_right_y_locked,

                (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_y_abs,
                    0x00,
                    0x80,
                    (byte)rma_v_virtual_stick_right_y_locked,
            };

            return byteArrayRelease;
        }

        /// <summary>
        /// Emits a one-finger swipe: release, place the finger at the start coordinate, then loop
        /// moving it by distanceDelta with a pause each step until the step counter runs out or the
        /// end coordinate is passed, and finish with the release sequence. When breakOnMaskRelease
        /// is set and the mask conditions validate, every loop pass also tests each condition and
        /// can release and return early. maskItemConditions, controllerTypeList and
        /// controllerBitmaskList are indexed in parallel.
        /// </summary>
        static byte[] CompileVirtualGamepadTouchpadSwipeOneFinger(
            bool breakOnMaskRelease,
            ref List<MaskItemConditionCompiler> maskItemConditions,
            ref List<ControllerTypeEnum> controllerTypeList,
            ref List<Int32> controllerBitmaskList,
            GamepadButton gamepadButton,
            UInt64 swipeDurationInMs = 250,
            Boolean addReturn = false
        )
        {
            List<byte[]> rawData = new List<byte[]>();

            /* Start and end coordinate values */
            byte valueCopyUp = 0;
            byte valueBitOrUp = 0;
            byte valueCopyDown = 0;
            byte valueBitOrDown = 0;

            // changeFinger marks the directions whose coordinate decreases (Up and Left); it
            // switches each step to subtraction and the end test to greater-than.
            bool changeFinger = false;

            /* Calculate time value */
            UInt16 stepLength = (ushort)(swipeDurationInMs / 4);

            // Right is the default, so a button that is not one of the four swipe buttons produces
            // a right swipe and no error.
            reWASDCommon.Infrastructure.Enums.Direction direction = reWASDCommon.Infrastructure.Enums.Direction.Right;

            switch (gamepadButton)
            {
                case GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP:
                    direction = reWASDCommon.Infrastructure.Enums.Direction.Up;
                    break;
                case GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN:
                    direction = reWASDCommon.Infrastructure.Enums.Direction.Down;
                    break;
                case GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT:
                    direction = reWASDCommon.Infrastructure.Enums.Direction.Left;
                    break;
                case GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT:
                    direction = reWASDCommon.Infrastructure.Enums.Direction.Right;
                    break;
            }

            // distanceDelta spreads the travel over stepLength steps. With the default 250,
            // stepLength is 62, so a vertical travel of 566 gives 9 per step and a horizontal
            // travel of 1152 gives 18. A duration below 4 makes stepLength 0, and the division
            // throws DivideByZeroException.
            UInt16 distanceDelta = 0;

            // Start and end are 16-bit values split into low and high bytes. Up runs Y from 0x02F2
            // (754) to 0x00BC (188) and Down the reverse; Left runs X from 0x0600 (1536) to 0x0180
            // (384) and Right the reverse. Each span equals the 566 or 1152 used for
            // distanceDelta.
            switch (direction)
            {
                case reWASDCommon.Infrastructure.Enums.Direction.Up:
                    {
                        valueCopyUp = 0xF2;
                        valueBitOrUp = 0x02;
                        valueCopyDown = 0xBC;
                        valueBitOrDown = 0x00;
                        distanceDelta = (UInt16)(566 / stepLength);
                        changeFinger = true;
                    }
                    break;

                case reWASDCommon.Infrastructure.Enums.Direction.Down:
                    {
                        valueCopyUp = 0xBC;
                        valueBitOrUp = 0x00;
                        valueCopyDown = 0xF2;
                        valueBitOrDown = 0x02;
                        distanceDelta = (UInt16)(566 / stepLength);
                    }
                    break;

                case reWASDCommon.Infrastructure.Enums.Direction.Left:
                    {
                        valueCopyUp = 0x00;
                        valueBitOrUp = 0x06;
                        valueCopyDown = 0x80;
                        valueBitOrDown = 0x01;
                        distanceDelta = (UInt16)(1152 / stepLength);
                        changeFinger = true;
                    }
                    break;

                case reWASDCommon.Infrastructure.Enums.Direction.Right:
                    {
                        valueCopyUp = 0x80;
                        valueBitOrUp = 0x01;
                        valueCopyDown = 0x00;
                        valueBitOrDown = 0x06;
                        distanceDelta = (UInt16)(1152 / stepLength);
                    }
                    break;
            }

            // Decreasing directions subtract and keep looping while the coordinate is still
            // greater than the end; increasing directions add and keep looping while it is still
            // less.
            var tpCoordinateCommand = (changeFinger) ? (byte)REWASD_MACRO_COMMAND.m_sub_c_var : (byte)(REWASD_MACRO_COMMAND.m_add_c_var);
            var tpCoordinateCompareCommand = (changeFinger) ? (byte)REWASD_MACRO_COMMAND.m_jump_if_var_greater_c : (byte)(REWASD_MACRO_COMMAND.m_jump_if_var_less_c);

            byte tpCoordinateVar;
            byte tpStartCoordinateVar;

            /* Raw release data */
            byte[] byteArray2 = CompileVirtualGamepadTouchpadTwoFingersRelease();

            byte[] byteArray;

            // For vertical swipes X is pinned at 0x03C0 (960) and Y moves; for horizontal swipes Y
            // is pinned at 0x01D7 (471) and X moves. tpStartCoordinateVar names the pinned axis,
            // not the start of the motion.
            if (direction == reWASDCommon.Infrastructure.Enums.Direction.Up || direction == reWASDCommon.Infrastructure.Enums.Direction.Down)
            {
                tpCoordinateVar = (byte)REWASD_MACRO_VAR.rma_v_touchpad_one_y_gr;
                tpStartCoordinateVar = (byte)REWASD_MACRO_VAR.rma_v_touchpad_one_x_gr;

                byteArray = new byte[]
                {
                    /* Set X to the center */
                    (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                        (byte)tpStartCoordinateVar,

                        0xC0,
                        0x03,

                    (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_x_abs,
                        0x00,
                        0x80,
                        (byte)tpStartCoordinateVar,

                    /* Set start Y */
                    (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                        (byte)tpCoordinateVar,

                        valueCopyUp,
                        valueBitOrUp,

                    (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_y_abs,
                        0x00,
                        0x80,
                        (byte)tpCoordinateVar,
                };
            }
            else
            {
                tpCoordinateVar = (byte)REWASD_MACRO_VAR.rma_v_touchpad_one_x_gr;
                tpStartCoordinateVar = (byte)REWASD_MACRO_VAR.rma_v_touchpad_one_y_gr;

                byteArray = new byte[]
                {
                    /* Set start X */
                    (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                        (byte)tpCoordinateVar,

                        valueCopyUp,
                        valueBitOrUp,

                    (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_x_abs,
                        0x00,
                        0x80,
                        (byte)tpCoordinateVar,

                    /* Set Y */
                    (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                        (byte)tpStartCoordinateVar,

                        0xD7,
                        0x01,

                    (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_y_abs,
                        0x00,
                        0x80,
                        (byte)tpStartCoordinateVar,
                };
            }

            rawData.Add(CompileVirtualGamepadTouchpadTwoFingersRelease());
            rawData.Add(byteArray);

            /* Set step counter */
            rawData.Add(new byte[]
            {
                        (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var,
                        (byte)REWASD_MACRO_VAR.rma_v_touchpad_step_counter_gr,
                        (byte)(stepLength % 256),
                        (byte)((stepLength) / 256),
            });

            // byteArraySize is the offset of the move block, the first instruction of the loop
            // body, which the final backward jump targets. It has to be taken before the move
            // block is added.
            int byteArraySize = rawData.SelectMany(x => x).ToArray().Length;

            /* Move X/Y coordinate value */
            if (direction == reWASDCommon.Infrastructure.Enums.Direction.Up || direction == reWASDCommon.Infrastructure.Enums.Direction.Down)
            {
                // A vertical step re-applies the pinned X, then steps Y and applies it; the
                // horizontal step below steps X, applies it, and re-applies the pinned Y.
                byteArray = new byte[]
                {
                    (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_x_abs,
                        0x00,
                        0x80,
                        (byte)tpStartCoordinateVar,

                    (byte)tpCoordinateCommand,
                        (byte)tpCoordinateVar,
                        (byte)((distanceDelta) % 256),
                        (byte)((distanceDelta) / 256),

                    (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_y_abs,
                        0x00,
                        0x80,
                        (byte)tpCoordinateVar,
                };
            }
            else
            {
                byteArray = new byte[]
                {
                    (byte)tpCoordinateCommand,
                        (byte)tpCoordinateVar,
                        (byte)((distanceDelta) % 256),
                        (byte)((distanceDelta) / 256),

                    (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_x_abs,
                        0x00,
                        0x80,
                        (byte)tpCoordinateVar,

                    (byte)REWASD_MACRO_COMMAND.m_virtual_touchpad_one_y_abs,
                        0x00,
                        0x80,
                        (byte)tpStartCoordinateVar,
                };
            }

            rawData.Add(byteArray);

            // Mask checks are emitted only when there is at least one condition and XBUtils
            // accepts the three lists together.
            bool isMaskBreakConditionsValid = maskItemConditions.Count > 0
                                              && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList);
            if (breakOnMaskRelease && isMaskBreakConditionsValid)
            {
                // j advances on every path, including skipped conditions, and
                // controllerBitmaskList[j] is read before any check. The controller lists
                // therefore need at least as many entries as there are conditions.
                int j = 0;
                foreach (var maskItemCondition in maskItemConditions)
                {
                    int varIndex = -1;
                    int maskValue = controllerBitmaskList[j];

                    // Global virtual buttons use their global index with mask 0; other gamepad
                    // buttons use their button index with the list's mask. The byte casts keep the
                    // non-global indexes in 0..255, so only a condition that matches neither
                    // branch stays at -1.
                    if (maskItemCondition.ControllerFamily.IsGamepad() && IsGamepadButtonValid(maskItemCondition.GamepadButton, controllerTypeList[j], maskItemCondition.IsTiltMode))
                    {
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            varIndex = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            maskValue = 0;
                        }
                        else
                            varIndex = (byte)GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[j], maskItemCondition.IsTiltMode, false, false);
                    }
                    else if (maskItemCondition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
                    {
                        // Keyboard and mouse conditions follow the same rule: mouse buttons take
                        // the service button number and keys their scan-code index, each minus 1
                        // before the byte cast.
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            varIndex = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            maskValue = 0;
                        }
                        else
                            varIndex = (byte)((maskItemCondition.KeyScanCode.IsMouse ? (ushort)KeyScanCodeV2.GetMouseServiceButton(maskItemCondition.KeyScanCode) : (ushort)KeyScanCodeV2.GetIndex(maskItemCondition.KeyScanCode)) - 1);
                    }

                    // A condition with no usable index emits nothing and does not shift the later
                    // entries.
                    if (varIndex == -1)
                    {
                        j++;
                        continue;
                    }

                    // Mask, index and skip length are each written low byte first. The skip is the
                    // release length plus the one-byte m_return. When the mask is not equal, the
                    // jump passes over both and the loop goes on; otherwise the finger is released
                    // and the macro returns.
                    byte[] macroData = new byte[]
                    {
                            (byte)REWASD_MACRO_COMMAND.m_jump_if_mask_not_equal,
                                (byte)((maskValue      ) % 256),
                                (byte)((maskValue  >> 8) % 256),
                                (byte)((varIndex      ) % 256),
                                (byte)((varIndex  >> 8) % 256),
                                (byte)(((byteArray2.Length + 1)       ) % 256),
                                (byte)(((byteArray2.Length + 1)   >> 8) % 256),
                    };

                    j++;

                    rawData.Add(macroData);
                    rawData.Add(byteArray2);
                    rawData.Add(new byte[] { (byte)REWASD_MACRO_COMMAND.m_return, });
                }
            }

            /* Leave the loop when the end coordinate is reached */
            var byteArray3 = new byte[]
            {
                (byte)tpCoordinateCompareCommand,
                    (byte)tpCoordinateVar,
                    valueCopyDown,
                    valueBitOrDown,
                    0x03,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_jump,
                    0x00,
                    0x00,
            };

            /* Step delay */
            var byteArrayDelay = new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_pause,
                    0x04,
                    0x00,
            };

            /* Count down the steps and jump back to the move */
            var byteArrayCounter = new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_jump_if_var_less_c,
                    (byte)REWASD_MACRO_VAR.rma_v_touchpad_step_counter_gr,
                    0x01,
                    0x00,
                    0x07,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_sub_c_var,
                    (byte)REWASD_MACRO_VAR.rma_v_touchpad_step_counter_gr,
                    0x01,
                    0x00,

                (byte)REWASD_MACRO_COMMAND.m_jump,
                    0x00,
                    0x00,
            };

            // byteArray3 ends in an unconditional jump whose offset is set here to the delay plus
            // counter length (3 + 13 = 16), landing on the final release. Its leading compare
            // jumps 3 bytes over that jump while the end has not been reached, so the loop
            // continues into the delay.
            byteArray3[byteArray3.Length - 2] = (byte)((byteArrayDelay.Length + byteArrayCounter.Length) % 256);
            byteArray3[byteArray3.Length - 1] = (byte)((byteArrayDelay.Length + byteArrayCounter.Length) / 256);

            // Loop body order: move, optional mask checks, end test, pause of 4, counter step.
            rawData.Add(byteArray3);
            rawData.Add(byteArrayDelay);

            // totalSize spans from the start of the program through the delay, so adding the
            // counter length gives the end of the counter's final jump, the point the relative
            // offset counts from.
            int totalSize = XBUtils.GetListRangeElementsTotalSize(ref rawData, 0, rawData.Count);
            // The offset is negative and stored as 16-bit two's complement. For example, if the
            // move block starts at byte 200 and the counter ends at byte 260, the offset is -60,
            // stored as 0xFFC4.
            int jumpBackOffset = byteArraySize - (totalSize + byteArrayCounter.Length);

            byteArrayCounter[byteArrayCounter.Length - 2] = (byte)(jumpBackOffset & 0xFF);
            byteArrayCounter[byteArrayCounter.Length - 1] = (byte)((jumpBackOffset >> 8) & 0xFF);

            // Once the counter is below 1, the counter block leaves through its 7-byte skip and
            // lands on the release added next; otherwise it decrements and jumps back. Starting at
            // stepLength, the body runs stepLength + 1 times: with 250 that is 63 moves, so a
            // Right swipe reaches 384 + 18 × 63 = 1518 and stops on the counter before passing
            // 1536.
            rawData.Add(byteArrayCounter);
            // This final release is reached both when the counter runs out and from the end-test
            // jump.
            rawData.Add(byteArray2);

            // With addReturn an m_return follows the final release; without it the sequence ends
            // after the release and the caller decides what follows.
            if (addReturn)
            {
                rawData.Add(new byte[]
                {
                    (byte)REWASD_MACRO_COMMAND.m_return,
                });
            }

            return rawData.SelectMany(x => x).ToArray();
        }
    }
}
