/*
 * Builds the per-controller data that the compiler needs for multi-condition mask bindings and for
 * virtual global buttons. AnalyzeComplexMasks walks the mask items of a collection and works out
 * which controller slots each condition belongs to. It then marks the matching digital button
 * entries for the given mode index, recording whether the binding has virtual mappings or
 * jump-to-layer activators. AnalyzeComplexMasksShift checks a shift index and sends that shift's
 * mask collection through the same path. CompileVirtualGlobalButtons walks the controller
 * collections in order and gives each a running slot index shared by gamepads, built-in keypads
 * and mice, keyboards and mice. It picks the matching sub-config bindings and hands them to the
 * gamepad or peripheral compilers, which fill the shared remap table and controller profile; the
 * first failure returns false, and whatever earlier steps wrote stays in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.DataModels;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using Mask = XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class ConfigDataAnalyzer
        {
            /// <summary>
            /// Returns false only when a slot named by a condition yields no controller info.
            /// Invalid masks and masks already handled are skipped, not failed.
            /// </summary>
            private bool AnalyzeComplexMasks(ref ControllerProfileInfoCollection[] controllerInfos, Mask.MaskItemCollection maskItemCollection, int modeIndex,
                List<REWASD_CONTROLLER_INFO> fullControllersList = null)
            {
                // Checked once up front. When true, conditions whose button the first Joy-Con
                // lacks are moved to the second controller below.
                var isJoyconPair = MacroCompiler.IsJoyconPair(ref controllerInfos);
                // Indexed below by the slot bit number ii, so it needs an entry for every slot bit
                // a condition can set.
                var controllerIds = controllerInfos.GetControllerIds(false, fullControllersList);

                // Bit-mask wrappers of masks already processed; a later mask whose wrapper matches
                // one of these is skipped.
                var takenController = new List<Mask.MaskItemBitMaskWrapper>();

                // Counts down 4, 3, 2, so masks with more conditions are handled first and claim
                // their wrapper before smaller masks with an equal wrapper. Single-condition masks
                // never enter this loop.
                for (var mainCondCounter = 4; mainCondCounter > 1; mainCondCounter--)
                {
                    // The > 1 test is already implied by the counter, which never goes below 2.
                    // Items without an XBBinding are left out, since xbBinding is read for every
                    // button that gets marked.
                    foreach (var maskItem in maskItemCollection.Where(x => x.MaskConditions.RelevantItemsCount == mainCondCounter &&
                                                                           x.MaskConditions.RelevantItemsCount > 1 && x.XBBinding != null))
                    {
                        if (!maskItem.IsMaskConditionsValid)
                            continue;

                        // The bit mask is recomputed before the wrapper is read, so the duplicate
                        // check compares the current condition state.
                        maskItem.MaskConditions.RecalculateBitMask();

                        var mainMaskItemBitMaskWrapper = maskItem.MaskConditions.MaskItemBitMaskWrapper;

                        if (takenController.Exists(x => x.Equals(mainMaskItemBitMaskWrapper, false)))
                            continue;


                        // Only the relevant conditions are kept. conditionIndex walks this list in
                        // step with the type and index lists filled next, so all three must keep
                        // the same length and order.
                        var maskItemConditionCompilerCollection = new MaskItemConditionCompilerCollection(maskItem.MaskConditions)
                            .GetRelevantItemsCollection().ToList();

                        // Fills, for each condition, its controller type and the bit mask of
                        // controller slots it applies to.
                        GetMaskItemConditionsControllerIndexList(ref controllerInfos, ref maskItemConditionCompilerCollection, out List<ControllerTypeEnum> maskItemControllerTypes,
                            out List<int> maskItemControllerIndexes, true, false);

                        if (!XBUtils.IsMaskItemConditionsValid(maskItemConditionCompilerCollection, maskItemControllerTypes, maskItemControllerIndexes))
                            continue;

                        var xbBinding = maskItem.XBBinding;
                        // Position of the current condition in maskItemControllerTypes and
                        // maskItemControllerIndexes. It is advanced on every path through the
                        // loop, including the skip for virtual global buttons.
                        var conditionIndex = 0;

                        foreach (var buttonItem in maskItemConditionCompilerCollection)
                        {
                            bool gamepadVirtualGlobalButton = false;
                            if (buttonItem.ControllerFamily.IsGamepad())
                            {
                                gamepadVirtualGlobalButton = IsVirtualGlobalAnalogEnumValid(buttonItem.GamepadButton, buttonItem.IsTiltMode);
                                // Touchpad direction buttons on controllers with a Sony-style or
                                // engine touchpad are not treated as virtual global buttons. By
                                // operator precedence, the trackpad tap test stands on its own, so
                                // any tap clears the flag whatever the controller type.
                                if ((maskItemControllerTypes[conditionIndex].IsGamepadWithSonyTouchpad() || maskItemControllerTypes[conditionIndex].IsEngineControllerWithTouchpad()) &&
                                    (buttonItem.ControllerFamily.IsGamepad() && buttonItem.GamepadButton.IsPhysicalTrackPad1Direction()) || 
                                    buttonItem.GamepadButton.IsAnyPhysicalTrackPadTap())
                                    gamepadVirtualGlobalButton = false;
                            }

                            // A virtual global button gets no per-controller digital button entry
                            // here. The index still advances so the lists stay aligned.
                            if (gamepadVirtualGlobalButton)
                            {
                                conditionIndex++;
                                continue;
                            }

                            if (isJoyconPair)
                            {
                                // Type of the first gamepad-typed entry of the first collection,
                                // or the enum default when none is a gamepad.
                                var controllerType = controllerInfos[0].ControllerProfileInfos
                                    .Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad())
                                    .Select(controllerProfileInfos => controllerProfileInfos.ControllerType)
                                    .FirstOrDefault();
                                if ((controllerType == ControllerTypeEnum.NintendoSwitchJoyConL &&
                                     !buttonItem.GamepadButton.IsJoyConLeftContainsButton()) ||
                                    (controllerType == ControllerTypeEnum.NintendoSwitchJoyConR &&
                                     !buttonItem.GamepadButton.IsJoyConRightContainsButton()))
                                {
                                    // In a Joy-Con pair, a button the first Joy-Con lacks is moved
                                    // to the slot mask 2, which is bit 1, the second controller.
                                    // Its type is then read from the second entry of
                                    // controllerInfos.
                                    maskItemControllerIndexes[conditionIndex] = 2;
                                    // Read from controllerInfos[1], so this path needs at least
                                    // two collections when a Joy-Con pair is detected.
                                    maskItemControllerTypes[conditionIndex] = controllerInfos[1].ControllerProfileInfos
                                  .Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad())
                                  .Select(controllerProfileInfos => controllerProfileInfos.ControllerType)
                                  .FirstOrDefault();
                                }
                            }

                            // The value is a bit mask of controller slots. Zero means no slot, and
                            // short.MaxValue is also excluded, so neither value marks any button.
                            if (maskItemControllerIndexes[conditionIndex] != 0 && maskItemControllerIndexes[conditionIndex] != short.MaxValue)
                            {
                                // Each set bit among the low 15 is a slot number. For example, a
                                // value of 5 sets bits 0 and 2, so slots 0 and 2 each get the
                                // button marked; a value of 2 marks slot 1 only.
                                for (var ii = 0; ii < 15; ii++)
                                {
                                    if (Convert.ToBoolean(maskItemControllerIndexes[conditionIndex] & (1 << ii)))
                                    {
                                        // For a Joy-Con pair, a condition is passed over on any
                                        // slot whose Joy-Con type does not contain the button. In
                                        // every other case it goes ahead.
                                        if (gamepadVirtualGlobalButton || !isJoyconPair || ((maskItemControllerTypes[conditionIndex] != ControllerTypeEnum.NintendoSwitchJoyConL ||
                                             buttonItem.GamepadButton.IsJoyConLeftContainsButton()) &&
                                            (maskItemControllerTypes[conditionIndex] != ControllerTypeEnum.NintendoSwitchJoyConR ||
                                             buttonItem.GamepadButton.IsJoyConRightContainsButton())))
                                        {
                                            // Slot ii and its id select the controller info. The
                                            // condition's family index goes into the matching
                                            // gamepad, keyboard or mouse argument, with 0 for the
                                            // other two.
                                            var controllerInfo = GetControllerInfo(ref controllerInfos, (byte)ii, controllerIds[ii], maskItemControllerTypes[conditionIndex], buttonItem.ControllerFamily.IsGamepad() ? buttonItem.ControllerFamilyIndex : (byte)0,
                                                buttonItem.ControllerFamily.IsKeyboard() ? buttonItem.ControllerFamilyIndex : (byte)0, buttonItem.ControllerFamily.IsMouse() ? buttonItem.ControllerFamilyIndex : (byte)0 );

                                            // A missing controller info aborts the whole analysis
                                            // with false; buttons marked earlier stay marked.
                                            if (controllerInfo == null)
                                            {
                                                Tracer.TraceWrite("ConfigDataAnalyzer:AnalyzePeripheral: Error! ControllerInfo is NULL");
                                                return false;
                                            }
                                            // Called before the lookup below, which searches
                                            // DigitalButtonInfoList for an entry with the same
                                            // gamepad button and key scan code.
                                            controllerInfo.InitDigitalButton(new AssociatedControllerButtonCompiler(buttonItem.ControllerButton));

                                            var configDataDigitalButtonInfo = controllerInfo.DigitalButtonInfoList.Find(x => x.ControllerButton.GamepadButton == buttonItem.ControllerButton.GamepadButton
                                                                                                                           && x.ControllerButton.KeyScanCode == buttonItem.ControllerButton.KeyScanCode);
                                            // Flags are stored per mode index, so each shift
                                            // writes only its own element. The virtual-mapping
                                            // flag uses the property variant that skips
                                            // jump-to-layer, and jump-to-layer is recorded
                                            // separately on the next line.
                                            configDataDigitalButtonInfo.MaskVirtualMappingPresent[modeIndex] = xbBinding.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer;
                                            configDataDigitalButtonInfo.MaskJumpToLayerPresent[modeIndex] = xbBinding.IsAnyActivatorJumpToLayerPresent;
                                        }
                                    }
                                }
                            }
                            conditionIndex++;
                        }
                        // Recorded only after all conditions are processed. Any earlier continue
                        // leaves the wrapper unclaimed, so a smaller mask with an equal wrapper
                        // can still be analysed.
                        takenController.Add(mainMaskItemBitMaskWrapper);
                    }
                }
                return true;
            }

            /// <summary>
            /// Passes straight through to AnalyzeComplexMasks with the same arguments.
            /// </summary>
            private bool AnalyzeComplexMasksShiftInternal(ref ControllerProfileInfoCollection[] controllerInfos,
                Mask.MaskItemCollection shiftMaskItemCollection,
                int modeIndex, List<REWASD_CONTROLLER_INFO> fullControllersList = null)
            {
                return AnalyzeComplexMasks(ref controllerInfos, shiftMaskItemCollection, modeIndex, fullControllersList);
            }

            /// <summary>
            /// Accepts shift indexes 1 to 19 only. Anything else is traced and returns false
            /// without touching controllerInfos.
            /// </summary>
            private bool AnalyzeComplexMasksShift(ref ControllerProfileInfoCollection[] controllerInfos, ConfigData configData, int modeIndex, List<REWASD_CONTROLLER_INFO> fullControllersList = null)
            {
                if (modeIndex < 1 || modeIndex > 19)
                {
                    Tracer.TraceWrite("CompileComplexMasksShift: invalid shift index");
                    return false;
                }

                // modeIndex both selects the shift's AdditionalData entry and is the array element
                // the mask flags are written to.
                var maskItemCollection = configData.AdditionalData[(int)modeIndex].MaskBindingCollection;
                return AnalyzeComplexMasksShiftInternal(ref controllerInfos, maskItemCollection, modeIndex, fullControllersList);
            }

            /// <summary>
            /// Returns true for null or empty input and when every compile succeeds. The first
            /// failing compile returns false.
            /// </summary>
            public bool CompileVirtualGlobalButtons(ref JALRALIA_KERNEL_REMAP[,] remap, ref REWASD_CONTROLLER_PROFILE controllerProfile, 
                ConfigData configData, ControllerProfileInfoCollection[] controllerInfos,
                ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons, IUserSettingsService userSettingsService,
                LicenseData licenseData, ref bool needAdvancedMappingFeature, ref bool skippedAdvancedMapping, ref bool hwMappingWithoutUnmappingPresent, ref bool unmappingPresent,
                ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, bool virtualGamepadMapping, bool hideOriginalGamepad, bool exclusiveHideXboxOrEliteGamepad,
                string traceWriteTag, List<REWASD_CONTROLLER_INFO> fullControllersList = null, 
                List<Tuple<ulong, SimpleDeviceInfo>> simpleDeviceInfoList = null)
            {
                // Used as the running slot index for all families, not just gamepads. Gamepads,
                // their built-in keypad and mouse, keyboards and mice all take consecutive slots
                // from it.
                byte controllerFamilyGamepadIndex = 0;
                byte controllerFamilyKeyboardIndex = 0;
                byte controllerFamilyMouseIndex = 0;
                // Counts gamepads whose bindings were compiled and selects the gamepad sub-config,
                // separately from the slot index.
                byte gamepadSubConfigIndex = 0;
                // Set the first time hidden-gamepad filling runs and never cleared. Every later
                // gamepad therefore also passes true to the hardware profile map call.
                var auxHgDsKernelRemapNotInit = false;
                // Number of layers; it bounds the Azeron Cyro unmapping loop below.
                var layersMask = configData.LayersCount;

                if (controllerInfos == null || controllerInfos.Length == 0)
                    return true;

                foreach (var controllerInfo in controllerInfos)
                {
                    // Slots run from 0 to 14, matching the 15 slot bits. Once the index reaches
                    // 15, every remaining entry is skipped, not just this one.
                    if(controllerFamilyGamepadIndex >= 15)
                        continue;

                    if (controllerInfo.ControllerFamily == ControllerFamily.Gamepad)
                    {
                        // Collections whose entries are all of Unknown type take no slot at all.
                        if (controllerInfo.ControllerProfileInfos.Any(x => x.ControllerType != ControllerTypeEnum.Unknown))
                        {
                            MainXBBindingCollection ConfigDataMainBinding = null;
                            ulong controllerId = 0;
                            ControllerTypeEnum controllerType = ControllerTypeEnum.Unknown;
                            var analogTriggersPresent = true;
                            var controllerContainerId = Guid.Empty;
                            var triggersHdRumblePresent = false;
                            // The first gamepad-typed entry supplies the id, type, container id
                            // and trigger data. If none is a gamepad, the type stays Unknown and
                            // nothing is compiled, yet the increment below still uses up a slot.
                            foreach (var m in controllerInfo.ControllerProfileInfos)
                            {
                                if (m.ControllerType.IsGamepad())
                                {
                                    controllerId = m.Id;
                                    controllerType = m.ControllerType;
                                    controllerContainerId = m.ContainerId;
                                    analogTriggersPresent = m.AnalogTriggersPresent;
                                    triggersHdRumblePresent = m.TriggerRumbleMotorPresent;
                                    break;
                                }
                            }

                            // Gamepad n uses sub-config n when it exists; otherwise later gamepads
                            // fall back to sub-config 0. For example, with one gamepad sub-config,
                            // the second gamepad (index 1) uses sub-config 0.
                            if (configData.IsSubConfigGamepadExist(gamepadSubConfigIndex))
                            {
                                ConfigDataMainBinding = configData.FindSubConfigGamepad(gamepadSubConfigIndex)?.MainXBBindingCollection;
                            }
                            else if (gamepadSubConfigIndex > 0 && configData.IsSubConfigGamepadExist(0))
                            {
                                ConfigDataMainBinding = configData.FindSubConfigGamepad(0)?.MainXBBindingCollection;
                            }
                            if (ConfigDataMainBinding != null && controllerType.IsGamepad())
                            {
                                if (virtualGamepadMapping && hideOriginalGamepad)
                                {
                                    auxHgDsKernelRemapNotInit = true;
                                    MacroCompiler.FillHiddenControllersMask(ref controllerProfile, controllerId, controllerFamilyGamepadIndex, controllerType, exclusiveHideXboxOrEliteGamepad,
                                       simpleDeviceInfoList, controllerProfile.AuthControllerId);
                                }

                                // The hardware map is prepared before the virtual global buttons
                                // are compiled. Both write to remap and controllerProfile at this
                                // gamepad's slot.
                                MacroCompiler.PrepareGamepadHardwareProfileMap(LayerTotal, ConfigDataMainBinding,
                                    ref remap, ref controllerProfile,
                                    controllerType, controllerFamilyGamepadIndex,
                                    ref needAdvancedMappingFeature, ref skippedAdvancedMapping,
                                    ref hwMappingWithoutUnmappingPresent, ref unmappingPresent, licenseData, userSettingsService, triggersHdRumblePresent, auxHgDsKernelRemapNotInit, traceWriteTag);

                                if (!MacroCompiler.CompileGamepadVirtualGlobalButtonManager(_layerTotal, ref currentVirtualGlobalButtonIndex, 
                                        ConfigDataMainBinding, ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, controllerType, 
                                        controllerFamilyGamepadIndex, ref remap, ref controllerProfile, licenseData, 
                                        ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                                        _virtualGlobalButtonProcessOffset, _virtualGlobalButtonReleaseOffset, analogTriggersPresent))
                                {
                                    Tracer.TraceWrite("ConfigDataAnalyzer: CompileVirtualGlobalButtons: Error! CompileGamepadVirtualGlobalButtonManager failed");
                                    return false;
                                }
                                
                                // Advanced only after a successful compile, so a gamepad without
                                // bindings does not use up a sub-config.
                                gamepadSubConfigIndex++;

                                // A built-in keypad is compiled as a separate keyboard-family
                                // device in the next slot, reusing the gamepad's bindings. It is
                                // found in fullControllersList by type 0x80000002u and the
                                // gamepad's container id.
                                if (controllerType.IsGamepadWithBuiltInAnyKeypad() && fullControllersList != null && fullControllersList.Exists(x => x.Type == 0x80000002u && x.ContainerId == controllerContainerId))
                                {
                                    controllerFamilyGamepadIndex++;
                                    var keypadFullIndex = fullControllersList.Find(x => x.Type == 0x80000002u && x.ContainerId == controllerContainerId);
                                    var keypadControllerInfo = new ControllerProfileInfoCollection
                                    {
                                        ControllerFamily = ControllerFamily.Keyboard,
                                        ControllerProfileInfos = new ControllerProfileInfo[1]
                                    };
                                    keypadControllerInfo.ControllerProfileInfos[0] = new ControllerProfileInfo
                                    {
                                        Id = keypadFullIndex.Id,
                                        ControllerType = ControllerTypeEnum.Consumer,
                                        VendorId = keypadFullIndex.VendorId,
                                        ProductId = keypadFullIndex.ProductId,
                                        ContainerId = keypadFullIndex.ContainerId
                                    };
                                    if (!CompilePeripheralsVirtualGlobalButtons(controllerFamilyGamepadIndex, keypadControllerInfo,
                                            ref remap, ref controllerProfile, ConfigDataMainBinding, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons,
                                            ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                                            licenseData, ref skippedAdvancedMapping, ref unmappingPresent, traceWriteTag))
                                    {
                                        Tracer.TraceWrite("ConfigDataAnalyzer: CompileVirtualGlobalButtons: Error! CompilePeripheralsVirtualGlobalButtons failed");
                                        return false;
                                    }
                                }

                                // A built-in mouse is handled the same way, matched by type
                                // 0x80000001u, and takes the slot after the keypad when both
                                // exist. For example, a gamepad in slot 0 with a keypad in slot 1
                                // and a mouse in slot 2 moves the next collection to slot 3 after
                                // the increment at the end.
                                if (controllerType.IsGamepadWithBuiltInMouse() && fullControllersList != null && fullControllersList.Exists(x => x.Type == 0x80000001u && x.ContainerId == controllerContainerId))
                                {
                                    controllerFamilyGamepadIndex++;
                                    var mouseFullIndex = fullControllersList.Find(x => x.Type == 0x80000001u && x.ContainerId == controllerContainerId);
                                    var mouseControllerInfo = new ControllerProfileInfoCollection
                                    {
                                        ControllerFamily = ControllerFamily.Mouse,
                                        ControllerProfileInfos = new ControllerProfileInfo[1]
                                    };
                                    mouseControllerInfo.ControllerProfileInfos[0] = new ControllerProfileInfo
                                    {
                                        Id = mouseFullIndex.Id,
                                        ControllerType = ControllerTypeEnum.Mouse,
                                        VendorId = mouseFullIndex.VendorId,
                                        ProductId = mouseFullIndex.ProductId,
                                        ContainerId = mouseFullIndex.ContainerId
                                    };
                                   
                                    // Copy of the license with advanced mapping forced on, used
                                    // only for Azeron Cyro. The other feature flags are copied
                                    // from licenseData unchanged.
                                    var lic = new LicenseData
                                    {
                                        IsAdvancedMappingFeatureUnlocked = true,
                                        IsMacroFeatureUnlocked = licenseData.IsMacroFeatureUnlocked,
                                        IsMobileControllerFeatureUnlocked = licenseData.IsMobileControllerFeatureUnlocked,
                                        IsSlotFeatureUnlocked = licenseData.IsSlotFeatureUnlocked,
                                        IsToggleFeatureUnlocked = licenseData.IsToggleFeatureUnlocked,
                                        IsTurboFeatureUnlocked = licenseData.IsTurboFeatureUnlocked,
                                        IsRadialMenuFeatureUnlocked = licenseData.IsRadialMenuFeatureUnlocked,
                                    };

                                    if (!CompilePeripheralsVirtualGlobalButtons(controllerFamilyGamepadIndex, mouseControllerInfo,
                                            ref remap, ref controllerProfile, ConfigDataMainBinding,
                                            ref currentVirtualGlobalButtonIndex,
                                            ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons,
                                            ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                                            controllerType.IsAzeronCyro() ? lic : licenseData, 
                                            ref skippedAdvancedMapping, ref unmappingPresent, traceWriteTag))
                                    {
                                        Tracer.TraceWrite("ConfigDataAnalyzer: CompileVirtualGlobalButtons: Error! CompilePeripheralsVirtualGlobalButtons failed");
                                        return false;
                                    }
                                    // For Azeron Cyro, bits 0 to 4 of UnmappedButtons are ORed in
                                    // for every layer of the mouse slot, which adds 0x1F, or 31.
                                    if (controllerType.IsAzeronCyro())
                                    {
                                        for (var layersMaskIndex = 0; layersMaskIndex < layersMask; ++layersMaskIndex)
                                        {
                                            for (byte mouseMask = 0; mouseMask <= 4; ++mouseMask)
                                                remap[controllerFamilyGamepadIndex, layersMaskIndex].Mouse.UnmappedButtons |= (ushort)(1 << mouseMask);
                                        }
                                    }
                                }
                            }

                            // Moves past the gamepad's slot whenever any entry had a known type,
                            // even if no bindings were found.
                            controllerFamilyGamepadIndex++;
                        }
                    }

                    if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard || controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                    {
                        if (controllerInfo.ControllerProfileInfos.Any(x => x.ControllerType != ControllerTypeEnum.Unknown))
                        {
                            // Sub-configs are chosen as for gamepads, but keyboards and mice use
                            // their own family counters.
                            MainXBBindingCollection configDataMainBinding = null;

                            if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard)
                            {
                                if (configData.IsSubConfigKeyboardExist(controllerFamilyKeyboardIndex))
                                {
                                    configDataMainBinding = configData.FindSubConfigKeyboard(controllerFamilyKeyboardIndex)
                                        ?.MainXBBindingCollection;
                                }
                                else if (controllerFamilyKeyboardIndex > 0 && configData.IsSubConfigKeyboardExist(0))
                                {
                                    configDataMainBinding = configData.FindSubConfigKeyboard(0)?.MainXBBindingCollection;
                                }
                            }

                            if (controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                            {
                                if (configData.IsSubConfigMouseExist(controllerFamilyMouseIndex))
                                {
                                    configDataMainBinding = configData.FindSubConfigMouse(controllerFamilyMouseIndex)
                                        ?.MainXBBindingCollection;
                                }
                                else if (controllerFamilyMouseIndex > 0 && configData.IsSubConfigMouseExist(0))
                                {
                                    configDataMainBinding = configData.FindSubConfigMouse(0)?.MainXBBindingCollection;
                                }
                            }

                            if (configDataMainBinding != null)
                            {
                                // Keyboards and mice are compiled in the current running slot.
                                if (!CompilePeripheralsVirtualGlobalButtons(controllerFamilyGamepadIndex, controllerInfo,
                                        ref remap, ref controllerProfile, configDataMainBinding,
                                        ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons,
                                        ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                                        licenseData, ref skippedAdvancedMapping, ref unmappingPresent, traceWriteTag))
                                {
                                    Tracer.TraceWrite("ConfigDataAnalyzer: CompileVirtualGlobalButtons: Error! CompilePeripheralsVirtualGlobalButtons failed");
                                    return false;
                                }

                                // A family counter advances only when bindings were found, so a
                                // device without bindings does not shift the sub-config choice for
                                // the next device.
                                switch (controllerInfo.ControllerFamily)
                                {
                                    case ControllerFamily.Keyboard:
                                        controllerFamilyKeyboardIndex++;
                                        break;
                                    case ControllerFamily.Mouse:
                                        controllerFamilyMouseIndex++;
                                        break;
                                }
                            }

                            // The slot index advances by the number of known-typed entries in the
                            // collection, not by one. For example, two known entries and one
                            // Unknown advance it by 2, even when no bindings were compiled.
                            controllerFamilyGamepadIndex = (byte)(controllerFamilyGamepadIndex + controllerInfo.ControllerProfileInfos.Count(x => x.ControllerType != ControllerTypeEnum.Unknown));
                        }
                    }
                }
                return true;
            }
        }
    }
}
