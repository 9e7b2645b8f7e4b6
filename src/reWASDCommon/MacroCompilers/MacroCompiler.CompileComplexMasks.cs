/*
 * Compiles masks that have two to four conditions into macros for one layer and adds them to the
 * controller profile. Each condition is turned into virtual global buttons through the shared
 * VirtualGlobalButtons allocator. Those buttons fill a four-entry element index buffer and a trace
 * string. A probe pass then finds which activator kinds compile. The jump-to-layer, main
 * activator, start activator, release activator and zero-rumble macros are added in that fixed
 * order. The profile, macro list, counters and feature flags belong to the caller and are changed
 * in place, and the method returns false at the first failing add.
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
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// The layer byte passed on everywhere is modeIndex + 1, and the traces call layer 0 Main,
        /// so a modeIndex of -1 selects the main layer. Every ref argument is updated as macros are
        /// added, so on a false return the caller keeps all macros added before the failing one.
        /// </summary>
        private static bool CompileComplexMasks(ref ControllerProfileInfoCollection[] controllerInfos,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, ConfigData configData,
            ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons,
            MaskItemCollection maskItemCollection, ConfigDataAnalyzer configDataAnalyzer,
            ref uint macroCounter, int modeIndex, ref bool needMacroFeature, ref bool needRapidFireFeature,
            ref bool needAdvancedMappingFeature, ref bool needRadialMenuFeature, ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist,
            LicenseData licenseData, ref MacroInfo macroInfo, string traceWriteTag)
        {
            // Used only by CompileZeroRumble and CompileJumpToLayer below.
            int layersCount = configData.LayersCount;
            // Worked out once for the whole call. It drives the condition remapping in the loop
            // and is also passed to the activator compiles.
            bool joyconPair = IsJoyconPair(ref controllerInfos);
            // With modeIndex -1 the layer is 0 and the settings come from AdditionalData[0]; with
            // modeIndex 1 they come from GetShiftVirtualSticks(2). CompileStartActivator and
            // CompileReleaseActivator take this by ref, so they can replace it for every later
            // compile in this call.
            var virtualDeviceSettings = modeIndex + 1 > 0
            ? configData.GetShiftVirtualSticks(modeIndex + 1)
            : configData.AdditionalData[0].VirtualDeviceSettings;

            // Holds the bitmask wrapper of each mask compiled so far. Before compiling, a mask is
            // checked against this list and skipped if its wrapper is already here, so each
            // distinct wrapper yields macros at most once per call.
            var maskItemBitMaskWrapperList = new List<MaskItemBitMaskWrapper>();
            // Passed unchanged as the adaptiveTriggerCompile argument of every compile. It is
            // separate from the per-mask flag set further down from the controller types.
            bool adaptiveTriggerCompile = false;
            // The passes run with count 4, then 3, then 2. All four-condition masks get their
            // macros, and so their macro numbers, before any three-condition mask, and so on down.
            // A mask with one condition, or with more than four, is never reached.
            for (var count = 4; count > 1; count--)
            {
                // The Where runs again on each pass and keeps only masks whose condition count
                // equals the current count and that have an XBBinding. The > 1 test adds nothing
                // while count is at least 2.
                foreach (var maskItem in maskItemCollection.Where(x => x.MaskConditions.RelevantItemsCount == count && x.MaskConditions.RelevantItemsCount > 1 && x.XBBinding != null))
                {
                    // A mask with invalid conditions is skipped and its wrapper is not recorded,
                    // so another mask with an equal wrapper can still be compiled.
                    if (!maskItem.IsMaskConditionsValid)
                    {
                        continue;
                    }

                    // The bitmask is recalculated before the wrapper is read. This makes the
                    // duplicate test below compare the mask's current conditions and not an older
                    // bitmask.
                    maskItem.MaskConditions.RecalculateBitMask();
                    MaskItemBitMaskWrapper mainMaskItemBitMaskWrapper2 = maskItem.MaskConditions.MaskItemBitMaskWrapper;
                    // Only the first mask whose wrapper matches under Equals(..., false) is
                    // compiled. Later masks with an equal wrapper are passed over.
                    if (!maskItemBitMaskWrapperList.Exists(x => x.Equals(mainMaskItemBitMaskWrapper2, false)))
                    {
                        // The order of this list sets conditionIndex for every condition below.
                        // That index points into the type list, the index list and both four-entry
                        // buffers.
                        List<MaskItemConditionCompiler> maskItemConditions =
                            new MaskItemConditionCompilerCollection(maskItem.MaskConditions)
                                .GetRelevantItemsCollection().ToList();
                        // Fills the type and index lists so they run in parallel with
                        // maskItemConditions, one entry per condition. The Joy-Con step in the
                        // loop below can overwrite single entries in place.
                        GetMaskItemConditionsControllerIndexList(ref controllerInfos, ref maskItemConditions,
                            out var maskItemControllerTypeList, out var maskItemControllerIndexList, true, false);
                        // If this check fails, nothing is compiled for the mask and its wrapper is
                        // not added to the list.
                        if (XBUtils.IsMaskItemConditionsValid(maskItemConditions, maskItemControllerTypeList,
                                maskItemControllerIndexList))
                        {
                            XBBinding mainBinding = maskItem.XBBinding;
                            // The feature flags are only ever raised here, never cleared. A turbo
                            // flag and a toggle flag both raise needRapidFireFeature. The test is
                            // skipped once the flag is already set or turbo is unlocked.
                            if (!licenseData.IsTurboFeatureUnlocked && !needRapidFireFeature)
                            {
                                if (mainBinding.IsAnyCompilerTurboFlagPresent)
                                {
                                    needRapidFireFeature = true;
                                }

                                if (mainBinding.IsAnyCompilerToggleFlagPresent)
                                {
                                    needRapidFireFeature = true;
                                }
                            }
                            // Raised only while the macro feature is locked and some macro
                            // sequence on the binding needs a licence.
                            if (mainBinding.IsAnyMacroSequenceNeedLicence && !licenseData.IsMacroFeatureUnlocked)
                            {
                                needMacroFeature = true;
                            }
                            // One entry per condition, indexed by conditionIndex. Entries past the condition
                            // count stay 0.
                            ushort[] maskItemControllerGlobalElementIndexBuffer = new ushort[4];
                            // Passed to every add call beside the element buffer.
                            // AddCustomMacrosToList takes its entries one by one, each paired with
                            // the element entry at the same position.
                            ushort[] maskItemControllerJumpToLayerGlobalElementIndexBuffer = new ushort[4];
                            // Checked once per mask. It decides whether every condition of this
                            // mask gets the 0x8000 bit in the element buffer.
                            bool maskItemConditionZoneOrDirection = maskItem.MaskConditions.IsZoneOrDirectionsPresent();
                            // Advanced once at the end of each condition, after all uses of the
                            // lists and buffers for that condition.
                            int conditionIndex = 0;
                            // Builds the source part of the trace text. The loop compares it with
                            // this exact prefix to tell whether the current condition is the first
                            // one.
                            string str2 = "Source    -> ";
                            foreach (var maskCondition in maskItemConditions)
                            {
                                // For a Joy-Con pair, a condition whose button is not on the half
                                // the first gamepad reports is moved to controller index value 2.
                                // Its type is then taken from the first gamepad of
                                // controllerInfos[1].
                                if (joyconPair)
                                {
                                    // Takes the type of the first gamepad on controllerInfos[0].
                                    // If there is none, FirstOrDefault gives the enum's default
                                    // value, which matches neither Joy-Con case, so nothing is
                                    // moved.
                                    var firstOrDefault = controllerInfos[0].ControllerProfileInfos
                                        .Where(controllerProfileInfos =>
                                            controllerProfileInfos.ControllerType.IsGamepad())
                                        .Select(controllerProfileInfos => controllerProfileInfos.ControllerType)
                                        .FirstOrDefault();
                                    // For example, when the first pad is a left Joy-Con and the
                                    // condition's button is not on the left half, the condition
                                    // moves to the second device. The same holds with the sides
                                    // swapped.
                                    if ((firstOrDefault == ControllerTypeEnum.NintendoSwitchJoyConL &&
                                            !maskCondition.GamepadButton.IsJoyConLeftContainsButton()) || 
                                        (firstOrDefault == ControllerTypeEnum.NintendoSwitchJoyConR &&
                                            !maskCondition.GamepadButton.IsJoyConRightContainsButton()))
                                    {
                                        // The value 2 has only bit 1 set, so the trace below
                                        // prints this condition's index as "1".
                                        maskItemControllerIndexList[conditionIndex] = 2;
                                        maskItemControllerTypeList[conditionIndex] = controllerInfos[1]
                                            .ControllerProfileInfos
                                            .Where(controllerProfileInfos =>
                                                controllerProfileInfos.ControllerType.IsGamepad())
                                            .Select(controllerProfileInfos => controllerProfileInfos.ControllerType)
                                            .FirstOrDefault();
                                    }
                                }

                                // Adds " + " before every condition except the first. Two
                                // conditions give "Source    -> Gamepad [...] + Peripheral [...]".
                                if (str2 != "Source    -> ")
                                {
                                    str2 += " + ";
                                }

                                // "All" is kept when the controller index value is 0 or 32767.
                                string text2 = "All";

                                // Otherwise each set bit from 0 to 14 is listed by its position,
                                // separated by spaces. The value 5 prints as "0 2", and the value
                                // 2 prints as "1".
                                if (maskItemControllerIndexList[conditionIndex] != 0 && maskItemControllerIndexList[conditionIndex] != 32767)
                                {
                                    text2 = "";
                                    for (int index = 0;
                                         index < 15;
                                         ++index)
                                    {
                                        if (Convert.ToBoolean(maskItemControllerIndexList[conditionIndex] & (1 << index)))
                                        {
                                            if (!string.IsNullOrEmpty(text2))
                                            {
                                                text2 += " ";
                                            }

                                            text2 += index;
                                        }
                                    }
                                }

                                // Both stay null unless the condition's family is a gamepad or a
                                // keyboard or mouse. The gamepad and keyboard/mouse branches each
                                // set both.
                                VirtualGlobalButton virtualGlobalButtonCurrent = null;
                    VirtualGlobalButton virtualGlobalButtonCurrentJumpToLayerExecuted = null;

                    if (maskCondition.ControllerFamily.IsGamepad())
                    {
                        // A physical trackpad-1 direction on a controller with a Sony touchpad, or
                        // on an engine controller with a touchpad, is treated as a button here. It
                        // never takes the analog path.
                        bool isGamepadTrackPad1DirBehavesAsRightStick =
                            (maskItemControllerTypeList[conditionIndex].IsGamepadWithSonyTouchpad() ||
                             maskItemControllerTypeList[conditionIndex].IsEngineControllerWithTouchpad()) &&
                            maskCondition.ControllerButton.IsGamepad &&
                            maskCondition.GamepadButton.IsPhysicalTrackPad1Direction();

                        // Whether the analog enum is valid depends on the gamepad button and on
                        // tilt mode.
                        bool isVirtualGlobalAnalogEnumValid
                            = IsVirtualGlobalAnalogEnumValid(maskCondition.GamepadButton, maskCondition.IsTiltMode);

                        // Trackpad taps, like the trackpad directions above, are forced onto the
                        // digital path.
                        if (isGamepadTrackPad1DirBehavesAsRightStick ||
                            maskCondition.GamepadButton.IsAnyPhysicalTrackPadTap())
                        {
                            isVirtualGlobalAnalogEnumValid = false;
                        }

                        // The analog path passes the layer byte modeIndex + 1 as it is. The
                        // digital path passes GetMappingsLayer of that byte and keys the lookup by
                        // the gamepad button. Both pass true as the last argument.
                        virtualGlobalButtonCurrent = isVirtualGlobalAnalogEnumValid
                                    ? new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                                (ushort)maskItemControllerIndexList[conditionIndex],
                                                GetVirtualGlobalAnalogEnum(maskCondition.GamepadButton, maskCondition.IsTiltMode),
                                                (byte)(modeIndex + 1), true))
                                    : new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                                (ushort)maskItemControllerIndexList[conditionIndex],
                                                new AssociatedControllerButtonCompiler(maskCondition.GamepadButton), GetMappingsLayer((byte)(modeIndex + 1)), true));

                        // In the analog case the jump-to-layer button is the same object as the
                        // current one. Otherwise a second lookup for the same button uses layer
                        // byte 150 and false as the last argument.
                        virtualGlobalButtonCurrentJumpToLayerExecuted = isVirtualGlobalAnalogEnumValid
                            ? virtualGlobalButtonCurrent
                            : new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(
                                ref currentVirtualGlobalButtonIndex, (ushort)maskItemControllerIndexList[conditionIndex],
                                new AssociatedControllerButtonCompiler(maskCondition.GamepadButton),
                                (byte)150, false));

                        // Appends "Gamepad [letter indices: description]" using the condition's
                        // controller type, which may have been remapped above.
                        str2 += $"Gamepad [{maskItemControllerTypeList[conditionIndex].GetLetter()} {text2}: {GetGamepadButtonDescriptionForTrace(maskCondition.GamepadButton, maskItemControllerTypeList[conditionIndex], maskCondition.IsTiltMode)}]";
                    }
                    else if (maskCondition.ControllerFamily.IsKeyboardOrMouse())
                    {
                        // Keyboard and mouse conditions are looked up by KeyScanCode. They use the
                        // same layer arguments as the digital gamepad path.
                        virtualGlobalButtonCurrent = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(
                                ref currentVirtualGlobalButtonIndex, (ushort)maskItemControllerIndexList[conditionIndex],
                                new AssociatedControllerButtonCompiler(maskCondition.KeyScanCode),
                                GetMappingsLayer((byte)(modeIndex + 1)), true));
                                    
                        // This is the second lookup for the same key, made with layer byte 150 and
                        // false as the last argument, as in the digital gamepad case.
                        virtualGlobalButtonCurrentJumpToLayerExecuted = new VirtualGlobalButton(
                            virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                (ushort)maskItemControllerIndexList[conditionIndex],
                                new AssociatedControllerButtonCompiler(maskCondition.KeyScanCode),
                                     (byte)150, false));

                        // Mouse buttons trace their service button number and keys trace their
                        // scan code index. Either prints as at least two hex digits, so an index
                        // of 5 shows as 0x05.
                        int index = maskCondition.KeyScanCode.IsMouse
                            ? (ushort)KeyScanCodeV2.GetMouseServiceButton(maskCondition.KeyScanCode)
                            : KeyScanCodeV2.GetIndex(maskCondition.KeyScanCode);
                        str2 +=
                            $"Peripheral [{maskItemControllerTypeList[conditionIndex].GetLetter()} {text2}: " +
                            $"0x{index:X2} - {maskCondition.KeyScanCode.Description}]";
                    }

                    // The stored value is the button index plus one, so a button at index 0 is
                    // stored as 1 and never looks like an empty entry. For example, index 6 is
                    // stored as 7, or as 0x8007 when the 0x8000 bit is set below.
                    maskItemControllerGlobalElementIndexBuffer[conditionIndex] = (ushort)
                        (virtualGlobalButtonCurrent.GetVirtualGlobalButtonIndex() + 1);
                    if (!maskItemConditionZoneOrDirection)
                    {
                        // Set on every condition of a mask that has no zone or direction
                        // condition. Masks that have one keep the plain index + 1.
                        maskItemControllerGlobalElementIndexBuffer[conditionIndex] |= 0x8000;
                    }

                    // Stores the jump-to-layer button on the condition, or the current one when it
                    // is null. The compile calls below receive the conditions by ref and can read
                    // it from there.
                    maskCondition.VirtualGlobalButton.SetVirtualGlobalButton(virtualGlobalButtonCurrentJumpToLayerExecuted ?? virtualGlobalButtonCurrent);


                    // Four lookups keyed by ControllerButton use layer bytes 110 to 113, and a
                    // fifth uses the mapping-lock layer. Each result is stored on the condition
                    // only when it is valid and global digital. Each lookup passes
                    // currentVirtualGlobalButtonIndex by ref, so these calls reach the allocator
                    // in this order.
                    VirtualGlobalButton jumpToLayerExecutedVirtualGlobalDigitalButton = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, (ushort)maskItemControllerIndexList[conditionIndex], new AssociatedControllerButtonCompiler(maskCondition.ControllerButton), (byte)110, true));
                    if (jumpToLayerExecutedVirtualGlobalDigitalButton.IsValid() && jumpToLayerExecutedVirtualGlobalDigitalButton.IsGlobalDigital)
                    {
                        maskCondition.VirtualGlobalButton.SetJumpToLayerExecutedVirtualGlobalDigitalButton(jumpToLayerExecutedVirtualGlobalDigitalButton.VirtualGlobalDigitalButton);
                    }

                    // Same lookup as above with layer byte 111; it is stored through the
                    // double-activator setter.
                    VirtualGlobalButton jumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, (ushort)maskItemControllerIndexList[conditionIndex], new AssociatedControllerButtonCompiler(maskCondition.ControllerButton), (byte)111, true));
                    if (jumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton.IsValid() && jumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton.IsGlobalDigital)
                    {
                        maskCondition.VirtualGlobalButton.SetJumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton(jumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton.VirtualGlobalDigitalButton);
                    }

                    // Same lookup with layer byte 112; it is stored through the triple-activator
                    // setter.
                    VirtualGlobalButton jumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, (ushort)maskItemControllerIndexList[conditionIndex], new AssociatedControllerButtonCompiler(maskCondition.ControllerButton), (byte)112, true));
                    if (jumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton.IsValid() && jumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton.IsGlobalDigital)
                    {
                        maskCondition.VirtualGlobalButton.SetJumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton(jumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton.VirtualGlobalDigitalButton);
                    }

                    // Same lookup with layer byte 113; it is stored through the
                    // single-toggle-activator setter.
                    VirtualGlobalButton jumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, (ushort)maskItemControllerIndexList[conditionIndex], new AssociatedControllerButtonCompiler(maskCondition.ControllerButton), (byte)113, true));
                    if (jumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton.IsValid() && jumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton.IsGlobalDigital)
                    {
                        maskCondition.VirtualGlobalButton.SetJumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton(jumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton.VirtualGlobalDigitalButton);
                    }

                    // The layer comes from GetMappingsLockLayer(modeIndex + 1) and not from a
                    // fixed byte. The result is stored as the mapping-lock button under the same
                    // valid and global digital test.
                    VirtualGlobalButton virtualGlobalButtonMappingLockJoystick = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, (ushort)maskItemControllerIndexList[conditionIndex], new AssociatedControllerButtonCompiler(maskCondition.ControllerButton), GetMappingsLockLayer((byte)(modeIndex + 1)), true));
                    if (virtualGlobalButtonMappingLockJoystick.IsValid() && virtualGlobalButtonMappingLockJoystick.IsGlobalDigital)
                    {
                        maskCondition.VirtualGlobalButton.SetMappingLockVirtualGlobalDigitalButton(virtualGlobalButtonMappingLockJoystick.VirtualGlobalDigitalButton);
                    }

                                // conditionIndex must stay in step with the conditions. It indexes the type
                                // and index lists and the four-entry buffers.
                                conditionIndex++;
                            }


                            // Two spaces separate the source list from whatever the compile calls
                            // append after traceWriteMask + str2.
                            str2 += "  ";
                            // If no sub-config is found below, the compiles get these objects with
                            // their default values.
                            KeyboardData keyboardData = new KeyboardData();

                            MouseData mouseData = new MouseData();

                            // Repeat rate and mouse settings come only from the first condition's
                            // family and family index. A mask of a gamepad button then a key reads
                            // the gamepad sub-config.
                            if (maskItemConditions.Count > 0)
                            {
                                var controllerFamily = maskItemConditions[0].ControllerFamily;
                                var controllerFamilyIndex = maskItemConditions[0].ControllerFamilyIndex;
                                MainXBBindingCollection mainXBBindingCollection = null;
                                // Any family other than these three leaves the collection null, so
                                // the defaults stay.
                                switch (controllerFamily)
                                {
                                    case ControllerFamily.Gamepad:
                                        if (configData.IsSubConfigGamepadExist(controllerFamilyIndex))
                                        {
                                            // The ?. covers a null result from
                                            // FindSubConfigGamepad even after the existence check
                                            // passes.
                                            mainXBBindingCollection = configData
                                                .FindSubConfigGamepad(controllerFamilyIndex, false)
                                                ?.MainXBBindingCollection;
                                        }
                                        break;
                                    case ControllerFamily.Keyboard:
                                        if (configData.IsSubConfigKeyboardExist(controllerFamilyIndex))
                                        {
                                            mainXBBindingCollection = configData
                                                .FindSubConfigKeyboard(controllerFamilyIndex, false)
                                                ?.MainXBBindingCollection;
                                        }
                                        break;
                                    case ControllerFamily.Mouse:
                                        if (configData.IsSubConfigMouseExist(controllerFamilyIndex))
                                        {
                                            mainXBBindingCollection = configData
                                                .FindSubConfigMouse(controllerFamilyIndex, false)
                                                ?.MainXBBindingCollection;
                                        }
                                        break;
                                }

                                // Copies the keyboard repeat rate and value and the four mouse
                                // settings into the data objects that every activator compile
                                // receives.
                                if (mainXBBindingCollection != null)
                                {
                                    keyboardData.VirtualKeyboardRepeatRate =
                                        mainXBBindingCollection.VirtualKeyboardRepeatRate;

                                    keyboardData.VirtualKeyboardRepeatValueInMs =
                                        mainXBBindingCollection.VirtualKeyboardRepeatValue;

                                    mouseData.MouseSensitivity = mainXBBindingCollection.MouseSensitivity;
                                    mouseData.MouseDeflection = mainXBBindingCollection.MouseDeflection;
                                    mouseData.MouseAcceleration = mainXBBindingCollection.MouseAcceleration;
                                    mouseData.WheelDeflection = mainXBBindingCollection.WheelDeflection;
                                }
                            }
                            // Set per mask from the condition controller types. It is passed to
                            // every compile of this mask.
                            bool maskItemConditionAdaptiveTriggerCompile = false;
                            // A modeIndex of 0 gives "[Shift 1]" and a modeIndex of -1 gives
                            // "[Main   ]". The compiles receive this label only in the second,
                            // traced pass.
                            string traceWriteMask = modeIndex + 1 != 0
                                        ? $"    Activator  [masks]                [Shift {modeIndex + 1}]  "
                                        : "    Activator  [masks]                [Main   ]  ";

                            // Built once per mask for the layer modeIndex + 1 and passed to the
                            // activator compiles.
                            MaxDeflectionData maxDeflectionData = MaskGenerateMaxDeflections(configData, (byte)(modeIndex + 1));

                            // Turned on when the controller type of any condition passes
                            // IsXboxEliteOrOne.
                            if (maskItemControllerTypeList.Any(x => x.IsXboxEliteOrOne()))
                            {
                                maskItemConditionAdaptiveTriggerCompile = true;
                            }
 
                            // These flags, together with the rumble flag further down, record
                            // which macro kinds the probe compiled. They decide both which macros
                            // are added and the bit-16 flags between them.
                            bool needCompileActivator = false;
                            bool needCompileActivatorJoyconDetected = false;
                            bool needCompileRelease = false;

                            // Probe pass: each activator kind is compiled with empty trace
                            // strings. It counts only if it produces press bytes while
                            // macroCounter is under 2048 at probe time. Each kind that passes is
                            // compiled again further down with trace text and then added.
                            if (mainBinding.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer)
                            {
                                // The main activator needs both
                                // IsFirstFourActivatorVirtualMappingPresentSkipJumpToLayer and a
                                // successful CompileActivators. CompileActivators takes
                                // virtualDeviceSettings by value, while the start and release
                                // compiles take it by ref.
                                if (mainBinding.IsFirstFourActivatorVirtualMappingPresentSkipJumpToLayer && 
                                    mainBinding.MacroCompilerButtonBinding.CompileActivators(ref controllerProfile,
                                        ref maskItemConditions, ref maskItemControllerTypeList,
                                        ref maskItemControllerIndexList,
                                        false,
                                        maskItemConditionAdaptiveTriggerCompile, joyconPair, ref isCheatsExist,
                                        licenseData, mouseData, keyboardData, maxDeflectionData, virtualDeviceSettings,
                                        ref needMacroFeature, ref needRapidFireFeature,
                                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, false,
                                        configDataAnalyzer.Performance, true, false,
                                        adaptiveTriggerCompile,
                                        (byte)(modeIndex + 1), "", "") &&
                                    mainBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull &&
                                    macroCounter < 2048u)
                                {
                                    needCompileActivator = true;
                                }

                                // The start activator probe sets
                                // needCompileActivatorJoyconDetected and is checked on its own,
                                // whatever the main activator probe gave.
                                if (mainBinding.IsStartActivatorVirtualMappingPresentSkipJumpToLayer &&
                                    mainBinding.MacroCompilerButtonBinding.CompileStartActivator(ref controllerProfile, false,
                                        ref maskItemConditions, ref maskItemControllerTypeList,
                                        ref maskItemControllerIndexList,
                                        false,
                                        maskItemConditionAdaptiveTriggerCompile, joyconPair, ref isCheatsExist,
                                        licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings,
                                        ref needMacroFeature, ref needRapidFireFeature,
                                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, false,
                                        configDataAnalyzer.Performance, true, false,
                                        adaptiveTriggerCompile,
                                        (byte)(modeIndex + 1), "", "") &&
                                    mainBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull &&
                                    macroCounter < 2048u)
                                {
                                    needCompileActivatorJoyconDetected = true;
                                }

                                // The release activator probe is likewise independent of the two
                                // probes above.
                                if (mainBinding.IsReleaseActivatorVirtualMappingPresentSkipJumpToLayer &&
                                    mainBinding.MacroCompilerButtonBinding.CompileReleaseActivator(ref controllerProfile, false,
                                        ref maskItemConditions, ref maskItemControllerTypeList,
                                        ref maskItemControllerIndexList,
                                        false,
                                        maskItemConditionAdaptiveTriggerCompile, joyconPair, ref isCheatsExist,
                                        licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings,
                                        ref needMacroFeature, ref needRapidFireFeature,
                                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, false,
                                        configDataAnalyzer.Performance, true, false,
                                        adaptiveTriggerCompile,
                                        (byte)(modeIndex + 1), "", "") &&
                                    mainBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull &&
                                    macroCounter < 2048u)
                                {
                                    needCompileRelease = true;
                                }
                            }

                            bool needCompileComplexMaskRumble = false;
                            // The zero-rumble probe runs only when SingleActivator.IsRumble. It
                            // sits outside the block above, so it runs even when no other
                            // activator mapping is present.
                            if (mainBinding.SingleActivator.IsRumble &&
                                mainBinding.MacroCompilerButtonBinding.CompileZeroRumble(layersCount, ref controllerProfile,
                                    ref maskItemConditions, ref maskItemControllerTypeList,
                                    ref maskItemControllerIndexList,
                                    maskItemConditionAdaptiveTriggerCompile, virtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature,
                                    ref needAdvancedMappingFeature, ref needRadialMenuFeature, licenseData, configDataAnalyzer.Performance, 
                                    licenseData.IsTurboFeatureUnlocked, licenseData.IsToggleFeatureUnlocked,
                                    adaptiveTriggerCompile,
                                    (byte)(modeIndex + 1), "", "") &&
                                mainBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull &&
                                macroCounter < 2048u)
                            {
                                needCompileComplexMaskRumble = true;
                            }

                            // True when any probe found a macro to add after the jump-to-layer
                            // macro.
                            bool activatorsCompiled = needCompileActivator || needCompileActivatorJoyconDetected || needCompileRelease || needCompileComplexMaskRumble;
                            // The jump-to-layer macro is compiled and added before any activator
                            // macro. Its counter check comes after the compile, so reaching 2048
                            // ends the whole call with false rather than skipping this mask.
                            if (mainBinding.IsAnyActivatorJumpToLayerPresent &&
                                mainBinding.MacroCompilerButtonBinding.CompileJumpToLayer(layersCount, ref controllerProfile,
                                    ref maskItemConditions, ref maskItemControllerTypeList,
                                    ref maskItemControllerIndexList, maskItemConditionAdaptiveTriggerCompile, licenseData, virtualDeviceSettings,
                                    ref needMacroFeature, ref needRapidFireFeature,
                                    ref needAdvancedMappingFeature, ref needRadialMenuFeature, configDataAnalyzer.Performance, true, false,
                                    adaptiveTriggerCompile,
                                    (byte)(modeIndex + 1), "", "") &&
                                mainBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull)
                            {
                                if (macroCounter < 2048u)
                                {
                                    // Bit 16 is set exactly when the probe found another macro to
                                    // add for this mask after this one. The activator sets it when
                                    // a start, release or rumble macro follows, the start
                                    // activator when a release or rumble macro follows, and the
                                    // release activator when a rumble macro follows. The rumble
                                    // macro, added last, never sets it.
                                    byte rapidFireFlag = 0;
                                    if (activatorsCompiled)
                                    {
                                        rapidFireFlag |= 16;
                                    }

                                    // Passes "skip" as its trace text and 0 as its feature flags,
                                    // where the activator adds below pass the mask trace and the
                                    // binding's flags.
                                    if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex + 1,
                                            ref mainBinding, ref slotMacroList, ref currentMacroIndex,
                                            ref totalMacroSizeError,
                                            maskItemControllerGlobalElementIndexBuffer, maskItemControllerJumpToLayerGlobalElementIndexBuffer,
                                            202,
                                            (byte)(reWASDCommon.Infrastructure.Constants.ShortcutPressTimeInMs / 10),
                                            rapidFireFlag, 0,
                                            false, true, false, false, false,
                                            "skip"))
                                    {
                                        Tracer.TraceWrite("CompileComplexMasks: TotalMacroSizeError!", false);
                                        return false;
                                    }
                                }
                                else
                                {
                                    Tracer.TraceWrite(
                                        "CompileComplexMasks: macro counter >= REWASD_MAX_MACROS", false);
                                    return false;
                                }
                            }

                            // Second pass: each kind the probe found is compiled again, now with
                            // traceWriteTag and traceWriteMask + str2, and then added at once. The
                            // press-bytes check and the add read the binding right after the
                            // compile of the same kind.
                            if (needCompileActivator || needCompileActivatorJoyconDetected || needCompileRelease)
                            {
                                // If this compile now fails or gives no press bytes, the activator
                                // macro is simply not added and the loop goes on to the start
                                // activator.
                                if (needCompileActivator && mainBinding.MacroCompilerButtonBinding.CompileActivators(ref controllerProfile,
                                        ref maskItemConditions, ref maskItemControllerTypeList,
                                        ref maskItemControllerIndexList,
                                        false,
                                        maskItemConditionAdaptiveTriggerCompile, joyconPair, ref isCheatsExist,
                                        licenseData, mouseData, keyboardData, maxDeflectionData, virtualDeviceSettings,
                                        ref needMacroFeature, ref needRapidFireFeature,
                                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, false,
                                        configDataAnalyzer.Performance, true, false,
                                        adaptiveTriggerCompile,
                                        (byte)(modeIndex + 1), traceWriteTag, traceWriteMask + str2) &&
                                    mainBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull)
                                {
                                    // The counter is checked again because the jump-to-layer add
                                    // may have raised it since the probe.
                                    if (macroCounter < 2048u)
                                    {
                                        // When release bytes exist and
                                        // IsMacroStopPressMacroResetAndRet holds, they are
                                        // replaced with this fixed four-byte sequence before the
                                        // add.
                                        if (mainBinding.MacroCompilerButtonBinding.CompiledReleaseMacroBytes != null && mainBinding.MacroCompilerButtonBinding.CompiledReleaseMacroBytes.Length > 0 && mainBinding.MacroCompilerButtonBinding.IsMacroStopPressMacroResetAndRet())
                                        {
                                            byte[] bs = new byte[] { 0x14, 0x14, 0x00, 0x04 };
                                            mainBinding.MacroCompilerButtonBinding.ReplaceReleaseMacroBytes(bs);
                                        }

                                        // A binding with FeatureFlags of 0 is added with 32
                                        // instead. Any nonzero value passes through unchanged.
                                        uint addFeatureFlags = mainBinding.FeatureFlags != 0 ? mainBinding.FeatureFlags : 32u;


                                        byte sixByteFlags = 0;
                                        // An activator with nothing after it gets 0. An activator
                                        // followed by a release activator gets 16.
                                        if (needCompileActivatorJoyconDetected || needCompileRelease || needCompileComplexMaskRumble)
                                        {
                                            sixByteFlags |= 16;
                                        }
                                        
                                        // The trace label is the source list followed by
                                        // "(Activator)". The five bools here are all false.
                                        if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex + 1,
                                                ref mainBinding, ref slotMacroList, ref currentMacroIndex,
                                                ref totalMacroSizeError,
                                                maskItemControllerGlobalElementIndexBuffer, maskItemControllerJumpToLayerGlobalElementIndexBuffer,
                                                202,
                                                (byte)(reWASDCommon.Infrastructure.Constants.ShortcutPressTimeInMs / 10),
                                                sixByteFlags,
                                                addFeatureFlags,
                                                false, false, false, false, false,
                                                $"{str2}(Activator)"))
                                        {
                                            Tracer.TraceWrite("CompileComplexMasks: TotalMacroSizeError!", false);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        Tracer.TraceWrite("CompileComplexMasks: macro counter >= REWASD_MAX_MACROS",
                                            false);
                                        return false;
                                    }
                                }

                                // Start activator, compiled and added under the same counter check
                                // and release-byte replacement as the main activator.
                                if (needCompileActivatorJoyconDetected &&
                                    mainBinding.MacroCompilerButtonBinding.CompileStartActivator(ref controllerProfile,
                                        false,
                                        ref maskItemConditions, ref maskItemControllerTypeList,
                                        ref maskItemControllerIndexList,
                                        false,
                                        maskItemConditionAdaptiveTriggerCompile, joyconPair, ref isCheatsExist,
                                        licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings,
                                        ref needMacroFeature, ref needRapidFireFeature,
                                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, false,
                                        configDataAnalyzer.Performance, true, false,
                                        adaptiveTriggerCompile,
                                        (byte)(modeIndex + 1), traceWriteTag, traceWriteMask + str2) &&
                                    mainBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull)
                                {
                                    if (macroCounter < 2048u)
                                    {
                                        if (mainBinding.MacroCompilerButtonBinding.CompiledReleaseMacroBytes != null && mainBinding.MacroCompilerButtonBinding.CompiledReleaseMacroBytes.Length > 0 && mainBinding.MacroCompilerButtonBinding.IsMacroStopPressMacroResetAndRet())  
                                        {
                                            byte[] bs = new byte[] { 0x14, 0x14, 0x00, 0x04 };
                                            mainBinding.MacroCompilerButtonBinding.ReplaceReleaseMacroBytes(bs);
                                        }

                                        uint addFeatureFlags = mainBinding.FeatureFlags != 0 ? mainBinding.FeatureFlags : 32u;
  
                                        byte sixByteFlags = 0;
                                        // Only a release or rumble macro can follow the start
                                        // activator.
                                        if (needCompileRelease || needCompileComplexMaskRumble)
                                        {
                                            sixByteFlags |= 16;
                                        }
                                        // Differs from the main activator's add only in its flags
                                        // and in the fourth bool, which is true here.
                                        if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex + 1,
                                                ref mainBinding, ref slotMacroList, ref currentMacroIndex,
                                                ref totalMacroSizeError,
                                                maskItemControllerGlobalElementIndexBuffer, maskItemControllerJumpToLayerGlobalElementIndexBuffer,
                                                202,
                                                (byte)(reWASDCommon.Infrastructure.Constants.ShortcutPressTimeInMs / 10),
                                                sixByteFlags,
                                                addFeatureFlags,
                                                false, false, false, true, false,
                                                $"{str2}(Activator)"))
                                        {
                                            Tracer.TraceWrite("CompileComplexMasks: TotalMacroSizeError!", false);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        Tracer.TraceWrite("CompileComplexMasks: macro counter >= REWASD_MAX_MACROS",
                                            false);
                                        return false;
                                    }
                                }

                                // Release activator. It is added through AddCustomMacrosToList
                                // with its own byte arrays instead of through the binding.
                                if (needCompileRelease &&
                                    mainBinding.MacroCompilerButtonBinding.CompileReleaseActivator(ref controllerProfile,
                                        false,
                                        ref maskItemConditions, ref maskItemControllerTypeList,
                                        ref maskItemControllerIndexList,
                                        false,
                                        maskItemConditionAdaptiveTriggerCompile, joyconPair, ref isCheatsExist,
                                        licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings,
                                        ref needMacroFeature, ref needRapidFireFeature,
                                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, false,
                                        configDataAnalyzer.Performance, true, false,
                                        adaptiveTriggerCompile,
                                        (byte)(modeIndex + 1), traceWriteTag, traceWriteMask + str2) &&
                                    mainBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull)
                                {
                                    if (macroCounter < 2048u)
                                    {
                                        uint addFeatureFlags = mainBinding.FeatureFlags != 0 ? mainBinding.FeatureFlags : 32u;

                                        byte sixByteFlags = 0;
                                        // Only the rumble macro can follow the release activator.
                                        if (needCompileComplexMaskRumble)
                                        {
                                            sixByteFlags |= 16;
                                        }
                                        // The release side is a single zero byte. The press side
                                        // is the compiled press bytes of this release activator,
                                        // and both arrays go by ref.
                                        byte[] releaseMacroBytes = new byte[1];
                                        byte[] pressMacroBytes = mainBinding.MacroCompilerButtonBinding.CompiledPressMacroBytes;
                                        // The four element entries and the four jump-to-layer
                                        // entries are passed one by one, in pairs by position. The
                                        // entries past the mask's condition count are 0.
                                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex + 1,
                                                ref releaseMacroBytes, ref pressMacroBytes,
                                                ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                                                maskItemControllerGlobalElementIndexBuffer[0],
                                                maskItemControllerJumpToLayerGlobalElementIndexBuffer[0],
                                                maskItemControllerGlobalElementIndexBuffer[1],
                                                maskItemControllerJumpToLayerGlobalElementIndexBuffer[1],
                                                maskItemControllerGlobalElementIndexBuffer[2],
                                                maskItemControllerJumpToLayerGlobalElementIndexBuffer[2],
                                                maskItemControllerGlobalElementIndexBuffer[3],
                                                maskItemControllerJumpToLayerGlobalElementIndexBuffer[3],
                                                202,
                                                (byte)(reWASDCommon.Infrastructure.Constants.ShortcutPressTimeInMs / 10),
                                                sixByteFlags,
                                                addFeatureFlags,
                                                false, $"{str2}(Activator)"))
                                        {
                                            Tracer.TraceWrite("CompileComplexMasks: error! TotalMacroSizeError!",
                                                false);
                                            return false;
                                        }

                                        // Only on the main layer, the binding records macroCounter
                                        // - 1 after the add. A counter of 12 after the add is
                                        // stored as 11.
                                        if (modeIndex + 1 == 0)
                                        {
                                            mainBinding.MacroCompilerButtonBinding.MacroCounterReleaseActivator =
                                                (int)macroCounter - 1;
                                        }
                                    }
                                    else
                                    {
                                        Tracer.TraceWrite("CompileComplexMasks: macro counter >= REWASD_MAX_MACROS",
                                            false);
                                        return false;
                                    }
                                }
                            }

                            // The rumble macro is compiled again and added last with sixByteFlags
                            // 0, because nothing follows it. Its first bool is true and its trace
                            // text is "skip".
                            if (needCompileComplexMaskRumble &&
                                mainBinding.MacroCompilerButtonBinding.CompileZeroRumble(layersCount, ref controllerProfile,
                                    ref maskItemConditions, ref maskItemControllerTypeList,
                                    ref maskItemControllerIndexList,
                                    maskItemConditionAdaptiveTriggerCompile, virtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature,
                                    ref needAdvancedMappingFeature, ref needRadialMenuFeature, licenseData, configDataAnalyzer.Performance,
                                    licenseData.IsTurboFeatureUnlocked,
                                    licenseData.IsToggleFeatureUnlocked,
                                    adaptiveTriggerCompile,
                                    (byte)(modeIndex + 1), "", "") &&
                                mainBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull)
                            {
                                // As with the other adds, reaching 2048 here ends the whole call
                                // with false.
                                if (macroCounter < 2048u)
                                {
                                    byte sixByteFlags = 0;
                                    if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex + 1,
                                            ref mainBinding, ref slotMacroList, ref currentMacroIndex,
                                            ref totalMacroSizeError,
                                            maskItemControllerGlobalElementIndexBuffer, maskItemControllerJumpToLayerGlobalElementIndexBuffer,
                                            202,
                                            (byte)(reWASDCommon.Infrastructure.Constants.ShortcutPressTimeInMs / 10),
                                            sixByteFlags,
                                            0,
                                            true, false, false, false, false,
                                            "skip"))
                                    {
                                        Tracer.TraceWrite("CompileComplexMasks: TotalMacroSizeError!", false);
                                        return false;
                                    }
                                }
                                else
                                {
                                    Tracer.TraceWrite(
                                        "CompileComplexMasks: macro counter >= REWASD_MAX_MACROS", false);
                                    return false;
                                }
                            }

                            // Runs once all macros of the mask have been added.
                            XBUtils.PopulateMacroInfo(ref macroInfo, mainBinding);
                            // The wrapper is recorded only here, after every add has succeeded, so
                            // later masks with an equal wrapper are skipped.
                            maskItemBitMaskWrapperList.Add(mainMaskItemBitMaskWrapper2);
                        }
                    }
                }
            }

            // Reached only when every pass ends without a failed add and without hitting the 2048
            // limit at an add.
            return true;
        }
    }
}
