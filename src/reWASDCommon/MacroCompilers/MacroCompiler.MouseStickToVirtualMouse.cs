/*
 * Compiles parts of a controller profile into byte sequences and lookup data. It passes a shift
 * layer's mask bindings on to CompileComplexMasks, and it resolves a mask condition to a
 * controller type plus a bitmask of global controller slots. It fills max-deflection data for one
 * layer and emits byte programs for a controller's mouse stick and mouse wheel. Both emitters
 * share one layout: a start block, an optional block with one check per layer listed as unmapped,
 * the body, length-prefixed sub-blocks, a footer, and a closing record whose negative offset
 * points back to the end of the start block. The wheel wrapper builds one program per wheel
 * direction and registers each with AddCustomMacrosToList, stopping at the first refusal.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{

    public static partial class MacroCompiler
    {
        /// <summary>
        /// Passes the shift collection to CompileComplexMasks as its mask collection, together with
        /// every other argument unchanged. The returned bool is CompileComplexMasks' result, and
        /// the ref counters and feature flags it updates reach the caller directly.
        /// </summary>
        private static bool CompileComplexMasksShiftInternal(
            ref ControllerProfileInfoCollection[] controllerInfos,
            ref REWASD_CONTROLLER_PROFILE controllerProfile,
            ConfigData configData,
            ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons,
            MaskItemCollection mainMaskItemCollection, MaskItemCollection shiftMaskItemCollection,
            ConfigDataAnalyzer configDataAnalyzer, ref uint macroCounter,
            int modeIndex, ref bool needMacroFeature,
            ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature,
            ref bool needRadialMenuFeature,
            ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex,
            ref bool isCheatsExist, LicenseData licenseData, ref MacroInfo macroInfo, String traceWriteTag)
        {
            return CompileComplexMasks(ref controllerInfos, ref controllerProfile, configData, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons,
                                        shiftMaskItemCollection, configDataAnalyzer, ref macroCounter, modeIndex, ref needMacroFeature, ref needRapidFireFeature,
                                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                                        ref isCheatsExist, licenseData, ref macroInfo, traceWriteTag);
        }




        /// <summary>
        /// Picks the shift layer that follows modeIndex, so modeIndex 0 selects layer 1, and hands
        /// its mask bindings plus layer 0's bindings to the internal compiler. It returns false
        /// without touching any ref argument when the layer is out of range.
        /// </summary>
        private static bool CompileComplexMasksShift(ref ControllerProfileInfoCollection[] controllerInfos,
                                                     ref REWASD_CONTROLLER_PROFILE controllerProfile, ConfigData configData, 
                                                     ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ConfigDataAnalyzer configDataAnalyzer, ref uint macroCounter,
                                                     int modeIndex, ref bool needMacroFeature,
                                                     ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature,
                                                     ref bool needRadialMenuFeature,
                                                     ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex,
                                                     ref bool isCheatsExist, LicenseData licenseData, ref MacroInfo macroInfo, String traceWriteTag)
        {
            int layerTotal = configData.LayersCount;

            // Valid range: layer modeIndex + 1 must lie in 1..layerTotal-1, so modeIndex runs from
            // 0 to layerTotal-2. For example, with 4 layers modeIndex 0..2 passes, while modeIndex
            // 3 (layer 4) and modeIndex -1 (layer 0) are rejected.
            if (modeIndex + 1 < 1 || modeIndex + 1 > layerTotal - 1)
            {
                Tracer.TraceWrite("CompileComplexMasksShift: invalid shift index");
                return false;
            }

            // The range check above keeps this index from reaching layer 0 or going past the last
            // layer in AdditionalData.
            MaskItemCollection shift = configData.AdditionalData[modeIndex + 1].MaskBindingCollection;

            return CompileComplexMasksShiftInternal(ref controllerInfos, ref controllerProfile, configData, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons,
                     configData.AdditionalData[0].MaskBindingCollection, shift, configDataAnalyzer, ref macroCounter, modeIndex, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature,
                     ref needRadialMenuFeature, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                     ref isCheatsExist, licenseData, ref macroInfo, traceWriteTag);
            
        }

        /// <summary>
        /// Resolves each condition in order into two parallel lists, where entry k of both lists
        /// belongs to condition k. The first condition that cannot be resolved makes the whole call
        /// return false, and the out lists then keep the entries already added for earlier
        /// conditions. An empty condition list returns true with two empty lists.
        /// </summary>
        private static bool GetMaskItemConditionsControllerIndexList(
            ref ControllerProfileInfoCollection[] controllerInfos, ref List<MaskItemConditionCompiler> maskItemConditions,
            out List<ControllerTypeEnum> controllerTypeList, out List<int> controllerBitmaskList, bool checkControllerInfoControllerFamily = false, bool slotHotkey = false)
        {
            controllerTypeList = new List<ControllerTypeEnum>();
            controllerBitmaskList = new List<int>();

            foreach (MaskItemConditionCompiler item in maskItemConditions)
            {
                if (GetControllerInfoData(ref controllerInfos, item, out ControllerTypeEnum resultControllerType, out int resultBitmask, checkControllerInfoControllerFamily, slotHotkey))
                {
                    controllerTypeList.Add(resultControllerType);
                    controllerBitmaskList.Add(resultBitmask);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks controllerInfos in order and gives each controller a global slot index: a gamepad
        /// collection takes one slot, and a keyboard or mouse collection takes one slot for each
        /// profile whose type is known. The result bitmask sets bit (slot) for each matching
        /// controller. Gamepads and keyboard/mouse collections are counted separately per family,
        /// and the condition's ControllerFamilyIndex is compared with those per-family counts. It
        /// returns true only if a known type and a nonzero mask were found.
        /// </summary>
        private static bool GetControllerInfoData(ref ControllerProfileInfoCollection[] controllerInfos,
            MaskItemCondition maskItemCondition, out ControllerTypeEnum resultControllerType, out int resultBitmask, bool checkControllerInfoControllerFamily = false, bool slotHotkey = false)
        {
            resultControllerType = ControllerTypeEnum.Unknown;
            resultBitmask = 0;

            // Next free global slot. Collections met once it reaches 15 are skipped entirely, but
            // the loop still runs through the rest of the array.
            byte currentControllerProfileGlobalControllerIndex = 0;

            // Per-family counters: the condition's ControllerFamilyIndex is matched against these,
            // not against the global slot index.
            byte currentGamepadIndex = 0;
            byte currentKeyboardIndex = 0;
            byte currentMouseOrLXIndex = 0;


            foreach (ControllerProfileInfoCollection controllerInfo in controllerInfos)
            {
                if (currentControllerProfileGlobalControllerIndex < 15)
                {
                    if (controllerInfo.ControllerFamily == ControllerFamily.Gamepad)
                    {
                        // Takes the first profile in the collection whose type is a gamepad. If
                        // there is none, FirstOrDefault gives the enum default, which fails the
                        // IsGamepad check below, and the collection still uses up a gamepad index
                        // and a slot.
                        ControllerTypeEnum gamepadControllerType = controllerInfo.ControllerProfileInfos.Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad()).Select(controllerProfileInfos => controllerProfileInfos.ControllerType).FirstOrDefault();

                        if (gamepadControllerType.IsGamepad())
                        {
                            // With slotHotkey, any gamepad-family condition matches every gamepad
                            // regardless of its index, so the first gamepad whose type accepts the
                            // condition's button wins. Without slotHotkey, only the gamepad whose
                            // family index equals ControllerFamilyIndex matches.
                            if (slotHotkey && maskItemCondition.ControllerFamily == ControllerFamily.Gamepad || (maskItemCondition.ControllerFamily == ControllerFamily.Gamepad && maskItemCondition.ControllerFamilyIndex == currentGamepadIndex))
                            {
                                if (slotHotkey)
                                {
                                    // If the button is not valid for this gamepad type, the search
                                    // goes on to the next gamepad instead of failing.
                                    if (IsGamepadButtonValid(maskItemCondition.GamepadButton, gamepadControllerType, false))
                                    {
                                        resultControllerType = gamepadControllerType;
                                        // A gamepad occupies exactly one slot, so its mask is a
                                        // single bit. For example, the third gamepad after no
                                        // other collections gets slot 2, giving a mask of 4.
                                        resultBitmask = 1 << currentControllerProfileGlobalControllerIndex;
                                        return true;
                                    }
                                }
                                else
                                {
                                    resultControllerType = gamepadControllerType;
                                    resultBitmask = 1 << currentControllerProfileGlobalControllerIndex;
                                    return true;
                                }

                            }
                        }
                        ++currentGamepadIndex;
                        ++currentControllerProfileGlobalControllerIndex;
                    }

                    if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard || controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                    {
                        // Offset of this profile inside the collection's slot range. It rises only
                        // for profiles of known type, which matches the count that advances the
                        // global slot index below, so each known profile keeps its own bit.
                        int currentBit = 0;

                        foreach (ControllerProfileInfo controllerProfileInfo in controllerInfo.ControllerProfileInfos)
                        {
                            if (controllerProfileInfo.ControllerType != ControllerTypeEnum.Unknown)
                            {
                                // A profile matches when the condition points at this collection's
                                // keyboard or mouse index and the key's category fits the profile
                                // type: standard keys need a standard or engine keyboard, consumer
                                // keys a consumer device, system keys a system device. Mouse
                                // digital keys need a mouse, and only when the condition's family
                                // is Mouse.
                                if (((maskItemCondition.ControllerFamily == ControllerFamily.Keyboard && maskItemCondition.ControllerFamilyIndex == currentKeyboardIndex) || (maskItemCondition.ControllerFamily == ControllerFamily.Mouse && maskItemCondition.ControllerFamilyIndex == currentMouseOrLXIndex)) && (maskItemCondition.KeyScanCode.IsCategoryKeyboardStandart && (controllerProfileInfo.ControllerType.IsKeyboardStandart() || controllerProfileInfo.ControllerType.IsEngineKeyboard())) ||
                                    ((maskItemCondition.ControllerFamily == ControllerFamily.Keyboard && maskItemCondition.ControllerFamilyIndex == currentKeyboardIndex) || (maskItemCondition.ControllerFamily == ControllerFamily.Mouse && maskItemCondition.ControllerFamilyIndex == currentMouseOrLXIndex)) && (maskItemCondition.KeyScanCode.IsCategoryKeyboardConsumer && controllerProfileInfo.ControllerType.IsConsumer()) ||
                                    ((maskItemCondition.ControllerFamily == ControllerFamily.Keyboard && maskItemCondition.ControllerFamilyIndex == currentKeyboardIndex) || (maskItemCondition.ControllerFamily == ControllerFamily.Mouse && maskItemCondition.ControllerFamilyIndex == currentMouseOrLXIndex)) && (maskItemCondition.KeyScanCode.IsCategoryKeyboardSystem && controllerProfileInfo.ControllerType.IsSystem()) ||
                                    (maskItemCondition.ControllerFamily == ControllerFamily.Mouse && maskItemCondition.ControllerFamilyIndex == currentMouseOrLXIndex && maskItemCondition.KeyScanCode.IsCategoryMouseDigital && controllerProfileInfo.ControllerType.IsMouse()))
                                {
                                    // With the family check on, the first match inside a
                                    // collection of the condition's own family returns at once
                                    // with a single bit. A match in the other family is ignored
                                    // and the walk continues.
                                    if (checkControllerInfoControllerFamily)
                                    {
                                        if (controllerInfo.ControllerFamily == maskItemCondition.ControllerFamily)
                                        {
                                            resultControllerType = controllerProfileInfo.ControllerType;
                                            resultBitmask |= 1 << (currentControllerProfileGlobalControllerIndex + currentBit);
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        // Without the family check, matches keep adding bits and
                                        // the walk continues, so one condition can map to several
                                        // slots. The reported type is that of the last profile
                                        // that matched.
                                        resultControllerType = controllerProfileInfo.ControllerType;
                                        resultBitmask |= 1 << (currentControllerProfileGlobalControllerIndex + currentBit);
                                    }
                                }

                                // Extra rule for PS2 keyboards: a keyboard-family condition with a
                                // system or consumer key also matches a PS2 profile of standard or
                                // engine keyboard type. The bit is set even in the family-check
                                // mode, which then returns immediately.
                                if ((maskItemCondition.ControllerFamily == ControllerFamily.Keyboard && maskItemCondition.ControllerFamilyIndex == currentKeyboardIndex && maskItemCondition.KeyScanCode.IsCategoryKeyboardSystem && controllerProfileInfo.IsPS2 && (controllerProfileInfo.ControllerType.IsKeyboardStandart() || controllerProfileInfo.ControllerType.IsEngineKeyboard()))
                                        || (maskItemCondition.ControllerFamily == ControllerFamily.Keyboard && maskItemCondition.ControllerFamilyIndex == currentKeyboardIndex && maskItemCondition.KeyScanCode.IsCategoryKeyboardConsumer && controllerProfileInfo.IsPS2 && (controllerProfileInfo.ControllerType.IsKeyboardStandart() || controllerProfileInfo.ControllerType.IsEngineKeyboard())))
                                {
                                    resultControllerType = controllerProfileInfo.ControllerType;
                                    resultBitmask |= 1 << (currentControllerProfileGlobalControllerIndex + currentBit);

                                    if (checkControllerInfoControllerFamily)
                                    {
                                        return true;
                                    }
                                }
                                ++currentBit;
                            }
                        }

                        switch (controllerInfo.ControllerFamily)
                        {
                            case ControllerFamily.Keyboard:
                                ++currentKeyboardIndex;
                                break;

                            case ControllerFamily.Mouse:
                                currentMouseOrLXIndex++;
                                break;
                        }

                        // Advances the global slot by the number of known-type profiles. For
                        // example, a keyboard collection at slot 1 holding two known profiles and
                        // one unknown uses bits 1 and 2, and the next collection starts at slot 3.
                        currentControllerProfileGlobalControllerIndex = (byte)(currentControllerProfileGlobalControllerIndex + controllerInfo.ControllerProfileInfos.Count(x => x.ControllerType != ControllerTypeEnum.Unknown));
                    }
                }
            }

            return resultControllerType != ControllerTypeEnum.Unknown && resultBitmask != 0;
        }

        /// <summary>
        /// Builds deflection data sized for every layer, then copies the virtual stick and gyro
        /// settings of the currentShift layer only. The entries of all other layers keep whatever
        /// InitMaxDeflectionData put in them.
        /// </summary>
        private static MaxDeflectionData MaskGenerateMaxDeflections(ConfigData configData, byte currentShift = 0)
        {
            int layerTotal = configData.LayersCount;

            var maxDeflectionData = new MaxDeflectionData();
            maxDeflectionData.InitMaxDeflectionData(layerTotal, 32768, 50, 1, 300);

            maxDeflectionData.VirtualLeftStickMaxDeflection[currentShift] = (ushort)(configData.AdditionalData[currentShift].VirtualDeviceSettings.VirtualLeftStick.MaxDeflection / 1);
            maxDeflectionData.VirtualRightStickMaxDeflection[currentShift] = (ushort)(configData.AdditionalData[currentShift].VirtualDeviceSettings.VirtualRightStick.MaxDeflection / 1);
            maxDeflectionData.VirtualGyroMaxDeflection[currentShift] = (ushort)configData.AdditionalData[currentShift].VirtualDeviceSettings.VirtualGyro.MaxDeflection;
            maxDeflectionData.VirtualGyroInitialDeflection[currentShift] = (ushort)configData.AdditionalData[currentShift].VirtualDeviceSettings.VirtualGyro.InitialDeflection;
            maxDeflectionData.VirtualGyroMultiplierX[currentShift] = (ushort)configData.AdditionalData[currentShift].VirtualDeviceSettings.VirtualGyro.MultiplierX;

            return maxDeflectionData;
        }

        /// <summary>
        /// Emits a byte program for the mouse stick in which every two-byte controller field is the
        /// little-endian form of controllerIndexBitmask. For example, a bitmask of 8 is written as
        /// 0x08, 0x00. The invert flags change only the axis byte of the horizontal and vertical
        /// sub-blocks, and each is chosen independently.
        /// </summary>
        private static byte[] MouseStickToVirtualMouse(ushort controllerIndexBitmask, int layerTotal, ICollection<int> unmappedMouseList, bool invertX, bool invertY)
        {
            var macroList = new List<byte[]>();

            var horizontalAxis = (byte)0x43;
            var verticalAxis = (byte)0x45;

            if (invertX)
            {
                horizontalAxis = 0x42;
            }

            if (invertY)
            {
                verticalAxis = 0x44;
            }

            byte[] startMacro = new byte[]
            {
                0x20,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                0x9E,
                0x21,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                0xA1,
                0x96,
                0x9F,
                0x00,
                0x00,
                0x96,
                0xA2,
                0x00,
                0x00
            };

            macroList.Add(startMacro);

            // This equals the start block's length (16 bytes here) because nothing else is in the
            // list yet. The closing offset is measured back to this position, so anything added
            // before this point would move that target.
            int initialStartMacrosSize = macroList.SelectMany(x => x).ToArray().Length;

            // Body block, 29 bytes long. Its length is written into the unmapped block below, so
            // that block must be added directly before this one.
            byte[] moveMouseMacro = new byte[]
            {
                0x20,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                0x9D,
                0xB6,
                0x9F,
                0x9D,
                0xB8,
                0x9F,
                0x9E,
                0xB6,
                0x9E,
                0x9D,
                0x21,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                0xA0,
                0xB6,
                0xA2,
                0xA0,
                0xB8,
                0xA1,
                0xA2,
                0xB6,
                0xA2,
                0xA1,
                0xB6,
                0xA1,
                0xA0
            };

            // The layer-check block is emitted only when some layer is listed as unmapped. With an
            // empty list the program goes straight from the start block to the body.
            if (unmappedMouseList.Count > 0)
            {
                macroList.Add(new byte[]
                {
                    0x96,
                    0x21,
                    0x00,
                    0x00
                });

                // Adds one 12-byte check for each layer index in 0..layerTotal-1 that appears in
                // unmappedMouseList. The byte (byte)i holds the layer number, so indexes outside
                // 0..layerTotal-1 are never emitted.
                for (int i = 0; i < layerTotal; ++i)
                {
                    if (unmappedMouseList.Contains(i))
                    {
                        byte[] layerCheck = new byte[]
                        {
                            0xD0,
                            0x01,
                            (byte)i,
                            0x03,
                            0x00,
                            0x06,
                            0x04,
                            0x00,
                            0x98,
                            0x21,
                            0x01,
                            0x00
                        };
                        macroList.Add(layerCheck);
                    }
                }

                byte[] startMacroOther = new byte[]
                {
                    0xAE,
                    0x21,
                    0x00,
                    0x00,
                    0x00,
                    0x00
                };

                // This 25-byte block ends with the length of moveMouseMacro (29, written as 0x1D,
                // 0x00), which counts the block placed right after it in the list.
                byte[] moveMouseMacroOther = new byte[]
                {
                    0x20,
                    (byte)(controllerIndexBitmask % 256),
                    (byte)(controllerIndexBitmask / 256),
                    0x9D,
                    0xB6,
                    0x9E,
                    0x9D,
                    0x21,
                    (byte)(controllerIndexBitmask % 256),
                    (byte)(controllerIndexBitmask / 256),
                    0xA0,
                    0xB6,
                    0xA1,
                    0xA0,
                    0x96,
                    0x9F,
                    0x00,
                    0x00,
                    0x96,
                    0xA2,
                    0x00,
                    0x00,
                    0x06,
                    (byte)(moveMouseMacro.Length % 256),
                    (byte)(moveMouseMacro.Length / 256)
                };

                // Writes the 25-byte length of the block that follows, little-endian, into the
                // last two bytes of the 0xAE record, giving 0x19, 0x00.
                startMacroOther[startMacroOther.Length - 2] = (byte)(moveMouseMacroOther.Length % 256);
                startMacroOther[startMacroOther.Length - 1] = (byte)(moveMouseMacroOther.Length / 256);

                // The order of adds matters: each length field counts the block that comes right
                // after it. With one unmapped layer, this whole branch adds 4 + 12 + 6 + 25 = 47
                // bytes.
                macroList.Add(startMacroOther);
                macroList.Add(moveMouseMacroOther);
            }

            macroList.Add(moveMouseMacro);

            byte[] horizontalAxisMacro = new byte[]
            {
                0xAE,
                0x9F,
                0x00,
                0x00,
                0x00,
                0x00
            };

            byte[] horizontalAxisCommand = new byte[]
            {
                horizontalAxis,
                0x9F
            };

            // Flattening a one-element list simply gives a two-byte array, so the length written
            // below is always 2.
            byte[] horizontalAxisMacroOther = new List<byte[]> { horizontalAxisCommand }.SelectMany(x => x).ToArray();

            byte[] verticalAxisMacro = new byte[]
            {
                0xAE,
                0xA2,
                0x00,
                0x00,
                0x00,
                0x00
            };

            byte[] verticalAxisCommand = new byte[]
            {
                verticalAxis,
                0xA2
            };

            byte[] verticalAxisMacroOther = new List<byte[]> { verticalAxisCommand }.SelectMany(x => x).ToArray();

            // The 0xAE record's trailing two bytes hold the length of the axis block that follows,
            // so the two are added back to back.
            horizontalAxisMacro[horizontalAxisMacro.Length - 2] = (byte)(horizontalAxisMacroOther.Length % 256);
            horizontalAxisMacro[horizontalAxisMacro.Length - 1] = (byte)(horizontalAxisMacroOther.Length / 256);

            macroList.Add(horizontalAxisMacro);
            macroList.Add(horizontalAxisMacroOther);

            verticalAxisMacro[verticalAxisMacro.Length - 2] = (byte)(verticalAxisMacroOther.Length % 256);
            verticalAxisMacro[verticalAxisMacro.Length - 1] = (byte)(verticalAxisMacroOther.Length / 256);

            macroList.Add(verticalAxisMacro);
            macroList.Add(verticalAxisMacroOther);

            byte[] footerMacro = new byte[]
            {
                0x14,
                0x02,
                0x00
            };

            macroList.Add(footerMacro);

            // The total is taken before the closing three-byte record exists; the +3 below adds
            // that record's own size.
            var allMacroSize = XBUtils.GetListRangeElementsTotalSize(ref macroList, 0, macroList.Count);

            // A negative offset from the end of the closing record back to the end of the start
            // block. For example, if the list totals 64 bytes with a 16-byte start, the offset is
            // 16 - 67 = -51, written as 0xCD, 0xFF.
            var currentMacroSize = initialStartMacrosSize - (allMacroSize + 3);

            // Keeps the low 16 bits of the two's-complement value, so a negative offset is stored
            // as its 16-bit pattern, low byte first.
            byte lowerByte = (byte)(currentMacroSize & 0xFF);
            byte upperByte = (byte)((currentMacroSize >> 8) & 0xFF);
            byte[] commandMacro = new byte[]
            {
                0x06,
                lowerByte,
                upperByte
            };

            macroList.Add(commandMacro);

            return macroList.SelectMany(x => x).ToArray();
        }

         /// <summary>
         /// Same layout as the stick emitter, but for a single wheel direction. srcCommand is
         /// placed before each controller bitmask field and dstCommand in the final two-byte block.
         /// The start block here is 8 bytes and the body 13 bytes.
         /// </summary>
         private static byte[] MouseScrollToVirtualMouseScroll(ushort controllerIndexBitmask, int layerTotal, ICollection<int> unmappedMouseList, byte srcCommand, byte dstCommand)
        {
            var macroList = new List<byte[]>();

            byte[] startMacro = new byte[]
            {
                srcCommand,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                0x9E,
                0x96,
                0x9F,
                0x00,
                0x00
            };

            macroList.Add(startMacro);

            // Equals the 8-byte start block. The closing offset is measured back to this position.
            int initialStartMacrosSize = macroList.SelectMany(x => x).ToArray().Length;

            byte[] moveMouseMacro = new byte[]
            {
                srcCommand,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                0x9D,
                0xB6,
                0x9F,
                0x9D,
                0xB8,
                0x9F,
                0x9E,
                0xB6,
                0x9E,
                0x9D
            };

            // Only added when some layer is listed as unmapped. It uses the same 4-byte header and
            // 12-byte per-layer checks as the stick emitter.
            if (unmappedMouseList.Count > 0)
            {
                macroList.Add(new byte[]
                {
                    0x96,
                    0x21,
                    0x00,
                    0x00
                });

                for (int i = 0; i < layerTotal; ++i)
                {
                    if (unmappedMouseList.Contains(i))
                    {
                        byte[] layerCheck = new byte[]
                        {
                            0xD0,
                            0x01,
                            (byte)i,
                            0x03,
                            0x00,
                            0x06,
                            0x04,
                            0x00,
                            0x98,
                            0x21,
                            0x01,
                            0x00
                        };
                        macroList.Add(layerCheck);
                    }
                }

                byte[] startMacroOther = new byte[]
                {
                    0xAE,
                    0x21,
                    0x00,
                    0x00,
                    0x00,
                    0x00
                };

                // This 14-byte block ends with moveMouseMacro's length (13, written as 0x0D,
                // 0x00), so moveMouseMacro has to follow it directly in the list.
                byte[] moveMouseMacroOther = new byte[]
                {
                    srcCommand,
                    (byte)(controllerIndexBitmask % 256),
                    (byte)(controllerIndexBitmask / 256),
                    0x9D,
                    0xB6,
                    0x9E,
                    0x9D,
                    0x96,
                    0x9F,
                    0x00,
                    0x00,
                    0x06,
                    (byte)(moveMouseMacro.Length % 256),
                    (byte)(moveMouseMacro.Length / 256)
                };

                // Gives the 0xAE record the 14-byte length of the block after it, written as 0x0E,
                // 0x00.
                startMacroOther[startMacroOther.Length - 2] = (byte)(moveMouseMacroOther.Length % 256);
                startMacroOther[startMacroOther.Length - 1] = (byte)(moveMouseMacroOther.Length / 256);


                macroList.Add(startMacroOther);
                macroList.Add(moveMouseMacroOther);
            }

            macroList.Add(moveMouseMacro);

            byte[] sourceCommandMacro;
            // Picks between two 8-byte preludes that differ only in their first byte. Destinations
            // 0x48 and 0x47 get one form, and every other dstCommand gets the other.
            if (dstCommand == 0x48 || dstCommand == 0x47)
            {
                sourceCommandMacro = new byte[]
                {
                    0xC3,
                    0x9F,
                    0x04,
                    0x00,
                    0x96,
                    0x9F,
                    0x00,
                    0x00,
                };

            }
            else
            {
                sourceCommandMacro = new byte[]
                {
                    0xC4,
                    0x9F,
                    0x04,
                    0x00,
                    0x96,
                    0x9F,
                    0x00,
                    0x00,
                };
            }


            byte[] commandMacro = new byte[]
            {
                0xBF,
                0x9F,
                0xAE,
                0x9F,
                0x00,
                0x00,
                0x00,
                0x00
            };

            byte[] destinationCommandMacro = new byte[]
            {
                dstCommand,
                0x9F
            };

            // Always a two-byte array, so the length patched into commandMacro below is 2.
            byte[] commandMacroOther = new List<byte[]> { destinationCommandMacro }.SelectMany(x => x).ToArray();

            commandMacro[commandMacro.Length - 2] = (byte)(commandMacroOther.Length % 256);
            commandMacro[commandMacro.Length - 1] = (byte)(commandMacroOther.Length / 256);

            // The order sets the byte positions: prelude, then the 0xAE record, then the two-byte
            // block whose length that record carries.
            macroList.Add(sourceCommandMacro);
            macroList.Add(commandMacro);
            macroList.Add(commandMacroOther);

            byte[] footerMacro = new byte[]
            {
                0x14,
                0x02,
                0x00
            };

            macroList.Add(footerMacro);

            // Measured without the closing record, which is why 3 is added next.
            var allMacroSize = XBUtils.GetListRangeElementsTotalSize(ref macroList, 0, macroList.Count);

            // With an empty unmapped list the total before the closing record is 8 + 13 + 8 + 8 +
            // 2 + 3 = 42 bytes, so the offset is 8 - 45 = -37, written as 0xDB, 0xFF.
            var currentMacroSize = initialStartMacrosSize - (allMacroSize + 3);

            byte lowerByte = (byte)(currentMacroSize  & 0xFF);
            byte upperByte = (byte)((currentMacroSize  >> 8) & 0xFF);
            byte[] moveToMacro = new byte[]
            {
                0x06,
                lowerByte,
                upperByte
            };

            macroList.Add(moveToMacro);

            return macroList.SelectMany(x => x).ToArray();
        }


        /// <summary>
        /// Forwards the wheel of the controller's mouse to the virtual mouse wheel: one looping
        /// macro per wheel direction, built by the emitter above, skipping the layers whose remap
        /// table unmaps the wheel (bits 9 to 12 of the mouse's unmapped buttons).
        /// </summary>
        private static bool MouseScrollToVirtualMouseScroll(byte controllerIndex, ref JALRALIA_KERNEL_REMAP[,] remapStorage,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, ConfigDataAnalyzer configDataAnalyzer, ref uint macroCounter,
            ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            // Bitmask of the controller's own slot, passed to the emitter for its two-byte
            // controller fields. For example, controllerIndex 2 gives 4.
            const ushort wheelButtons = 0x1E00;
            ushort controllerIndexBitmask = (ushort)(1 << controllerIndex);
            int layerTotal = configDataAnalyzer.LayerTotal;
            var unmappedWheelLayers = new List<int>();
            // Gathers the layers whose mouse remap entry has any wheel bit set. The emitter then
            // adds a check block for each of them.
            for (int layer = 0; layer < layerTotal; layer++)
            {
                if ((remapStorage[controllerIndex, layer].Mouse.UnmappedButtons & wheelButtons) != 0)
                    unmappedWheelLayers.Add(layer);
            }

            // Vertical-wheel deltas feed the up and down destinations, and horizontal-wheel deltas
            // feed right and left. One program is built per entry, in this order.
            var directions = new[]
            {
                (Source: REWASD_MACRO_COMMAND.m_get_wheel_y_delta, Destination: REWASD_MACRO_COMMAND.m_wheel_up),
                (Source: REWASD_MACRO_COMMAND.m_get_wheel_y_delta, Destination: REWASD_MACRO_COMMAND.m_wheel_down),
                (Source: REWASD_MACRO_COMMAND.m_get_wheel_x_delta, Destination: REWASD_MACRO_COMMAND.m_wheel_right),
                (Source: REWASD_MACRO_COMMAND.m_get_wheel_x_delta, Destination: REWASD_MACRO_COMMAND.m_wheel_left),
            };
            foreach (var direction in directions)
            {
                byte[] macro = MouseScrollToVirtualMouseScroll(controllerIndexBitmask, layerTotal, unmappedWheelLayers,
                    (byte)direction.Source, (byte)direction.Destination);
                // A one-byte zero array is passed as the release sequence for each registered
                // program.
                byte[] release = new byte[1];
                // Registers the program in the profile and slot list and advances the ref
                // counters. A refusal stops the loop, and the programs already added for earlier
                // directions stay registered.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref macro, ref release, ref slotMacroList,
                        ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 0xCA, 0, 0, 0, true, "skip"))
                {
                    Tracer.TraceWrite("MouseScrollToVirtualMouseScroll: TotalMacroSizeError!", false);
                    return false;
                }
            }

            return true;
        }
    }
}
