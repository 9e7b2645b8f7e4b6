/*
 * Compiles keyboard and mouse key bindings of one layer into entries of the controller profile's
 * button table. CompilePeripheral (main layer) and CompilePeripheralShift (a shift layer) both
 * hand off to CompilePeripheralLayer, which walks the devices of a collection, picks each keyboard
 * or mouse device's keys through IsPeripheralKeyOfDevice and passes each binding to
 * CompilePeripheralBinding. That method builds the key's virtual global button, compiles jump to
 * layer, activators, start activator and release activator in turn, and appends each result
 * through AddMacrosToList or AddCustomMacrosToList. Callers share macroCounter, currentMacroIndex,
 * slotMacroList, currentVirtualGlobalButtonIndex and the feature flags, which all accumulate
 * across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// The keyboard and mouse counterpart of CompileGamepad for the main layer: every device of
        /// the collection compiles the keys of its category (as AnalyzePeripheral selects them)
        /// that carry a virtual mapping. The devices take consecutive controller indexes from
        /// controllerIndex; controllerInfos, keyboardIndex, mouseIndex, remap and
        /// needFeatureAdditionalInfo are not read here.
        /// </summary>
        private static bool CompilePeripheral(ref ControllerProfileInfoCollection[] controllerInfos, byte controllerIndex,
            byte keyboardIndex, byte mouseIndex, ControllerProfileInfoCollection controllerCollection,
            ref JALRALIA_KERNEL_REMAP[,] remap, ref REWASD_CONTROLLER_PROFILE controllerProfile,
            MainXBBindingCollection bindingCollection, ref uint currentVirtualGlobalButtonIndex,
            ref VirtualGlobalButtons virtualGlobalButtons, ConfigDataAnalyzer configDataAnalyzer, ref uint macroCounter,
            int modeIndex, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature,
            ref bool needMobileControllerFeature, ref bool needRadialMenuFeature, ref string needFeatureAdditionalInfo,
            ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist,
            LicenseData licenseData, ref MacroInfo macroInfo, string traceWriteTag)
        {
            // The main layer passes bindingCollection both as the main collection and as the layer
            // collection, and modeIndex unchanged, so on layer 0 AddMacrosToList records each
            // entry's index in the binding's counters.
            return CompilePeripheralLayer(controllerIndex, controllerCollection, ref controllerProfile, bindingCollection,
                bindingCollection, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, configDataAnalyzer,
                ref macroCounter, modeIndex, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature,
                ref needMobileControllerFeature, ref needRadialMenuFeature, ref totalMacroSizeError, ref slotMacroList,
                ref currentMacroIndex, ref isCheatsExist, licenseData, ref macroInfo, traceWriteTag);
        }

        /// <summary>
        /// CompilePeripheral for shift layer shiftIndex (layer shiftIndex + 1).
        /// </summary>
        private static bool CompilePeripheralShift(ref ControllerProfileInfoCollection[] controllerInfos, byte controllerIndex,
            byte keyboardIndex, byte mouseIndex, ControllerProfileInfoCollection controllerCollection,
            ref JALRALIA_KERNEL_REMAP[,] remap, ref REWASD_CONTROLLER_PROFILE controllerProfile,
            MainXBBindingCollection bindingCollection, ref uint currentVirtualGlobalButtonIndex,
            ref VirtualGlobalButtons virtualGlobalButtons, ConfigDataAnalyzer configDataAnalyzer, ref uint macroCounter,
            int shiftIndex, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature,
            ref bool needMobileControllerFeature, ref bool needRadialMenuFeature, ref string needFeatureAdditionalInfo,
            ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist,
            LicenseData licenseData, ref MacroInfo macroInfo, string traceWriteTag)
        {
            // The shift collection is picked by shiftIndex, and the layer number is one higher:
            // shiftIndex 0 compiles as mode 1, so AddMacrosToList stores no main-layer counters
            // for these entries.
            return CompilePeripheralLayer(controllerIndex, controllerCollection, ref controllerProfile, bindingCollection,
                bindingCollection.ShiftXBBindingCollections[shiftIndex], ref currentVirtualGlobalButtonIndex,
                ref virtualGlobalButtons, configDataAnalyzer, ref macroCounter, shiftIndex + 1, ref needMacroFeature,
                ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needMobileControllerFeature,
                ref needRadialMenuFeature, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                ref isCheatsExist, licenseData, ref macroInfo, traceWriteTag);
        }

        /// <summary>
        /// Returns false only when a binding fails to compile or add; entries written before the
        /// failure stay in the profile, and macroCounter and currentMacroIndex stay advanced.
        /// </summary>
        private static bool CompilePeripheralLayer(byte controllerIndex, ControllerProfileInfoCollection controllerCollection,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, MainXBBindingCollection bindingCollection,
            BaseXBBindingCollection layerCollection, ref uint currentVirtualGlobalButtonIndex,
            ref VirtualGlobalButtons virtualGlobalButtons, ConfigDataAnalyzer configDataAnalyzer, ref uint macroCounter,
            int modeIndex, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature,
            ref bool needMobileControllerFeature, ref bool needRadialMenuFeature, ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist, LicenseData licenseData,
            ref MacroInfo macroInfo, string traceWriteTag)
        {
            // The device index starts at controllerIndex and counts every entry of
            // ControllerProfileInfos, so a device's index matches its position in the collection
            // plus controllerIndex.
            byte deviceIndex = controllerIndex;
            foreach (ControllerProfileInfo controllerProfileInfo in controllerCollection.ControllerProfileInfos)
            {
                ControllerTypeEnum controllerType = controllerProfileInfo.ControllerType;
                // Non-peripheral devices and devices at index 15 or above compile nothing but
                // still take an index. Index 14 is the highest compiled, giving the bitmask 0x4000
                // in CompilePeripheralBinding.
                if (!controllerType.IsAnyKeyboardTypesOrMouse() || deviceIndex >= 15)
                {
                    deviceIndex++;
                    continue;
                }

                // The filter is materialized before compiling. A binding is taken only if it is
                // non-null, has a key scan code and a virtual mapping, and its key belongs to this
                // device's category. Two devices of the same category therefore each compile the
                // same bindings under their own index.
                foreach (XBBinding binding in layerCollection.ControllerBindings.Select(x => x.XBBinding)
                             .Where(x => x?.KeyScanCode != null && x.IsAnyActivatorVirtualMappingPresent &&
                                         IsPeripheralKeyOfDevice(x.KeyScanCode, controllerProfileInfo)).ToList())
                {
                    // Flagged before the engine controller check, so a missing macro licence is
                    // reported even for bindings that check then skips.
                    if (binding.IsAnyMacroSequenceNeedLicence && !licenseData.IsMacroFeatureUnlocked)
                        needMacroFeature = true;

                    // Without the mobile controller licence an engine controller's keys are
                    // skipped after flagging the feature, as in CompileGamepad.
                    if (!licenseData.IsMobileControllerFeatureUnlocked && controllerType.IsAnyEngineController())
                    {
                        // Set once per skipped binding; the device still advances its index after
                        // the loop, so later devices keep their positions.
                        needMobileControllerFeature = true;
                        continue;
                    }

                    // One failing binding ends the whole layer with false; bindings before it keep
                    // their entries.
                    if (!CompilePeripheralBinding(binding, deviceIndex, controllerType, ref controllerProfile, bindingCollection,
                            layerCollection, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, configDataAnalyzer,
                            ref macroCounter, modeIndex, ref needMacroFeature, ref needRapidFireFeature,
                            ref needAdvancedMappingFeature, ref needRadialMenuFeature, ref totalMacroSizeError,
                            ref slotMacroList, ref currentMacroIndex, ref isCheatsExist, licenseData, traceWriteTag))
                    {
                        Tracer.TraceWrite("CompilePeripheral: error! CompilePeripheralBinding return false", false);
                        return false;
                    }

                    // Runs only after a successful compile, so bindings skipped for the mobile
                    // controller licence add nothing to macroInfo.
                    XBUtils.PopulateMacroInfo(ref macroInfo, binding);
                }

                deviceIndex++;
            }

            // Also true when no device is a keyboard or mouse, or when no binding matches.
            return true;
        }

        /// <summary>
        /// The key categories a device compiles, as in AnalyzePeripheral.
        /// </summary>
        private static bool IsPeripheralKeyOfDevice(KeyScanCodeV2 keyScanCode, ControllerProfileInfo controllerProfileInfo)
        {
            // Chooses which key category a device compiles; the caller has already limited devices
            // to keyboard types and mice.
            switch (controllerProfileInfo.ControllerType)
            {
                case ControllerTypeEnum.Keyboard:
                case ControllerTypeEnum.EngineController_Keyboard:
                    // A PS2 keyboard accepts keys of every keyboard category; any other keyboard
                    // accepts only the standard category.
                    return controllerProfileInfo.IsPS2 ? keyScanCode.IsCategoryAllKeyboardTypes : keyScanCode.IsCategoryKeyboardStandart;
                case ControllerTypeEnum.System:
                    return keyScanCode.IsCategoryKeyboardSystem;
                case ControllerTypeEnum.Consumer:
                    return keyScanCode.IsCategoryKeyboardConsumer;
                case ControllerTypeEnum.Mouse:
                // Both engine controller variants listed here take the same mouse digital keys as
                // a plain mouse.
                case ControllerTypeEnum.EngineController_MouseControllerBase_Lower:
                case ControllerTypeEnum.EngineController_MobileController:
                    return keyScanCode.IsCategoryMouseDigital;
                default:
                    // Any other keyboard or mouse type matches no key, so it compiles nothing but
                    // still uses an index.
                    return false;
            }
        }

        /// <summary>
        /// The key counterpart of CompileGamepadBinding: the key's virtual global digital button of
        /// the layer is the trigger of every macro, and jump to layer, the activators, the start
        /// activator and the release activator are compiled and added in that order.
        /// </summary>
        private static bool CompilePeripheralBinding(XBBinding binding, byte controllerIndex, ControllerTypeEnum controllerType,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, MainXBBindingCollection bindingCollection,
            BaseXBBindingCollection layerCollection, ref uint currentVirtualGlobalButtonIndex,
            ref VirtualGlobalButtons virtualGlobalButtons, ConfigDataAnalyzer configDataAnalyzer, ref uint macroCounter,
            int modeIndex, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature,
            ref bool needRadialMenuFeature, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList,
            ref uint currentMacroIndex, ref bool isCheatsExist, LicenseData licenseData, string traceWriteTag)
        {
            // One bit per device: index 3 gives 0x0008. The value goes both into the virtual
            // button requests and into controllerIndexes.
            ushort controllerIndexBitmask = (ushort)(1 << controllerIndex);
            var controllerButton = new AssociatedControllerButtonCompiler(binding.KeyScanCode);
            // The key's own virtual global button for this layer, found through GetMappingsLayer
            // with the layer number as modeIndex.
            var virtualGlobalButton = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                controllerIndexBitmask, controllerButton, GetMappingsLayer((byte)modeIndex), true));
            // An invalid button skips this binding but returns true, so the layer keeps compiling
            // and the caller still runs PopulateMacroInfo for it.
            if (!virtualGlobalButton.IsValid())
            {
                Tracer.TraceWrite("CompilePeripheralBinding: GetVirtualGlobalButton failed", false);
                return true;
            }

            var conditions = new MaskItemConditionCollection((MaskItem)null);
            conditions[0].KeyScanCode = binding.KeyScanCode;
            // The condition's family follows the key: mouse keys get Mouse, every other key gets
            // Keyboard.
            conditions[0].ControllerFamily = binding.KeyScanCode.IsMouse ? ControllerFamily.Mouse : ControllerFamily.Keyboard;
            // If no relevant item comes back, the helper buttons below are not attached, and the
            // compilers still run with the empty list.
            var relevantItemsList = new MaskItemConditionCompilerCollection(conditions).GetRelevantItemsCollection().ToList();
            if (relevantItemsList.Count > 0)
            {
                // Only the first relevant item gets the key's virtual button and the helper
                // buttons.
                relevantItemsList[0].VirtualGlobalButton.SetVirtualGlobalButton(virtualGlobalButton);
                // The layer jump, double, triple, toggle and lock helpers of a digital button, as in
                // CompileGamepadBinding.
                VirtualGlobalButton item = relevantItemsList[0].VirtualGlobalButton;
                // Each pair requests another virtual button for the same key and device under a
                // helper mode, and the setter that attaches it to the item; the lock entry takes
                // its mode from GetMappingsLockLayer for this layer.
                var specialButtons = new (byte Mode, Action<VirtualGlobalDigitalButton> Attach)[]
                {
                    ((byte)ControllerButtonCaseTypeEnum.JumpToLayerVirtualMapping, item.SetJumpToLayerExecutedVirtualGlobalDigitalButton),
                    ((byte)ControllerButtonCaseTypeEnum.DoubleActivatorVirtualMapping, item.SetJumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton),
                    ((byte)ControllerButtonCaseTypeEnum.TripleActivatorVirtualMapping, item.SetJumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton),
                    ((byte)ControllerButtonCaseTypeEnum.SingleToggleVirtualMapping, item.SetJumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton),
                    (GetMappingsLockLayer((byte)modeIndex), item.SetMappingLockVirtualGlobalDigitalButton),
                };
                foreach (var specialButton in specialButtons)
                {
                    var digitalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                        controllerIndexBitmask, controllerButton, specialButton.Mode, true);
                    // A null or invalid helper button is left unattached without failing the
                    // binding.
                    if (digitalButton != null && digitalButton.IsValid())
                        specialButton.Attach(digitalButton);
                }
            }

            var controllerTypes = new List<ControllerTypeEnum> { controllerType };
            // Holds the device's bitmask, not its index, alongside its type, so the compilers see
            // exactly one source device.
            var controllerIndexes = new List<int> { controllerIndexBitmask };
            var keyboardData = new KeyboardData(bindingCollection.VirtualKeyboardRepeatRate, bindingCollection.VirtualKeyboardRepeatValue);
            var mouseData = new MouseData(bindingCollection.MouseSensitivity, bindingCollection.MouseDeflection, bindingCollection.MouseAcceleration, bindingCollection.WheelDeflection);
            // Max deflections are generated for this key on this layer, over the analyzer's total
            // layer count.
            MaxDeflectionData maxDeflectionData = PeriferalGenerateMaxDeflections(configDataAnalyzer.LayerTotal, bindingCollection, binding.KeyScanCode, (byte)modeIndex);
            VirtualDeviceSettings virtualDeviceSettings = layerCollection.VirtualDeviceSettings;
            Performance performance = configDataAnalyzer.Performance;
            MacroCompilerButtonBinding compiler = binding.MacroCompilerButtonBinding;

            // The 0x8000 form of the source, as for gamepad buttons.
            ushort[] buttons = { (ushort)(virtualGlobalButton.GetVirtualGlobalButtonIndex() + 1 | 0x8000), 0, 0, 0 };
            // All four controller masks stay zero; only the first button slot carries a condition.
            ushort[] controllerMasks = new ushort[4];
            // A binding without feature flags is written with 32 instead of zero.
            uint featureFlags = binding.FeatureFlags != 0 ? binding.FeatureFlags : 32u;
            // "skip" makes AddMacroToButtonTable skip PrintStatistics, so entries are printed only
            // when a trace tag is given.
            string sourceTrace = string.IsNullOrEmpty(traceWriteTag)
                ? "skip"
                : $"Source    -> {controllerType.GetLetter()} {controllerIndex}: {binding.KeyScanCode.Description}  (Activator)";

            // Each step adds an entry only if its mapping is present, it compiles and it produced
            // press bytes. A failed compile just moves on; only a failed add ends the binding with
            // false. Jump to layer is added with zero feature flags, no trace, and isJumpToLayer
            // set, so on the main layer its index lands in JumpToLayerCounter.
            if (binding.IsAnyActivatorJumpToLayerPresent &&
                compiler.CompileJumpToLayer(configDataAnalyzer.LayerTotal, ref controllerProfile, ref relevantItemsList, ref controllerTypes,
                    ref controllerIndexes, false, licenseData, virtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature,
                    ref needAdvancedMappingFeature, ref needRadialMenuFeature, performance, false, false, false, (byte)modeIndex) &&
                compiler.IsCompiledPressMacroBytesNotNull &&
                !AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref binding, ref slotMacroList, ref currentMacroIndex,
                    ref totalMacroSizeError, buttons, controllerMasks, VarMaxInUse, 0, 0, 0, false, true, false, false, false, "skip"))
                return false;

            // With none of the kind flags set, AddMacrosToList stores this entry's main-layer
            // index in MacroCounter.
            if (binding.IsFirstFourActivatorVirtualMappingPresentSkipJumpToLayer &&
                compiler.CompileActivators(ref controllerProfile, ref relevantItemsList, ref controllerTypes, ref controllerIndexes, false,
                    false, false, ref isCheatsExist, licenseData, mouseData, keyboardData, maxDeflectionData, virtualDeviceSettings,
                    ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, false,
                    performance, false, false, false, (byte)modeIndex) &&
                compiler.IsCompiledPressMacroBytesNotNull &&
                !AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref binding, ref slotMacroList, ref currentMacroIndex,
                    ref totalMacroSizeError, buttons, controllerMasks, VarMaxInUse, 0, 0, featureFlags, false, false, false, false, false, sourceTrace))
                return false;

            // isStartActivator is set, so the main-layer index goes to MacroCounterStartActivator.
            if (binding.IsStartActivatorVirtualMappingPresentSkipJumpToLayer &&
                compiler.CompileStartActivator(ref controllerProfile, false, ref relevantItemsList, ref controllerTypes, ref controllerIndexes,
                    false, false, false, ref isCheatsExist, licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings,
                    ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, false,
                    performance, false, false, false, (byte)modeIndex) &&
                compiler.IsCompiledPressMacroBytesNotNull &&
                !AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref binding, ref slotMacroList, ref currentMacroIndex,
                    ref totalMacroSizeError, buttons, controllerMasks, VarMaxInUse, 0, 0, featureFlags, false, false, false, true, false, sourceTrace))
                return false;

            if (binding.IsReleaseActivatorVirtualMappingPresentSkipJumpToLayer &&
                compiler.CompileReleaseActivator(ref controllerProfile, false, ref relevantItemsList, ref controllerTypes, ref controllerIndexes,
                    false, false, false, ref isCheatsExist, licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings,
                    ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, false,
                    performance, false, false, false, (byte)modeIndex) &&
                compiler.IsCompiledPressMacroBytesNotNull)
            {
                // A release activator runs its compiled press bytes on release, as in
                // CompileGamepadBinding.
                byte[] emptyPressMacroBytes = new byte[1];
                // The compiled press bytes become the release body. The one-byte press array has
                // length 1, so AddMacroToButtonTable keeps it as given rather than replacing it
                // with a bare m_ret.
                byte[] releaseActivatorMacroBytes = compiler.CompiledPressMacroBytes;
                // Only the first button condition is passed, the key's virtual button in its
                // 0x8000 form, with every controller mask zero.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref emptyPressMacroBytes,
                        ref releaseActivatorMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                        buttons[0], 0, 0, 0, 0, 0, 0, 0, VarMaxInUse, 0, 0, featureFlags, false, sourceTrace))
                    return false;

                // The add has already incremented macroCounter, so the written entry is one below
                // it: entry 40 leaves the counter at 41 and stores 40.
                if (modeIndex == 0)
                    compiler.MacroCounterReleaseActivator = (int)macroCounter - 1;
            }

            // True also when none of the four mappings produced an entry.
            return true;
        }
    }
}
