/*
 * Builds the byte sequences that map a physical gamepad input onto a virtual gamepad button or
 * trigger, or onto a virtual gyro axis, as part of the static MacroCompiler class. Each builder
 * gathers small byte arrays in a List<byte[]> and flattens them with SelectMany. Sizes and
 * backward offsets are patched in from the lengths of earlier pieces, so the order of the appends
 * fixes those numbers. CompileGamepadButtonToVirtualGamepad picks a trigger-to-trigger path or a
 * digital-button path and returns press and release bytes. The gyro builders emit one data section
 * per entry of the MaxDeflectionData lists, and the small lookups turn enum values into the
 * one-byte codes the builders embed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;


namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Produces press and release bytes that map srcGamepadButton onto dstGamepadButton of the
        /// virtual gamepad. Returns true only when bytes were built and the source button has a
        /// valid index for controllerType. When analog triggers are present and both buttons are
        /// triggers, the trigger path alone decides the result. Otherwise only destinations
        /// accepted by IsVirtualGamepadDigitalButtonValid get bytes. pressBytes can be non-null
        /// even when false is returned, so callers should check the return value first.
        /// </summary>
        public static bool CompileGamepadButtonToVirtualGamepad(ref List<MaskItemConditionCompiler> maskItemConditions, GamepadButtonDescription srcGamepadButton, GamepadButtonDescription dstGamepadButton, ControllerTypeEnum controllerType, byte controllerIndex,
            MainXBBindingCollection bindingCollection, LicenseData licenseData,
            ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons,
            bool controllerAnalogTriggersPresent, out byte[] pressBytes, out byte[] releaseBytes,
            Performance performance)
        {
            // Both outputs start null, so a destination that matches no path leaves nothing
            // assigned.
            pressBytes = null;
            releaseBytes = null;

            // Single bit for this controller; for example controllerIndex 2 gives 4, written later
            // as the bytes 4, 0. The ushort cast keeps bits 0 to 15 only.
            ushort controllerIndexBitmask = (ushort)(1 << controllerIndex);



            //***special case***
            //***hardware trigger mapped to virtual trigger, so we emulate virtual trigger based on hardware trigger***
            if (controllerAnalogTriggersPresent)
            {
                if (srcGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER || srcGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                {
                    // A trigger mapped to a non-trigger falls through to the digital path below; a
                    // trigger mapped to a trigger leaves this block only through a return.
                    if (dstGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER || dstGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                    {
                        byte varTrigger = 0;
                        byte performTrigger = 0;
                        byte hardwareTrigger = 0;
                        // The hardware code depends on the source side, 3 for left and 4 for
                        // right, the same values GetVirtualStickVar gives LeftTrigger and
                        // RightTrigger; varTrigger and performTrigger are equal for both sides, so
                        // only GetTriggerIndex tells the triggers apart.
                        if (srcGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER)
                        {
                            hardwareTrigger = 3;
                            varTrigger = 36;
                        }
                        if (srcGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                        {
                            hardwareTrigger = 4;
                            varTrigger = 36;
                        }
                        if (dstGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER)
                        {
                            performTrigger = 128;
                        }
                        if (dstGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                        {
                            performTrigger = 128;
                        }
                        // If either code stayed zero, no bytes are built and the method returns
                        // false.
                        if (varTrigger != 0 && performTrigger != 0)
                        {

                            // One-element lists holding this controller's type and bit, in the
                            // parallel-list form that the mask-aware builders take by ref.
                            List<ControllerTypeEnum> controllerTypeList =
                                                        new List<ControllerTypeEnum>() { controllerType };

                            List<int> controllerBitmaskList =
                                    new List<int>() { 1 << controllerIndex };

                            // Deadzone values stay false and 0 unless the advanced mapping feature
                            // is unlocked and the hardware deadzone is enabled for the source
                            // trigger.
                            bool deadzoneSwitch = false;
                            ushort lowDeadZone = 0;
                            ushort rightDeadZone = 0;

                            if (licenseData.IsAdvancedMappingFeatureUnlocked == true)
                            {
                                ushort lowzone = 0;
                                ushort rightzone = 0;

                                if (srcGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER && bindingCollection.IsHardwareDeadzoneLeftTrigger)
                                {
                                    deadzoneSwitch = true;
                                    lowzone = bindingCollection.LeftTrigger.Low;
                                    rightzone = bindingCollection.LeftTrigger.RightDeadZone;
                                }

                                if (srcGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER && bindingCollection.IsHardwareDeadzoneRightTrigger)
                                {
                                    deadzoneSwitch = true;
                                    lowzone = bindingCollection.RightTrigger.Low;
                                    rightzone = bindingCollection.RightTrigger.RightDeadZone;
                                }

                                if (deadzoneSwitch == true)
                                {
                                    // The low bound is kept only in 1..32767; 0, or 32768 and
                                    // above, leaves lowDeadZone at 0.
                                    if (lowzone > 0 && lowzone < 32768)
                                    {
                                        lowDeadZone = lowzone;
                                    }

                                    // An upper bound in 1..32767 is kept; anything else becomes
                                    // 32768, so a RightDeadZone of 0 or 40000 is sent as 32768.
                                    if (rightzone > 0 && rightzone < 32768)
                                    {
                                        rightDeadZone = rightzone;
                                    }
                                    else
                                    {
                                        rightDeadZone = 32768;
                                    }
                                }
                            }

                            // Press bytes carry the mask conditions and the deadzone window;
                            // release bytes need only the destination trigger code, its index and
                            // the hardware code.
                            pressBytes = VirtualTriggerPressWithMask(controllerIndexBitmask,
                                                                ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                                                                    varTrigger, MacroCompiler.GetTriggerIndex(srcGamepadButton.Button), performTrigger, MacroCompiler.GetTriggerIndex(dstGamepadButton.Button), hardwareTrigger,
                                                                        performance, deadzoneSwitch, lowDeadZone, rightDeadZone);

                            releaseBytes = VirtualTriggerRelease(performTrigger, MacroCompiler.GetTriggerIndex(dstGamepadButton.Button), hardwareTrigger);


                            // The bytes are already assigned here, but success also needs the
                            // source button to be valid for this controller type.
                            if (MacroCompiler.IsGamepadButtonIndexValid(srcGamepadButton.Button, controllerType) == true)
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                }
            }


            //***digital buttons only***
            if (MacroCompiler.IsVirtualGamepadDigitalButtonValid(dstGamepadButton.Button) == true)
            {
                byte digitalCommand = MacroCompiler.GetVirtualGamepadDigitalButton(dstGamepadButton.Button);

                List<ControllerTypeEnum> controllerTypeList =
                                            new List<ControllerTypeEnum>() { controllerType };

                List<int> controllerBitmaskList =
                        new List<int>() { 1 << controllerIndex };

                // A null or empty result from the digital template makes the method return false,
                // even though releaseBytes is set.
                pressBytes = VirtualDigitalButtonPressTemplateWithMask(
                     ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        digitalCommand, performance, false, false, 0);

                // Release is a single zero byte rather than a generated sequence.
                releaseBytes = new byte[1];

                if (pressBytes != null && pressBytes.Length > 0)
                {
                    if (MacroCompiler.IsGamepadButtonIndexValid(srcGamepadButton.Button, controllerType) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Builds a sequence that reads the deflection of a stick or trigger direction and turns it
        /// into the virtual gyro command dstGyroCommand, scaled by each entry of maxDeflectionData.
        /// Returns null when dstGyroCommand is 0, which is what FindVirtualGyroCommandByKeyScanCode
        /// gives for a non-gyro key. Also returns null when gamepadButton is not a stick, trigger
        /// or additional-stick direction. deflectionPoints is consumed by InitDeflection, and its
        /// count is embedded as one byte.
        /// </summary>
        public static byte[] VirtualGyroAnalogDirectionPress(GamepadButton gamepadButton, ushort controllerIndexBitmask, bool srcDirectionNegavite, byte dstGyroCommand, bool dstDirectionNegavite, 
            ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, MaxDeflectionData maxDeflectionData, byte varVirtualStickDeflection, 
            byte modeIndex, bool additionalStickNativeMode, Performance performance, bool breakOnShiftChange = false)
        {
            if (dstGyroCommand == 0)
            {
                return null;
            }

            List<byte[]> result = new List<byte[]>();


            // Truncated to a byte, so a list of 256 points would be written as 0.
            byte deflectionPointsCount = (byte)deflectionPoints.Count;

            // Default variable slots. varVirtualStickDeflection 6 selects a second set in which
            // each slot is 11 higher: 81 becomes 92, 82 becomes 93, 83 becomes 94, 84 becomes 95
            // and 90 becomes 101.
            byte varVirtualAccelerometerCalculated = 81;
            byte varVirtualGyroCalculated = 82;
            byte varDeflectionDirectionHelper = 90;
            byte varVirtualGyroTempAxisX = 83;
            byte varVirtualGyroTempAxisY = 84;

            if (varVirtualStickDeflection == 6)
            {
                varVirtualAccelerometerCalculated = 92;
                varVirtualGyroCalculated = 93;
                varDeflectionDirectionHelper = 101;
                varVirtualGyroTempAxisX = 94;
                varVirtualGyroTempAxisY = 95;
            }

            // These helper values start in the negative-direction form; a positive source or
            // destination direction replaces them with 255 below.
            byte varDeflectionHelperTemplateValue = 192;

            byte varTempDeflectionValue = varVirtualStickDeflection;
            byte dstVarDeflectionHelperTemplateValue = 192;
            byte dstvarDeflectionDirectionHelper = varVirtualAccelerometerCalculated;

            if (srcDirectionNegavite == false)
            {
                varDeflectionHelperTemplateValue = 255;
                varTempDeflectionValue = 255;
            }

            if (dstDirectionNegavite == false)
            {
                dstVarDeflectionHelperTemplateValue = 255;
                dstvarDeflectionDirectionHelper = 255;
            }

            // 196 by default, and 195 for the positive directions listed (right, up and both
            // triggers).
            byte skipByVarDeflectionTemplateValue = 196;


            if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
                gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
                gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT ||
                gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
                gamepadButton == GamepadButton.BTN_THUMBSTICK_3_RIGHT ||
                gamepadButton == GamepadButton.BTN_THUMBSTICK_3_UP ||
                gamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
                gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
            {
                skipByVarDeflectionTemplateValue = 195;
            }

            //first we need to calculate the size of the data we want to jump

            result.Add(InitDeflection(ref deflectionPoints));

            // Size of the InitDeflection prefix. The trailing 3 bytes use it as their target, so
            // the final offset points back to just after this prefix.
            int deflectionDataSize = result.SelectMany(x => x).ToArray().Length;


            byte[] S;
            byte[] O;

            // Main stick directions use code 42 for the left stick and 43 for the right, followed
            // by the controller bitmask in two bytes and the two temp axis slots.
            if (gamepadButton.IsLeftStickDirection() || gamepadButton.IsRightStickDirection())
            {
                byte xOrYStick = gamepadButton.IsLeftStickDirection() ? (byte)42 : (byte)43;

                List<byte[]> temp = new List<byte[]>();

                List<byte[]> M = new List<byte[]>()
                {
                    new byte[] { xOrYStick, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), varVirtualGyroTempAxisX, varVirtualGyroTempAxisY }
                };

                // M2 refers to the same list as M, so the Add below also extends M.
                List<byte[]> M2 = M;

                // Only the right-stick code in native mode appends the additional stick's axis
                // after the read.
                if (xOrYStick == 43 && additionalStickNativeMode == true)
                {
                    M2.Add(ApplyAdditionalStickAxisToAnotherStick(controllerIndexBitmask, varVirtualGyroTempAxisX, varVirtualGyroTempAxisY));
                }

                byte[] temp1 = M2.SelectMany(x => x).ToArray();

                // The trailing triple picks the X or Y temp slot according to the axis of
                // gamepadButton.
                byte[] temp2 = gamepadButton.IsStickXAxis() == true ?
                    new byte[]
                    {
                        182, varVirtualStickDeflection, varVirtualGyroTempAxisX
                    }
                    :
                    new byte[]
                    {
                        182, varVirtualStickDeflection, varVirtualGyroTempAxisY
                    }
                    ;


                temp.Add(temp1);
                temp.Add(temp2);

                S = temp.SelectMany(x => x).ToArray();

                // For sticks, O combines both temp slots into the direction helper.
                O = new byte[]
                {
                    222, varVirtualGyroTempAxisX, varVirtualGyroTempAxisY, varDeflectionDirectionHelper
                };
            }
            else if (gamepadButton.IsLeftTriggerPress() || gamepadButton.IsRightTriggerPress())
            {
                // For a trigger source, the trigger index minus 1 selects the trigger, and only
                // the X temp slot is used, so O copies straight from it.
                S = new byte[]
                {
                    36, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), varVirtualGyroTempAxisX, (byte)(GetTriggerIndex(gamepadButton) - 1),
                    182, varVirtualStickDeflection, varVirtualGyroTempAxisX
                };

                O = new byte[]
                {
                    182, varDeflectionDirectionHelper, varVirtualGyroTempAxisX
                };
            }
            else if (gamepadButton.IsAdditionalStickDirection()) // additional stick
            {
                // For the additional stick, both axes are read with indices 0 and 1 into the X and
                // Y slots. Each axis is followed by the same pair of fixed-operand entries before
                // one axis is selected by temp2.
                List<byte[]> temp = new List<byte[]>();

                byte[] temp1 = new byte[]
                {
                    36, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), varVirtualGyroTempAxisX, 0,
                    36, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), varVirtualGyroTempAxisY, 1,

                    166, varVirtualGyroTempAxisX, 2, 0,
                    164, varVirtualGyroTempAxisX, 255, 127,

                    166, varVirtualGyroTempAxisY, 2, 0,
                    164, varVirtualGyroTempAxisY, 255, 127
                };

                byte[] temp2 = gamepadButton.IsStickXAxis() == true ?
                    new byte[]
                    {
                        182, varVirtualStickDeflection, varVirtualGyroTempAxisX
                    }
                    :
                    new byte[]
                    {
                        182, varVirtualStickDeflection, varVirtualGyroTempAxisY
                    }
                    ;

                temp.Add(temp1);
                temp.Add(temp2);

                S = temp.SelectMany(x => x).ToArray();

                O = new byte[]
                {
                    222, varVirtualGyroTempAxisX, varVirtualGyroTempAxisY, varDeflectionDirectionHelper
                };
            }
            else
            {
                // Any other button yields null; the InitDeflection bytes already in result are
                // dropped with it.
                return null;
            }

            List<byte[]> StickMagnitudeArray = new List<byte[]>();

            // One section per shift entry i; VirtualGyroInitialDeflection must have at least as
            // many entries as VirtualGyroMaxDeflection.
            for (int i = 0; i < maxDeflectionData.VirtualGyroMaxDeflection.Count; i++)
            {
                ulong maxDef = maxDeflectionData.VirtualGyroMaxDeflection[i];
                ulong initDef = maxDeflectionData.VirtualGyroInitialDeflection[i];

                // The range and the start are scaled by 1000 and written as 32-bit little-endian.
                // With max 100 and initial 20, the range is 80000, written as 0x80, 0x38, 0x01,
                // 0x00.
                ulong maxDefMult = (ulong)(maxDef - initDef) * 1000;
                ulong initDefMult = (ulong)(initDef) * 1000;

                byte[] magnitudeData = new byte[]
                {
                    151, 33, (byte)((maxDefMult) & 0xFF), (byte)(((maxDefMult) >> 8) & 0xFF), (byte)(((maxDefMult) >> 16) & 0xFF), (byte)(((maxDefMult) >> 24) & 0xFF),

                    151, 34, (byte)((initDefMult) & 0xFF), (byte)(((initDefMult) >> 8) & 0xFF), (byte)(((initDefMult) >> 16) & 0xFF), (byte)(((initDefMult) >> 24) & 0xFF)
                };

                // The header holds the index byte i and the two-byte length of magnitudeData,
                // which is 12 here.
                StickMagnitudeArray.Add(new byte[] { 209, 1, (byte)i, (byte)(magnitudeData.Length % 256), (byte)(magnitudeData.Length / 256) });
                StickMagnitudeArray.Add(magnitudeData);
            }

            byte[] Z = StickMagnitudeArray.SelectMany(x => x).ToArray();


            List<byte[]> b = new List<byte[]>();

            b.Add(new byte[]
            {
                195, varVirtualStickDeflection, 2, 0,
                192, varVirtualAccelerometerCalculated, dstVarDeflectionHelperTemplateValue, dstvarDeflectionDirectionHelper
            });

            b.Add(Z);

            b.Add(new byte[]
            {
                182, 32, varVirtualAccelerometerCalculated,
                185, 32, 33,
                159, 32, 0, 128, 0, 0,
                183, 32, 34,
                157, 32, 154, 46, 0, 0,
                159, 32, 30, 0, 0, 0
            });

            b.Add(new byte[]
            {
                175, 32, 0, 0, 0, 0, 4, 0, dstGyroCommand, 0, 128, 32
            });

            // The length of gyroCommandCalc feeds two offsets in directionBlock, so it must be
            // complete before those bytes are built.
            byte[] gyroCommandCalc = b.SelectMany(x => x).ToArray();


            List<byte[]> directionBlock = new List<byte[]>();

            directionBlock.Add(S);

            // The count 4 equals the size of the 150 entry that follows it.
            directionBlock.Add(new byte[]
            {
                skipByVarDeflectionTemplateValue, varVirtualStickDeflection, 4, 0,
                150, varVirtualStickDeflection, 0, 0
            });

            directionBlock.Add(new byte[]
            {
                varDeflectionHelperTemplateValue, varTempDeflectionValue,
                182, varVirtualAccelerometerCalculated, varVirtualStickDeflection,
                195, varVirtualStickDeflection, 2, 0,
                192, varVirtualAccelerometerCalculated
            });

            directionBlock.Add(O);

            // The operand of the first 174 entry is gyroCommandCalc.Length + 12 because the 185,
            // 186 and second 174 entries, 12 bytes in all, sit between it and gyroCommandCalc. The
            // second 174 operand covers gyroCommandCalc alone. Adding or removing bytes in this
            // array or in gyroCommandCalc requires updating these counts.
            directionBlock.Add(new byte[]
            {
                182, varVirtualGyroCalculated, varDeflectionDirectionHelper,
                224, varVirtualGyroCalculated, deflectionPointsCount, 50,
                174, varVirtualGyroCalculated, 0, 0, (byte)((gyroCommandCalc.Length + 12) % 256), (byte)((gyroCommandCalc.Length + 12) / 256),
                185, varVirtualAccelerometerCalculated, varVirtualGyroCalculated,
                186, varVirtualAccelerometerCalculated, varDeflectionDirectionHelper,
                174, varVirtualAccelerometerCalculated, 0, 0, (byte)(gyroCommandCalc.Length % 256), (byte)(gyroCommandCalc.Length / 256)
            });

            directionBlock.Add(gyroCommandCalc);

            result.Add(directionBlock.SelectMany(x => x).ToArray());


            // The period byte comes from GetVirtualTimerPeriod for the chosen performance.
            result.Add(new byte[]
            {
                20, GetVirtualTimerPeriod(performance), 0x00
            });


            // The mode entry is added only when a shift-change break is requested and modeIndex is
            // in 1..19; any other index adds nothing.
            if (breakOnShiftChange == true && (modeIndex >= 1 && modeIndex <= 19))
            {
                byte[] profileModeCalc = new byte[]
                {
                        208,
                        1,
                        modeIndex,
                        1,
                        0,
                        0
                };

                result.Add(profileModeCalc);
            }


            // Total bytes before the trailing triple, prefix included.
            int originalDeflectionDataOffset = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

            // The offset runs from the end of the 3-byte tail back to the end of the prefix. For
            // example, a prefix of 10 and a total of 200 give 10 - 203 = -193, stored
            // little-endian as 0x3F, 0xFF.
            int jumpSize = deflectionDataSize - (originalDeflectionDataOffset + 3);

            byte jumpSizeByte = (byte)(jumpSize & 0xFF);
            byte jumpSizeByte2 = (byte)((jumpSize >> 8) & 0xFF);

            byte[] isTest = new byte[]
            {
                    6, jumpSizeByte, jumpSizeByte2
            };
            result.Add(isTest);

            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds a sequence that drives gyroCommand from the virtual stick variable of
        /// virtualGlobalAnalogButton. It writes constants, then one scaled section per entry of
        /// maxDeflectionData, then the command, then a check for each valid mask condition. A timer
        /// entry and a backward offset close it. maskItemConditions, controllerTypeList and
        /// controllerBitmaskList are read in parallel by the same index.
        /// </summary>
        public static byte[] VirtualGyroDigitalTemplateWithMask(ref List<MaskItemConditionCompiler> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, MaxDeflectionData maxDeflectionData, VirtualGyroSettings virtualGyroSettings, VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton, 
            Performance performance, byte gyroCommand, bool breakOnShiftChange = false, byte modeIndex = 0)
        {
            List<byte[]> result = new List<byte[]>();

            // Acceleration stays 0 when no settings are given; only its low 16 bits are written,
            // low byte first.
            uint acceleration = 0;

            if (virtualGyroSettings != null)
            {
                acceleration = virtualGyroSettings.Acceleration;
            }

            // Unmapped values give 0, and that 0 is embedded as the variable.
            byte varVirtualStickValue = GetVirtualStickVar(virtualGlobalAnalogButton);

            //beginning of the buffer
            byte[] mapStickConstantVariables = new byte[]
            {
                    150, 159, (byte)(acceleration % 256), (byte)(acceleration / 256), 23, 160
            };

            result.Add(mapStickConstantVariables);

            // Length of the first array (6). The closing offset points back to just after it, so
            // these constants lie before the span the offset returns to.
            int deflectionHelperTemplateValue = mapStickConstantVariables.Length;

            byte[] basicVarSet = new byte[]
            {
                23, 157, 184, 157, 160
            };

            result.Add(basicVarSet);

            // The 3 in the 174 entry equals the size of the 185 entry that follows it.
            byte[] stickValueSet = new byte[]
            {
                182, varVirtualStickValue, 157,
                174, 159, 0, 0, 3, 0,
                185, varVirtualStickValue, 159
            };

            result.Add(stickValueSet);

            List<byte[]> stickDataList = new List<byte[]>();

            for (int i = 0; i < maxDeflectionData.VirtualGyroMaxDeflection.Count; i++)
            {
                ulong maxDef = maxDeflectionData.VirtualGyroMaxDeflection[i];
                ulong initDef = maxDeflectionData.VirtualGyroInitialDeflection[i];

                ulong varMult = maxDeflectionData.VirtualGyroMultiplierX[i];

                // A multiplier of 0 defaults to 300 and values above 2000 are capped, which keeps
                // mult in 1..64.
                if (varMult == 0)
                {
                    varMult = 300;
                }

                if (varMult > 2000)
                {
                    varMult = 2000;
                }

                //full value
                ulong value = initDef * varMult;

                // Maps varMult 1..2000 onto 1..64. For 300: (299*63*1000)/1999 = 9423, then
                // 9423/1000 + 1 = 10. A varMult of 2000 gives 64 and a varMult of 1 gives 1.
                ulong mult = (((varMult - 1) * 63 * 1000) / 1999);
                mult = (mult / 1000) + 1;

                // value was taken before this scaling, so it uses the raw initial deflection: 100
                // with multiplier 300 gives 30000, written as 30001.
                maxDef *= 1000;
                initDef *= 1000;

                if (mult > 64)
                {
                    mult = 64;
                }

                // In each check, the 3, 0 count equals the 3 bytes of the 6, 6, 0 triple after it,
                // and that triple's operand 6 equals the size of the following 151 entry. Values
                // are 32-bit little-endian, and each byte is masked to 0xFF before Convert.ToByte.
                byte[] StickData =
                {
                    156,
                    varVirtualStickValue,
                    (byte)mult, 
                    0,

                    153,
                    varVirtualStickValue,
                    Convert.ToByte((value + 1) & 0xFF),
                    Convert.ToByte(((value + 1) >> 8) & 0xFF),
                    Convert.ToByte(((value + 1) >> 16) & 0xFF),
                    Convert.ToByte(((value + 1) >> 24) & 0xFF),

                    173,
                    varVirtualStickValue,
                    Convert.ToByte((initDef) & 0xFF),
                    Convert.ToByte(((initDef) >> 8) & 0xFF),
                    Convert.ToByte(((initDef) >> 16) & 0xFF),
                    Convert.ToByte(((initDef) >> 24) & 0xFF),
                    3, 0, 6, 6, 0,

                    151,
                    varVirtualStickValue,
                    Convert.ToByte((initDef) & 0xFF),
                    Convert.ToByte(((initDef) >> 8) & 0xFF),
                    Convert.ToByte(((initDef) >> 16) & 0xFF),
                    Convert.ToByte(((initDef) >> 24) & 0xFF),

                    171,
                    varVirtualStickValue,
                    Convert.ToByte((maxDef + 1) & 0xFF),
                    Convert.ToByte(((maxDef + 1) >> 8) & 0xFF),
                    Convert.ToByte(((maxDef + 1) >> 16) & 0xFF),
                    Convert.ToByte(((maxDef + 1) >> 24) & 0xFF),
                    3, 0, 6, 6, 0,

                    151,
                    varVirtualStickValue,
                    Convert.ToByte((maxDef) & 0xFF),
                    Convert.ToByte(((maxDef) >> 8) & 0xFF),
                    Convert.ToByte(((maxDef) >> 16) & 0xFF),
                    Convert.ToByte(((maxDef) >> 24) & 0xFF)
                };

                // The header carries the shift index i and the length of StickData.
                stickDataList.Add(new byte[] { 209, 1, (byte)i, (byte)(StickData.Length % 256), (byte)(StickData.Length / 256) });
                stickDataList.Add(StickData);
            }

            result.Add(stickDataList.SelectMany(x => x).ToArray());

            List<byte[]> gyroCommandList = new List<byte[]>();

            gyroCommandList.Add(new byte[]
            {
                157, varVirtualStickValue, 154, 46, 0, 0,
                159, varVirtualStickValue, 30, 0, 0, 0,
                175, varVirtualStickValue, 0, 0, 0, 0, 4, 0, gyroCommand, 0, 128, varVirtualStickValue
            });

            byte[] gyroCommandBytes = gyroCommandList.SelectMany(x => x).ToArray();

            result.Add(gyroCommandBytes);

            // Conditions are emitted only if the list is non-empty and XBUtils accepts it together
            // with the type and bitmask lists.
            if (maskItemConditions.Count > 0 && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                int conditionIndex = 0;

                foreach (MaskItemConditionCompiler maskItemCondition in maskItemConditions)
                {
                    int buttonIndex = -1;
                    // The bitmask and type lists are indexed by conditionIndex, which advances on
                    // every path, skipped conditions included.
                    int controllerBitmask = controllerBitmaskList[conditionIndex];

                    if (maskItemCondition.ControllerFamily.IsGamepad() && IsGamepadButtonValid(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode))
                    {
                        // Global virtual buttons use their own index and a zero controller
                        // bitmask.
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            buttonIndex = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0;
                        }
                        else
                        {
                            // The byte cast limits a gamepad button index to 0..255 before it is
                            // widened back to int.
                            buttonIndex = (byte)GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[conditionIndex], maskItemCondition.IsTiltMode, false, false);
                        }
                    }
                    else if (maskItemCondition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
                    {
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            buttonIndex = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                            controllerBitmask = 0;
                        }
                        else
                        {
                            // Mouse conditions use the service button number and keys use their
                            // key index; both are reduced by 1.
                            buttonIndex = (byte)((maskItemCondition.KeyScanCode.IsMouse ? (ushort)KeyScanCodeV2.GetMouseServiceButton(maskItemCondition.KeyScanCode) : (ushort)KeyScanCodeV2.GetIndex(maskItemCondition.KeyScanCode)) - 1);
                        }
                    }

                    // A condition that matched neither family adds no bytes.
                    if (buttonIndex == -1)
                    {
                        conditionIndex++;
                        continue;
                    }

                    // The mode check sits inside the loop, so with several valid conditions the
                    // mode entry is added once per condition.
                    if (breakOnShiftChange == true && (modeIndex >= 1 && modeIndex <= 19))
                    {
                        byte[] profileModeCalc = new byte[]
                        {
                            208, 1, modeIndex, 3, 0, 6, 7, 0
                        };

                        result.Add(profileModeCalc);
                    }

                    // 4 equals the bytes after the operand: the 20, 1, 0 tail of maskBytes plus
                    // the zero byte added right after it.
                    int skipSize = 4;
                    byte skipSizeByte = (byte)(skipSize & 0xFF);
                    byte skipSizeByte2 = (byte)((skipSize >> 8) & 0xFF);

                    byte[] maskBytes = new byte[]
                    {
                        30, (byte)(controllerBitmask % 256), (byte)(controllerBitmask / 256), (byte)(buttonIndex % 256), (byte)(buttonIndex / 256), skipSizeByte, skipSizeByte2, 20, 1, 0
                    };

                    conditionIndex++;

                    result.Add(maskBytes);
                    result.Add(new byte[1]);
                }
            }

            byte[] timerBytes = new byte[]
            {
                20, GetVirtualTimerPeriod(performance), 0
            };

            result.Add(timerBytes);

            int dataOffset = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

            // Uses the same backward-offset scheme as VirtualGyroAnalogDirectionPress, measured to
            // the end of mapStickConstantVariables. For example, 6 and a total of 120 give 6 - 123
            // = -117, stored as 0x8B, 0xFF.
            int jumpSize = deflectionHelperTemplateValue - (dataOffset + 3);

            byte jumpSizeByte = (byte)(jumpSize & 0xFF);
            byte jumpSizeByte2 = (byte)((jumpSize >> 8) & 0xFF);

            byte[] jumpBytes = new byte[]
            {
                6, jumpSizeByte, jumpSizeByte2
            };

            result.Add(jumpBytes);

            return result.SelectMany(x => x).ToArray();
        }


        /// <summary>
        /// Returns 108 to 113 for the six virtual gyro pitch, roll and yaw keys and 0 for any other
        /// key; VirtualGyroAnalogDirectionPress returns null for that 0.
        /// </summary>
        public static byte FindVirtualGyroCommandByKeyScanCode(KeyScanCodeV2 keyScanCode)
        {
            byte gyroCommand = 0;

            if (keyScanCode == KeyScanCodeV2.VirtualGyroPitchPlus)
            {
                gyroCommand = 108;
            }
            else if (keyScanCode == KeyScanCodeV2.VirtualGyroPitchMinus)
            {
                gyroCommand = 109;
            }
            else if (keyScanCode == KeyScanCodeV2.VirtualGyroRollPlus)
            {
                gyroCommand = 110;
            }
            else if (keyScanCode == KeyScanCodeV2.VirtualGyroRollMinus)
            {
                gyroCommand = 111;
            }
            else if (keyScanCode == KeyScanCodeV2.VirtualGyroYawPlus)
            {
                gyroCommand = 112;
            }
            else if (keyScanCode == KeyScanCodeV2.VirtualGyroYawMinus)
            {
                gyroCommand = 113;
            }

            return gyroCommand;
        }


        #region JoystickDirections

        private static bool IsVirtualLeftStickDirection(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType)
        {
            if (virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.LeftStickUp ||
               virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.LeftStickDown ||
               virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.LeftStickLeft ||
               virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.LeftStickRight)
            {
                return true;
            }
            return false;
        }

        private static bool IsVirtualRightStickDirection(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType)
        {
            if (virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.RightStickUp ||
              virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.RightStickDown ||
              virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.RightStickLeft ||
              virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.RightStickRight)
            {
                return true;
            }
            return false;
        }

        private static bool IsVirtualTriggerDirection(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType)
        {
            if (virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.LeftTrigger ||
                virtualGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.RightTrigger)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Covers the stick directions only; triggers are excluded, unlike
        /// IsVirtualStickOrTriggerDirection.
        /// </summary>
        private static bool IsVirtualStickDirection(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType)
        {
            if (IsVirtualLeftStickDirection(virtualGlobalAnalogButtonType) ||
                IsVirtualRightStickDirection(virtualGlobalAnalogButtonType))
            {
                return true;
            }
            return false;
        }

        private static bool IsVirtualStickOrTriggerDirection(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType)
        {
            if (IsVirtualLeftStickDirection(virtualGlobalAnalogButtonType) ||
                IsVirtualRightStickDirection(virtualGlobalAnalogButtonType) ||
                IsVirtualTriggerDirection(virtualGlobalAnalogButtonType))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Getters

        /// <summary>
        /// Gives a per-direction slot: 9 to 16 for the eight stick directions, 3 and 4 for the
        /// triggers, and 0 for anything else.
        /// </summary>
        private static byte GetVirtualStickVar(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                    {
                        return 9;
                    }
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    {
                        return 10;
                    }
                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                    {
                        return 11;
                    }
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    {
                        return 12;
                    }
                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                    {
                        return 13;
                    }
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    {
                        return 14;
                    }
                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                    {
                        return 15;
                    }
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    {
                        return 16;
                    }
                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    {
                        return 3;
                    }
                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    {
                        return 4;
                    }
            }
            return 0;
        }

        /// <summary>
        /// Gives a per-axis slot: up and down share one value and left and right another, for each
        /// stick; triggers and other values give 0.
        /// </summary>
        private static byte GetVirtualStickAxisVar(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    {
                        return 44;
                    }
                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    {
                        return 45;
                    }
                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    {
                        return 46;
                    }
                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    {
                        return 47;
                    }
            }
            return 0;
        }

        /// <summary>
        /// The pairing differs from GetVirtualStickAxisVar: left and right take the lower number of
        /// each pair (40, 42) and up and down the higher (41, 43). Unmapped values give 0.
        /// </summary>
        public static byte GetVirtualStickRunningVar(VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButton)
        {
            switch (virtualGlobalAnalogButton)
            {
                case VirtualGlobalAnalogButtonEnum.LeftStickUp:
                case VirtualGlobalAnalogButtonEnum.LeftStickDown:
                    {
                        return 41;
                    }
                case VirtualGlobalAnalogButtonEnum.LeftStickLeft:
                case VirtualGlobalAnalogButtonEnum.LeftStickRight:
                    {
                        return 40;
                    }
                case VirtualGlobalAnalogButtonEnum.RightStickUp:
                case VirtualGlobalAnalogButtonEnum.RightStickDown:
                    {
                        return 43;
                    }
                case VirtualGlobalAnalogButtonEnum.RightStickLeft:
                case VirtualGlobalAnalogButtonEnum.RightStickRight:
                    {
                        return 42;
                    }
            }
            return 0;
        }
        #endregion
    }
}
