/*
 * Builds byte-code macro fragments that drive virtual gamepad sticks and triggers. Lookup helpers
 * map a direction enum to axis commands and trigger indices. The reset builders emit fixed blocks
 * for the four stick axes, and CompileVirtualGamepadStickAbsoluteDirection encodes one signed axis
 * value. The two template builders wrap that encoding in a looping macro that ends with a backward
 * jump; for each usable mask condition they insert a condition check followed by a zero-value
 * direction block. Blocks are collected as lists of byte arrays and flattened with SelectMany, and
 * multi-byte numbers are written low byte first. Jump offsets come from the byte counts of blocks
 * already added, so resizing any block shifts every offset encoded after it.
 */
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Up and Right on either stick count as the positive direction; every other value,
        /// including Down, Left, the triggers and Invalid, returns false.
        /// </summary>
        public static bool IsVirtualStickCommandPositive(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the positive direction of the perpendicular axis on the same stick. For example,
        /// LeftStickDown maps to LeftStickRight and RightStickLeft maps to RightStickUp. Triggers
        /// and any other value return Invalid.
        /// </summary>
        private static VirtualGlobalAnalogButtonEnum StickGetSecondAxisButton(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    return VirtualGlobalAnalogButtonEnum.LeftStickRight;

                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    return VirtualGlobalAnalogButtonEnum.LeftStickUp;

                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    return VirtualGlobalAnalogButtonEnum.RightStickRight;

                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return VirtualGlobalAnalogButtonEnum.RightStickUp;

                default:
                    return VirtualGlobalAnalogButtonEnum.Invalid;
            }
        }

        /// <summary>
        /// Picks the stick-read command by stick only, so all four directions of one stick give the
        /// same command. The triggers share m_get_trigger and are told apart by triggerIndex, 1 for
        /// left and 2 for right. Any other value returns m_ret and leaves triggerIndex at 0.
        /// </summary>
        private static REWASD_MACRO_COMMAND StickGetAxisCommand(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton, out int triggerIndex)
        {
            // Reset first so the out value is defined on every path, including the stick and
            // default cases.
            triggerIndex = 0;
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    return REWASD_MACRO_COMMAND.m_get_left_stick;

                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return REWASD_MACRO_COMMAND.m_get_right_stick;

                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    triggerIndex = 1;
                    return REWASD_MACRO_COMMAND.m_get_trigger;

                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    triggerIndex = 2;
                    return REWASD_MACRO_COMMAND.m_get_trigger;

                default:
                    return REWASD_MACRO_COMMAND.m_ret;
            }
        }

        /// <summary>
        /// Returns a per-axis command byte. Up and Down share one code and Left and Right share
        /// another, because they write the same axis with opposite signs. Both triggers return the
        /// same byte and are told apart only by triggerIndex (1 or 2). Unknown values return 0 with
        /// triggerIndex 0.
        /// </summary>
        private static byte GetVirtualStickAbsoluteCommand(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton, out int triggerIndex)
        {
            triggerIndex = 0;
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    return 131;

                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    return 130;

                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    return 133;

                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    return 132;

                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    triggerIndex = 1;
                    return 128;

                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    triggerIndex = 2;
                    return 128;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Concatenates a fixed axis-reset block with, by default, the block from
        /// ResetVirtualGamepadStickRelativeDirection(byte.MaxValue). Passing false returns only the
        /// fixed 87-byte block.
        /// </summary>
        public static byte[] ResetVirtualStickAxis(bool resetRelative = true)
        {
            var macro = new List<byte[]>();
            // Four 21-byte groups, one per axis, followed by a 3-byte tail, for 87 bytes in all.
            // Each group carries its own variable byte (44 to 47) in several places. Its command
            // byte is the value GetVirtualStickAbsoluteCommand returns for that axis: 131 and 130
            // for left-stick Y and X, 133 and 132 for right-stick Y and X.
            var resetOffset = new byte[]
            {
                174, 44, 0, 0, 15, 0,
                150, 44, 0, 0,
                200, 18, 110,
                8,
                183, 44, 110,
                131, 0, 128, 44,

                174, 45, 0, 0, 15, 0,
                150, 45, 0, 0,
                200, 17, 105,
                8,
                183, 45, 105,
                130, 0, 128, 45,

                174, 46, 0, 0, 15, 0,
                150, 46, 0, 0,
                200, 20, 120,
                8,
                183, 46, 120,
                133, 0, 128, 46,

                174, 47, 0, 0, 15, 0,
                150, 47, 0, 0,
                200, 19, 115,
                8,
                183, 47, 115,
                132, 0, 128, 47,

                20, 1, 0
            };
            macro.Add(resetOffset);
            
            // The relative-direction reset goes after the fixed block, so callers that measure
            // this output get 87 bytes plus that block's length.
            if (resetRelative)
            {
                macro.Add(ResetVirtualGamepadStickRelativeDirection(byte.MaxValue));
            }

            // Flattening keeps list order, so the fixed block always comes first.
            return macro.SelectMany(x => x).ToArray();
        }
        /// <summary>
        /// Returns the same four bytes on every call. CompileResetVirtualStick counts its length
        /// (4) when it sizes the reset header.
        /// </summary>
        public static byte[] ResetVirtualStickToggle()
        {
            return new byte[]
            {
                150,
                48,
                0,
                0
            };
        }
        /// <summary>
        /// Emits a 6-byte header, then the toggle reset, the full axis reset and a 5-byte closing
        /// block. Bytes 4 and 5 of the header hold the combined length of the three blocks after
        /// it.
        /// </summary>
        public static byte[] CompileResetVirtualStick(byte variable)
        {
            var stickResetInitial = new List<byte[]>();
            // Bytes 4 and 5 start as zero and are filled in once the following blocks are built
            // and measured.
            var stickReset = new byte[]
            {
                174,
                variable,
                0,
                0,
                0,
                0
            };

            var subroutineVirtualEventToggleRelativeReset = ResetVirtualStickToggle();
            var subroutineVirtualEventRelativeReset = ResetVirtualStickAxis(true);
            var subroutineRelease = new byte[]
            {
                150,
                variable,
                0,
                0,
                0,
            };

            // The sum is 4 for the toggle, plus 87 plus the relative-direction block for the axis
            // reset, plus 5 for the closing block. For example, if the relative block were 204
            // bytes the total would be 300, stored below as 44 and 1.
            var size = subroutineVirtualEventToggleRelativeReset.Length + subroutineVirtualEventRelativeReset.Length + subroutineRelease.Length;
            var sizeLowBits = (byte)(size & 0x00FF);
            var sizeHighBits = (byte)((size >> 8) & 0x00FF);
            // Only the low 16 bits of the size are stored, low byte at index 4 and high byte at
            // index 5.
            stickReset[(int)4] = sizeLowBits;
            stickReset[(int)5] = sizeHighBits;

            // The header must come first and the other blocks in the order their lengths were
            // summed, since the stored size covers exactly these three blocks.
            stickResetInitial.Add(stickReset);
            stickResetInitial.Add(subroutineVirtualEventToggleRelativeReset);
            stickResetInitial.Add(subroutineVirtualEventRelativeReset);
            stickResetInitial.Add(subroutineRelease);
            return stickResetInitial.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Encodes one signed axis value as a flat byte array. It has a 15-byte value block, then a
        /// 4- or 5-byte command block (5 when IsTriggerCommand accepts the command byte), then a
        /// 4-byte block that sets the axis toggle variable. Returns null for a non-direction enum
        /// unless skipValidation is set.
        /// </summary>
        public static byte[] CompileVirtualGamepadStickAbsoluteDirection(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType, int stickDirectionValue, bool skipValidation = false)
        {
            // The template builders pass Invalid with skipValidation true only to measure this
            // output's length, so validation must be skippable to avoid a null.
            if (!skipValidation)
            {
                if (!IsVirtualStickDirection(virtualGlobalAnalogButtonType))
                {
                    return null;
                }
            }

            // The sign is taken before clamping and Math.Abs, so it survives there. Zero counts as
            // positive.
            bool positive = stickDirectionValue >= 0;
            byte toggleOnOff = 0;
            // The toggle byte is 1 for any non-zero value and 0 only for an exact zero. A
            // zero-value call therefore writes the value and also turns the toggle off.
            if (stickDirectionValue != 0)
            {
                toggleOnOff = 1;
            }
            // Clamping to the signed 16-bit range keeps Math.Abs from overflowing and bounds the
            // magnitude. For example, -40000 becomes -32768, whose magnitude 32768 encodes as 0,
            // 128, 0, 0.
            if (stickDirectionValue > 32767)
            {
                stickDirectionValue = 32767;
            }
            else if (stickDirectionValue < -32768)
            {
                stickDirectionValue = -32768;
            }

            // From here on only the magnitude is stored; the sign is applied later by rewriting
            // bytes 6 and 7.
            stickDirectionValue = Math.Abs(stickDirectionValue);

            var virtualStickVariable = GetVirtualStickVar(virtualGlobalAnalogButtonType);
            var virtualStickAxisVariable = GetVirtualStickAxisVar(virtualGlobalAnalogButtonType);
            var virtualStickCommand = GetVirtualStickAbsoluteCommand(virtualGlobalAnalogButtonType, out int virtualStickTriggerIndex);
            var varGlobalVirtualStickRelativeAxis = GetVarGlobalVirtualStickRelativeAxis(virtualGlobalAnalogButtonType);
            var varLocalVirtualStickRelativeAxis = GetVarLocalVirtualStickRelativeAxis(virtualGlobalAnalogButtonType);
            // The four bytes below split the magnitude low byte first. For example, 7000 gives 88,
            // 27, 0, 0.
            var stickDirectionLowBytes = (byte)(stickDirectionValue & 0x000000FF);
            var stickDirection2LowBytes = (byte)((stickDirectionValue >> 8) & 0x000000FF);
            var stickDirection3LowBytes = (byte)((stickDirectionValue >> 16) & 0x000000FF);
            var stickDirection4LowBytes = (byte)((stickDirectionValue >> 24) & 0x000000FF);

            // The pair 192 and the stick variable sits at flat indices 6 and 7. The code after
            // flattening relies on those fixed positions, so no bytes may be inserted before them.
            List<byte[]> stickMacro = new List<byte[]>
            {
                new byte[]
                {
                    151,
                    (byte)virtualStickVariable,
                    stickDirectionLowBytes,
                    stickDirection2LowBytes,
                    stickDirection3LowBytes,
                    stickDirection4LowBytes,
                    192,
                    (byte)virtualStickVariable,
                    200, (byte)varGlobalVirtualStickRelativeAxis, (byte)varLocalVirtualStickRelativeAxis,
                    8,
                    183,
                    (byte)virtualStickVariable,
                    (byte)varLocalVirtualStickRelativeAxis,
                }
            };

            // Trigger commands need one extra byte: triggerIndex minus 1, which is 0 for the left
            // trigger and 1 for the right trigger.
            if (IsTriggerCommand((byte)virtualStickCommand))
            {
                stickMacro.Add(new byte[]
                {
                    virtualStickCommand,
                    (byte)0,
                    (byte)128,
                    (byte)virtualStickVariable,
                    (byte)(virtualStickTriggerIndex - 1),
                });
            }
            else
            {
                stickMacro.Add(new byte[]
                {
                    virtualStickCommand,
                    (byte)0,
                    (byte)128,
                    (byte)virtualStickVariable,
                });
            }

            // Sets the axis toggle variable to 1 for a non-zero value or 0 for zero, with a zero
            // high byte.
            stickMacro.Add(new byte[]
            {
                150,
                virtualStickAxisVariable,
                toggleOnOff,
                (byte)0,
            });

            var virtualStickMacro = stickMacro.SelectMany(x => x).ToArray();

            // For non-negative values the 192 and stick-variable pair is overwritten with 0xFF,
            // 0xFF; negative values keep the pair. This matches the analog template, which adds
            // the same 192 pair only for non-positive directions.
            if (positive)
            {
                virtualStickMacro[6] = (byte)0xFF;
                virtualStickMacro[7] = (byte)0xFF;
            }

            return virtualStickMacro;
        }

        /// <summary>
        /// Builds a looping macro that moves a stick axis gradually. It has an init block, a loop
        /// entry that steps the stick variable using speed and acceleration, and per-slot caps from
        /// maxDeflectionData. A direction write, optional mask-condition checks and a delay follow,
        /// and the macro ends with a jump back to just after the init block. The init block
        /// therefore runs once per macro start and the rest repeats.
        /// </summary>
        public static byte[] VirtualGamepadStickAnalogDirectionTemplateWithMask(
            ref List<MaskItemConditionCompiler> maskItemConditions, 
            ref List<ControllerTypeEnum> controllerTypeList, 
            ref List<int> controllerBitmaskList, 
            XBEliteWPF.Infrastructure.MaxDeflectionData maxDeflectionData, 
            XBEliteWPF.Infrastructure.VirtualStickSettings virtualStickSettings, 
            VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton, 
            Performance performance, bool breakOnShiftChange = false, byte modeIndex = 0)
        {
            var macro = new List<byte[]>();

            // These defaults apply when virtualStickSettings is null, or for a direction matched
            // by neither case below, such as a trigger.
            var deflection = (uint)7000;
            var initialSpeed = (uint)8;
            var acceleration = (uint)1;
            // Left and Right read the horizontal settings and Up and Down read the Y-suffixed
            // settings, so each axis can have its own deflection, speed and acceleration.
            if (virtualStickSettings != null)
            {
                switch (virtualGlobalAnalogButton)
                {
                    case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                    case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                    case VirtualGlobalAnalogButtonEnum.RightStickRight:
                        deflection = virtualStickSettings.InitialDeflection;
                        initialSpeed = virtualStickSettings.InitialSpeed;
                        acceleration = virtualStickSettings.Acceleration;
                        break;

                    case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                    case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    case VirtualGlobalAnalogButtonEnum.RightStickUp:
                    case VirtualGlobalAnalogButtonEnum.RightStickDown:
                        deflection = virtualStickSettings.InitialDeflectionY;
                        initialSpeed = virtualStickSettings.InitialSpeedY;
                        acceleration = virtualStickSettings.AccelerationY;
                        break;
                }
            }

            // Up and Right are positive, as in IsVirtualStickCommandPositive. Only non-positive
            // directions get the extra 192 block further down.
            bool subCommandPositive = false;
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    subCommandPositive = true;
                    break;
                default:
                    break;
            }

            // Only the four left-stick directions count as left; everything else, triggers
            // included, reads the right-stick deflection list below.
            var isLeftStickType = ((virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.LeftStickUp) ||
                                    (virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.LeftStickDown) ||
                                    (virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.LeftStickLeft) ||
                                    (virtualGlobalAnalogButton == VirtualGlobalAnalogButtonEnum.LeftStickRight));

            var virtualStickVariable = GetVirtualStickVar(virtualGlobalAnalogButton);
            var virtualStickAxisVariable = GetVirtualStickAxisVar(virtualGlobalAnalogButton);
            var virtualStickCommand = GetVirtualStickAbsoluteCommand(virtualGlobalAnalogButton, out int virtualStickTriggerIndex);
            var varGlobalVirtualStickRelativeAxis = GetVarGlobalVirtualStickRelativeAxis(virtualGlobalAnalogButton);
            var varLocalVirtualStickRelativeAxis = GetVarLocalVirtualStickRelativeAxis(virtualGlobalAnalogButton);

            // Speed and acceleration are written as single bytes with a zero high byte, so only
            // their low 8 bits survive. For example, a speed of 300 is written as 44.
            var subroutineInit = new byte[]
            {
                150,
                158,
                (byte)initialSpeed,
                0,
                150,
                159,
                (byte)acceleration,
                0,
                23,
                160
            };

            macro.Add(subroutineInit);

            // The loop jump at the end targets this offset (10), so the init block runs only once.
            var subroutineInitLength = subroutineInit.Length;

            // First block inside the loop; the backward jump lands here on every pass.
            var subroutineLoop = new byte[]
            {
                23,
                157,
                184,
                157,
                160
            };
            macro.Add(subroutineLoop);

            // The initial deflection is split into two bytes, low first. The default 7000 gives 88
            // and 27; larger values lose everything above 16 bits.
            var stepToggleData = new byte[]
            {
                182, virtualStickVariable, 157,
                174, 159, 0, 0, 3, 0,
                185, virtualStickVariable, 159,
                185, virtualStickVariable, 158,
                156, virtualStickVariable, 32, 0,
                152, virtualStickVariable, (byte)(deflection % 256), (byte)(deflection / 256)
            };
            macro.Add(stepToggleData);

            var deflectionMacro = new List<byte[]>();
            // The left-stick list's count sets the number of slots for both sticks, so the
            // right-stick list must have at least as many entries. The slot index i is written as
            // a single byte.
            for (int i = 0; i < maxDeflectionData.VirtualLeftStickMaxDeflection.Count; i++)
            {
                // Deflection values are split into low and high bytes below with % 256 and / 256.
                var deflection1 = isLeftStickType ? 
                    maxDeflectionData.VirtualLeftStickMaxDeflection[i] : 
                    maxDeflectionData.VirtualRightStickMaxDeflection[i];

                // Each slot adds 18 bytes. Bytes 7 and 8 hold the cap plus one and bytes 16 and 17
                // hold the cap itself. For a cap of 20000 they read 33, 78 and 32, 78.
                var ifData = new byte[]
                {
                    209, 1, (byte)i, 13, 0,
                    170, virtualStickVariable, (byte)((deflection1 + 1) % 256), (byte)((deflection1 + 1) / 256), 3, 0,
                    6, 4, 0,
                    150, virtualStickVariable, (byte)(deflection1 % 256), (byte)(deflection1 / 256)
                };
                deflectionMacro.Add(ifData);
            }
            macro.Add(deflectionMacro.SelectMany(x => x).ToArray());

            // Added only for Down, Left and the triggers, giving the same pair the absolute
            // encoder keeps for negative values.
            if (!subCommandPositive)
            {
                var ifNotData = new byte[]
                {
                    192,
                    virtualStickVariable
                };

                macro.Add(ifNotData);
            }

            // Applies the current stick variable through the axis command and then forces the
            // toggle variable to 1, so while this loop runs the axis is always marked active.
            var subroutineShiftUnsetData = new List<byte[]>
            {
                new byte[]
                {
                    200,
                    (byte)varGlobalVirtualStickRelativeAxis,
                    (byte)varLocalVirtualStickRelativeAxis,
                    8,
                    183,
                    (byte)virtualStickVariable,
                    (byte)varLocalVirtualStickRelativeAxis
                }
            };

            // Same trigger split as in the absolute encoder: the extra byte is 0 for the left
            // trigger and 1 for the right.
            if (IsTriggerCommand((byte)virtualStickCommand))
            {
                subroutineShiftUnsetData.Add(new byte[]
                {
                virtualStickCommand,
                (byte)0,
                (byte)128,
                (byte)virtualStickVariable,
                (byte)(virtualStickTriggerIndex - 1),
                });
            }
            else
            {
                subroutineShiftUnsetData.Add(new byte[]
                {
                virtualStickCommand,
                (byte)0,
                (byte)128,
                (byte)virtualStickVariable,
                });
            }

            // The toggle value here is a fixed 1, unlike the absolute encoder, which writes 0 for
            // a zero value.
            subroutineShiftUnsetData.Add(new byte[]
            {
                150,
                (byte)virtualStickAxisVariable,
                (byte)1,
                (byte)0
            });

            var shiftUnset = subroutineShiftUnsetData.SelectMany(x => x).ToArray();
            macro.Add(shiftUnset);

            // Conditions are compiled only when the list is non-empty and the three lists pass
            // IsMaskItemConditionsValid. The loop indexes controllerTypeList and
            // controllerBitmaskList with the same counter, so they must line up with the
            // conditions.
            if (maskItemConditions.Count > 0 && XBEliteWPF.Utils.XBUtilModel.XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                //Build GotoIf conditions
                var conditionIndex = 0;
                // Each usable condition adds an optional 8-byte mode block, a 10-byte check, a
                // zero-value direction block and one zero byte.
                foreach (var maskItemCondition in maskItemConditions)
                {
                    // -1 means no branch below matched. Both non-global branches cast to byte,
                    // giving 0 to 255, so only an unmatched condition keeps -1.
                    int scanCodeToCheck = -1;

                    // Taken before the branches because a global condition replaces it with 0.
                    int controllerBitmask = controllerBitmaskList[conditionIndex];

                    //Gamepad button condition
                    if (XBEliteWPF.Utils.Extensions.ControllerFamilyExtensions.IsGamepad(maskItemCondition.ControllerFamily) &&
                        IsGamepadButtonValid(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode))
                    {
                        //If this is a virtual global condition
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            // A global virtual button is checked by its virtual index instead of a
                            // device scan code, with the bitmask cleared.
                            scanCodeToCheck = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0x0000; //non-scanbitmask execution
                        }
                        else
                        {
                            // The byte cast keeps only the low 8 bits of the button index.
                            scanCodeToCheck = (byte)GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode);
                        }
                    }
                    //Keyboard or mouse condition
                    else if (XBEliteWPF.Utils.Extensions.ControllerFamilyExtensions.IsKeyboardOrMouse(maskItemCondition.ControllerFamily) &&
                             XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
                    {
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            scanCodeToCheck = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0x0000; //non-scanbitmask execution
                        }
                        else
                        {
                            // Mouse buttons use their service-button number and keys use their
                            // index, both reduced by one. Because of the byte cast, an index of 0
                            // becomes 255 rather than -1, so it is not skipped.
                            scanCodeToCheck = (byte)((maskItemCondition.KeyScanCode.IsMouse ?
                                (ushort)XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.GetMouseServiceButton(maskItemCondition.KeyScanCode) :
                                (ushort)XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.GetIndex(maskItemCondition.KeyScanCode)) - 1);
                        }
                    }

                    //Wrong button condition, skip
                    if (scanCodeToCheck == -1)
                    {
                        // The counter is advanced even when a condition is skipped, keeping it
                        // aligned with the controller lists.
                        conditionIndex++;
                        continue;
                    }

                    //Breaks on hold to switch between modes
                    if (breakOnShiftChange && modeIndex >= 1 && modeIndex <= 19)
                    {
                        // Only emitted when breakOnShiftChange is set and modeIndex is 1 to 19;
                        // otherwise no block is added and offsets computed later shrink by 8 bytes
                        // per condition.
                        var ifGotoShiftReset = new byte[]
                        {
                            208,
                            1,
                            modeIndex,
                            3,
                            0,
                            6,
                            7,
                            0,
                        };
                        macro.Add(ifGotoShiftReset);
                    }

                    // The offset is the length of a zero-value absolute block plus 4 (minus 3,
                    // plus 1, 5 and 1). For an N-byte block the stored value is N+4. The measuring
                    // call uses Invalid with validation skipped only to get that length.
                    int finalMask = CompileVirtualGamepadStickAbsoluteDirection(VirtualGlobalAnalogButtonEnum.Invalid, 0, skipValidation: true).Length - 3 + /*IfGotoIndex*/1 + /*IfGotoLength*/5 + /*REWASD_IF_GOTO_UNKNOWN*/1;
                    var byte1 = (byte)((finalMask >> 0) & 0xFF);
                    var byte2 = (byte)((finalMask >> 8) & 0xFF);

                    // Condition check: the controller bitmask and scan code are each written as
                    // two bytes, low first, and the offset from above goes in bytes 5 and 6.
                    var guidGetMask = new byte[]
                    {
                        30,
                        (byte)(controllerBitmask % 256),
                        (byte)(controllerBitmask / 256),

                        (byte)(scanCodeToCheck % 256),
                        (byte)(scanCodeToCheck / 256),

                        byte1,
                        byte2,

                        20,
                        20, 0,
                    };
                    // Advanced before the blocks are added, so the next condition reads the next
                    // entries of the controller lists.
                    conditionIndex++;

                    macro.Add(guidGetMask);

                    // Value 0 encodes a zero axis write with the toggle cleared. It returns null
                    // only when the direction fails validation, in which case nothing is added
                    // here.
                    var virtualStickMacro = CompileVirtualGamepadStickAbsoluteDirection(virtualGlobalAnalogButton, 0);

                    if (virtualStickMacro != null)
                    {
                        macro.Add(virtualStickMacro);
                    }

                    // A single zero byte closes each condition's group.
                    macro.Add(new byte[1]);
                }
            }

            // The delay period comes from GetVirtualTimerPeriod for the given performance setting
            // and is stored in one byte.
            var delay = new byte[]
            {
                20,
                GetVirtualTimerPeriod(performance),
                0
            };
            macro.Add(delay);

            // Treated as the byte count of all blocks added so far, init block included, and used
            // as the position of the jump about to be added.
            var stepMultiplierGoto = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetListRangeElementsTotalSize(ref macro, 0, macro.Count);

            // The 3 accounts for the jump instruction's own length. For example, with 120 bytes
            // before it the offset is 10 minus 123, or -113, stored as 143 and 255 (two's
            // complement, low byte first).
            int stepLoopIndex = subroutineInitLength - (stepMultiplierGoto + 3);
            var stepMultiplierGotoByte1 = (byte)((stepLoopIndex >> 0) & 0xFF);
            var stepMultiplierGotoByte2 = (byte)((stepLoopIndex >> 8) & 0xFF);
            var stepGotoData = new byte[]
            {
                6,
                stepMultiplierGotoByte1,
                stepMultiplierGotoByte2,
            };
            // Appended last, so the flattened macro ends with the backward jump into the loop
            // entry.
            macro.Add(stepGotoData);

            var array = macro.SelectMany(x => x).ToArray();

            return array;
        }

        /// <summary>
        /// Writes a fixed axis value once, delays, runs the same mask-condition checks as the
        /// analog template, delays again, and then jumps back to offset 0. The whole sequence,
        /// including the value write, repeats. Returns null when the direction is not a stick
        /// direction.
        /// </summary>
        public static byte[] VirtualGamepadStickDirectionTemplateWithMask(
            ref List<MaskItemConditionCompiler> maskItemConditions, 
            ref List<ControllerTypeEnum> controllerTypeList, 
            ref List<int> controllerBitmaskList, 
            VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType, 
            int stickValue, 
            Performance performance, bool breakOnShiftChange = false, byte modeIndex = 0)
        {
            //Delay
            var delay = new byte[]
            {
                20,
                GetVirtualTimerPeriod(performance),
                0
            };

            //Direction macro
            var macro = new List<byte[]>();

            //Clamp stickValue
            if (stickValue > 32767)
            {
                // Same clamp as the absolute encoder, which clamps again, so the result is the
                // same for any input.
                stickValue = 32767;
            }
            else if (stickValue < -32768)
            {
                // The lower bound is -32768, so negative values reach one step further than
                // positive ones.
                stickValue = -32768;
            }

            //Direction value
            var stickDirectionMacro = CompileVirtualGamepadStickAbsoluteDirection(virtualGlobalAnalogButtonType, stickValue);
            // A null from the encoder means a failed direction check; it is passed straight back
            // to the caller with no partial macro.
            if (stickDirectionMacro == null)
            {
                return null;
            }

            // The value write is placed at offset 0, so the final jump re-applies it on every
            // pass.
            macro.Add(stickDirectionMacro);

            // The same delay array is added twice, here and before the jump. The backward offset
            // counts both copies.
            macro.Add(delay);

            //If maskItemCondition list is not empty, add condition macro
            if ((maskItemConditions.Count > 0) && XBEliteWPF.Utils.XBUtilModel.XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                //Build GotoIf conditions
                var conditionIndex = 0;
                // Per-condition handling matches the analog template: skip unmatched conditions,
                // add the optional mode block, then the check, a zero-value direction write and a
                // zero byte.
                foreach (var maskItemCondition in maskItemConditions)
                {
                    int scanCodeToCheck = -1;

                    // Read before the branches because global conditions replace it with 0.
                    int controllerBitmask = controllerBitmaskList[conditionIndex];

                    //Gamepad button condition
                    if (XBEliteWPF.Utils.Extensions.ControllerFamilyExtensions.IsGamepad(maskItemCondition.ControllerFamily) &&
                        IsGamepadButtonValid(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode))
                    {
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            scanCodeToCheck = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0x0000; //non-scanbitmask execution
                        }
                        else
                        {
                            scanCodeToCheck = (byte)GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode);
                        }
                    }
                    //Keyboard or mouse condition
                    else if (XBEliteWPF.Utils.Extensions.ControllerFamilyExtensions.IsKeyboardOrMouse(maskItemCondition.ControllerFamily) &&
                             XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
                    {
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            scanCodeToCheck = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0x0000; //non-scanbitmask execution
                        }
                        else
                        {
                            // Index minus one cast to byte, as in the analog template, so 0
                            // becomes 255.
                            scanCodeToCheck = (byte)((maskItemCondition.KeyScanCode.IsMouse ?
                                (ushort)XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.GetMouseServiceButton(maskItemCondition.KeyScanCode) :
                                (ushort)XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.GetIndex(maskItemCondition.KeyScanCode)) - 1);
                        }
                    }

                    //Wrong button condition, skip
                    if (scanCodeToCheck == -1)
                    {
                        // The counter still advances for skipped conditions so the controller
                        // lists stay aligned.
                        conditionIndex++;
                        continue;
                    }

                    // Needs both the flag and a modeIndex from 1 to 19; otherwise no mode block is
                    // added.
                    if (breakOnShiftChange && modeIndex >= 1 && modeIndex <= 19)
                    {
                        var ifGotoShiftReset = new byte[]
                        {
                        208,
                        1,
                        modeIndex,
                        3,
                        0,
                        6,
                        7,
                        0
                        };
                        macro.Add(ifGotoShiftReset);
                    }

                    // The same N+4 offset as the analog template, where N is the length of a
                    // zero-value absolute block.
                    int finalMask = CompileVirtualGamepadStickAbsoluteDirection(VirtualGlobalAnalogButtonEnum.Invalid, 0, skipValidation: true).Length - 3 + /*IfGotoIndex*/1 + /*IfGotoLength*/5 + /*REWASD_IF_GOTO_UNKNOWN*/1;
                    var byte1 = (byte)((finalMask >> 0) & 0xFF);
                    var byte2 = (byte)((finalMask >> 8) & 0xFF);

                    var guidGetMask = new byte[]
                    {
                        30,
                        (byte)(controllerBitmask % 256),
                        (byte)(controllerBitmask / 256),
                        (byte)(scanCodeToCheck % 256),
                        (byte)(scanCodeToCheck / 256),
                        byte1,
                        byte2,
                        20,
                        20, 0,
                    };
                    conditionIndex++;
                    macro.Add(guidGetMask);

                    // The zero-value write uses the caller's direction, so a trigger gets its
                    // extra index byte here too.
                    var virtualStickMacro = CompileVirtualGamepadStickAbsoluteDirection(virtualGlobalAnalogButtonType, 0);

                    if (virtualStickMacro != null)
                    {
                        macro.Add(virtualStickMacro);
                    }

                    // A single zero byte closes each condition's group.
                    macro.Add(new byte[1]);
                }
            }

            // The second delay comes after all condition groups, so each pass waits twice.
            macro.Add(delay);

            // Treated as the total byte count so far, which is the position of the jump about to
            // be added.
            var ifGotoRelativeIndex = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetListRangeElementsTotalSize(ref macro, 0, macro.Count);

            // The target is offset 0, so the offset is minus the position minus the jump's own 3
            // bytes. For example, with 50 bytes before it the offset is -53, stored as 203 and
            // 255.
            int ifGotoRelativeOffset = 0x00 - (ifGotoRelativeIndex + 3);
            var ifGotoRelative1 = (byte)((ifGotoRelativeOffset >> 0) & 0xFF);
            var ifGotoRelative2 = (byte)((ifGotoRelativeOffset >> 8) & 0xFF);
            var ifGoto = new byte[]
            {
                6,
                ifGotoRelative1,
                ifGotoRelative2,
            };
            // The jump is always the last block, so the macro has no end of its own and repeats
            // until stopped from outside.
            macro.Add(ifGoto);

            // Flattening keeps list order, so the computed offsets match the final layout.
            var array = macro.SelectMany(x => x).ToArray();

            return array;
        }
    }
}
