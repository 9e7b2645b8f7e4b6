/*
 * Compiles virtual global buttons for a controller group's peripheral profiles (keyboard, mouse,
 * consumer and system types) and collects per-layer mapping state for one controller button.
 * CompilePeripheralsVirtualGlobalButtons walks the group's profile entries in order, prepares each
 * peripheral's hardware map, then hands each matching virtual global digital button, with the
 * ConfigDataDigitalButtonInfo found for its key scan code, to the digital and mouse managers.
 * ConfigDataDigitalButtonInfo holds parallel per-layer arrays (index 0 is the base layer, higher
 * indexes are shift layers) that ProcessBinding fills one layer at a time. Layer 0 must be
 * processed first, because it is copied into every other layer, and shifts compare themselves with
 * lower layers to share group numbers. CreatePeriperalBindingsOnFly adds bindings for hotkey scan
 * codes that have none, and ControllerInfo supplies the layer count that sizes the arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Services;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using JalraLia.NET.Common.Utils;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using ControllerBindings = XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class ConfigDataAnalyzer
        {
            /// <summary>
            /// Returns false as soon as either manager fails; everything written through the ref
            /// parameters before that point stays written. Returns true when all peripheral entries
            /// compile, including when the collection holds no peripheral entries at all.
            /// </summary>
            private bool CompilePeripheralsVirtualGlobalButtons(byte controllerGroupIndex,
                ControllerProfileInfoCollection controllerInfo, ref JALRALIA_KERNEL_REMAP[,] remap,
                ref REWASD_CONTROLLER_PROFILE controllerProfile,
                MainXBBindingCollection bindingCollection, ref uint currentVirtualGlobalButtonIndex,
                ref VirtualGlobalButtons virtualGlobalButtons,
                ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons,
                ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList,
                ref uint currentMacroIndex, LicenseData licenseData, ref bool skippedAdvancedMapping, ref bool unmappingPresent,
                string traceWriteTag)
            {
                // Works on a copy so the group index can advance once per profile entry, whatever
                // its type.
                var localControllerGroupIndex = controllerGroupIndex;
                foreach (var controllerProfileInfo in controllerInfo.ControllerProfileInfos)
                {
                    // Only the listed peripheral types are compiled here. Every other entry still
                    // takes a group index slot, which keeps the index in step with each entry's
                    // position in ControllerProfileInfos.
                    switch (controllerProfileInfo.ControllerType)
                    {
                        case ControllerTypeEnum.EngineController_Keyboard:
                        case ControllerTypeEnum.Keyboard:
                        case ControllerTypeEnum.EngineController_Mouse:
                        case ControllerTypeEnum.EngineController_MouseTouchpad:
                        case ControllerTypeEnum.Mouse:
                        case ControllerTypeEnum.Consumer:
                        case ControllerTypeEnum.System:
                            break;
                        default:
                            localControllerGroupIndex++;
                            continue;
                    }

                    // One bit per group slot, for example slot 2 gives 1 << 2 = 4. Virtual global
                    // buttons are matched against this exact value, so a button whose bitmask
                    // names several controllers is not picked up here.
                    var controllerIndexBitmask = (ushort)(1 << localControllerGroupIndex);
                    var controllerInfo2 =
                        FindControllerInfo(localControllerGroupIndex, controllerProfileInfo.Id,
                            controllerProfileInfo.ControllerType);
                    // The hardware profile map is prepared before any virtual global button of
                    // this entry is compiled.
                    PreparePeripheralHardwareProfileMap(LayerTotal, bindingCollection, ref remap, ref controllerProfile,
                        controllerProfileInfo, licenseData, localControllerGroupIndex, ref unmappingPresent,
                        ref skippedAdvancedMapping, traceWriteTag);
                    // Keeps only non-null, valid entries that belong to this controller's bitmask
                    // and have the fixed Mode value in the query. ToList materializes the
                    // selection before the loop, so the loop works on a fixed set of entries.
                    foreach (var baseVirtualGlobalDigitalButton in (from x in virtualGlobalButtons.VirtualGlobalDigitalButtonsDictionary
                             where x.Value != null && x.Value.IsValid() && x.Value.ControllerIndexBitmask ==
                             controllerIndexBitmask && x.Value.Mode ==
                             50 + 100
                             select x).ToList())
                    {
                        // Stays null when no ControllerInfo was found or the button is not a key
                        // scan code. In that case the manager receives no per-button layer
                        // information.
                        ConfigDataDigitalButtonInfo? configDataDigitalButtonInfo = null;
                        if (controllerInfo2 != null && baseVirtualGlobalDigitalButton.Value.ControllerButton.IsKeyScanCode)
                        {
                            configDataDigitalButtonInfo =
                                controllerInfo2.DigitalButtonInfoList.Find(x =>
                                    x.ControllerButton.KeyScanCode ==
                                    baseVirtualGlobalDigitalButton.Value.ControllerButton.KeyScanCode);
                        }

                        // The shared virtual global button index, macro counters and slot macro
                        // list advance through these ref arguments across all buttons and all
                        // controllers in the group.
                        if (!CompileVirtualGlobalDigitalButtonManager(LayerTotal,
                                ref currentVirtualGlobalButtonIndex, bindingCollection,
                                baseVirtualGlobalDigitalButton.Value, ref virtualGlobalButtons,
                                ref radialMenuVirtualGlobalButtons, controllerProfileInfo.ControllerType,
                                localControllerGroupIndex, ref controllerProfile, licenseData,
                                ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                                _virtualGlobalButtonProcessOffset, _virtualGlobalButtonReleaseOffset,
                                configDataDigitalButtonInfo))
                        {
                            Tracer.TraceWrite("CompilePeripheralsVirtualGlobalButtons: CompileVirtualGlobalDigitalButtonManager failed");
                            return false;
                        }
                    }

                    // Mouse types get a second pass that compiles their mouse-specific virtual
                    // global buttons after the digital ones.
                    if (controllerProfileInfo.ControllerType.IsMouse() &&
                        !CompileMouseVirtualGlobalButtonManager(LayerTotal, bindingCollection,
                            ref currentVirtualGlobalButtonIndex,
                            ref virtualGlobalButtons, controllerProfileInfo.ControllerType, localControllerGroupIndex,
                            ref controllerProfile,
                            ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
                    {
                        Tracer.TraceWrite("CompilePeripheralsVirtualGlobalButtons: CompileMouseStickVirtualGlobalButtonManager failed");
                        return false;
                    }

                    // Also advanced for peripheral entries, matching the skip branch above.
                    localControllerGroupIndex++;
                }

                return true;
            }

            /// <summary>
            /// Appends a binding to categoryBindings for each hotkey key scan code that has none
            /// yet. Buttons that are not key scan codes are skipped. For keyboard controller types,
            /// non-keyboard scan codes are skipped too. Bindings added during the loop are seen by
            /// the duplicate check, so a code listed twice is added only once.
            /// </summary>
            private void CreatePeriperalBindingsOnFly(
                List<ControllerBindings.ControllerBinding> categoryBindings,
                List<AssociatedControllerButton> hotkeyCollection,
                MainXBBindingCollection bindingCollection, ControllerTypeEnum controllerType
        )
            {
                // An empty hotkey list, or a missing target or collection, leaves categoryBindings
                // unchanged.
                if (hotkeyCollection.Count == 0 || bindingCollection == null ||
                    categoryBindings == null)
                {
                    return;
                }

                foreach (var associatedControllerButton in hotkeyCollection)
                {
                    if (!associatedControllerButton.IsKeyScanCode)
                    {
                        continue;
                    }

                    if (controllerType.IsAnyKeyboardTypes() &&
                        !associatedControllerButton.KeyScanCode.IsKeyboard)
                    {
                        continue;
                    }

                    // A binding counts as a duplicate only when its own controller button is a key
                    // scan code with the same code.
                    if (categoryBindings.Exists(x =>
                            x.XBBinding?.ControllerButton?.IsKeyScanCode == true &&
                            x.XBBinding.KeyScanCode == associatedControllerButton.KeyScanCode))
                    {
                        continue;
                    }

                    // Each new binding is created against bindingCollection and attached to its
                    // ControllerBindings.
                    var massComprissorXBBinding =
                        new XBBinding(bindingCollection, associatedControllerButton.KeyScanCode);
                    categoryBindings.Add(new ControllerBindings.ControllerBinding(
                        associatedControllerButton.KeyScanCode, massComprissorXBBinding,
                        bindingCollection.ControllerBindings));
                }
            }

            /// <summary>
            /// Same filtering and de-duplication as the list overload, applied to every list in the
            /// dictionary. Because the duplicate check sees earlier additions, a code that appears
            /// under several keys is added only once.
            /// </summary>
            private void CreatePeriperalBindingsOnFly(
                List<ControllerBindings.ControllerBinding> categoryBindings,
                Dictionary<string, List<AssociatedControllerButton>> hotkeyCollection,
                MainXBBindingCollection bindingCollection, ControllerTypeEnum controllerType
            )
            {
                if (hotkeyCollection.Count == 0 || hotkeyCollection.Values.Count == 0 || bindingCollection == null ||
                    categoryBindings == null)
                {
                    return;
                }

                // The dictionary keys are not used; only the button lists are read.
                foreach (var associatedControllerButtons in hotkeyCollection.Values)
                {
                    foreach (var associatedControllerButton in associatedControllerButtons)
                    {
                        if (!associatedControllerButton.IsKeyScanCode)
                        {
                            continue;
                        }

                        if (controllerType.IsAnyKeyboardTypes() &&
                            !associatedControllerButton.KeyScanCode.IsKeyboard)
                        {
                            continue;
                        }

                        if (categoryBindings.Exists(x =>
                                x.XBBinding?.ControllerButton?.IsKeyScanCode == true &&
                                x.XBBinding.KeyScanCode == associatedControllerButton.KeyScanCode))
                        {
                            continue;
                        }

                        var massComprissorXBBinding =
                            new XBBinding(bindingCollection, associatedControllerButton.KeyScanCode);
                        categoryBindings.Add(new ControllerBindings.ControllerBinding(
                            associatedControllerButton.KeyScanCode, massComprissorXBBinding,
                            bindingCollection.ControllerBindings));
                    }
                }
            }
        }

        /// <summary>
        /// Per-layer state of one controller button. Each public array has one slot per layer,
        /// index 0 being the base layer. Callers run ProcessBinding for layer 0 and then for the
        /// shift layers in rising order, and read the results through the Is* properties and
        /// GetMappingUnLockLayers.
        /// </summary>
        public class ConfigDataDigitalButtonInfo
        {
            private int _layerTotal;
            private int _layerMax;
            private ControllerInfo _controller;
            private AssociatedControllerButtonCompiler _controllerButton;
            /// <summary>
            /// -1 means no service button index could be resolved; see IsServiceButtonValid.
            /// </summary>
            private int _serviceButtonIndex;

            public bool[] VirtualMappingPresent;
            /// <summary>
            /// Group number per layer: 0 means no virtual mapping, and layers whose virtual
            /// mappings are equal share a number. For example, if layer 0 has 1 and layer 2 copies
            /// layer 0's mappings, layer 2 also gets 1; a different mapping gets 2.
            /// </summary>
            public byte[] VirtualMappingsMap;
            /// <summary>
            /// Written only for shift layers, from the binding's do-not-inherit flag.
            /// </summary>
            public bool[] DoNotInherit;
            public bool[] MaskVirtualMappingPresent;
            public bool[] HwUnmapped;
            public bool[] HwRemapped;
            public bool[] HwRemappedOrUnmapped;
            /// <summary>
            /// Group numbers for hardware remaps, assigned the same way as VirtualMappingsMap but
            /// compared by hardware mappings.
            /// </summary>
            public byte[] HwRemapsMap;
            public bool[] JumpToLayerPresent;
            public bool[] MaskJumpToLayerPresent;
            /// <summary>
            /// Overwritten by every ProcessBinding call, so it reflects the last layer processed.
            /// </summary>
            public bool CompileSlotManager;

            private uint _baseVirtualGlobalButtonIndex;
            /// <summary>
            /// Kept separately because 0 is a valid index; the flag is set only by
            /// SetBaseGlobalVirtualButtonIndex.
            /// </summary>
            private bool _baseVirtualGlobalButtonIndexPresent;
            private VirtualGlobalButton _baseVirtualGlobalButton;

            public int LayerTotal => _layerTotal;
            public int LayerMax => _layerMax;

            /// <summary>
            /// The aggregate properties below report true when any layer has the flag set.
            /// </summary>
            public bool IsVirtualMappingPresent
            {
                get { return VirtualMappingPresent.Any(x => x); }
            }

            public bool IsMaskVirtualMappingPresent
            {
                get { return MaskVirtualMappingPresent.Any(x => x); }
            }

            public bool IsAnyVirtualMappingPresent
            {
                get { return IsVirtualMappingPresent || IsMaskVirtualMappingPresent; }
            }

            public bool IsHwUnmapped
            {
                get { return HwUnmapped.Any(x => x); }
            }

            /// <summary>
            /// Also requires a gamepad button, so remap flags on any other kind of button do not
            /// count here.
            /// </summary>
            public bool IsHwRemapped
            {
                get { return _controllerButton.IsGamepad && HwRemapped.Any(x => x); }
            }

            public bool IsHwRemappedOrUnmapped
            {
                get { return IsHwUnmapped || IsHwRemapped; }
            }

            public bool IsJumpToLayerPresent
            {
                get { return JumpToLayerPresent.Any(x => x); }
            }

            public bool IsMaskJumpToLayerPresent
            {
                get { return MaskJumpToLayerPresent.Any(x => x); }
            }

            public bool IsAnyJumpToLayerPresent
            {
                get { return IsJumpToLayerPresent || IsMaskJumpToLayerPresent; }
            }

            public AssociatedControllerButtonCompiler ControllerButton
            {
                get => _controllerButton;
            }

            public ControllerInfo Controller
            {
                get => _controller;
            }

            /// <summary>
            /// Trace text of the button's per-layer state, one digit per layer: virtual mapping,
            /// mask virtual mapping, hardware unmap, hardware remap, jump to layer.
            /// </summary>
            public string GetBitmaskInfo()
            {
                // Null arrays print "-", so trace output also works for an instance whose
                // constructor returned before the arrays were created.
                static string Layers(bool[] values) => values == null ? "-" : string.Concat(values.Select(x => x ? '1' : '0'));
                return $"service {_serviceButtonIndex}, virtual {Layers(VirtualMappingPresent)}, mask {Layers(MaskVirtualMappingPresent)}, " +
                       $"unmap {Layers(HwUnmapped)}, remap {Layers(HwRemapped)}, jump {Layers(JumpToLayerPresent)}, slot manager {CompileSlotManager}";
            }

            public bool IsServiceButtonValid => _serviceButtonIndex != -1;
            public int ServiceButtonIndex => _serviceButtonIndex;

            public uint BaseVirtualGlobalButtonIndex
            {
                get => _baseVirtualGlobalButtonIndex;
            }

            public bool IsBaseVirtualGlobalButtonIndexPresent
            {
                get => _baseVirtualGlobalButtonIndexPresent;
            }

            VirtualGlobalButton? BaseVirtualGlobalButton => _baseVirtualGlobalButton;

            /// <summary>
            /// The default instance made by the constructor does not count on its own; the button
            /// must report itself as global analog or global digital.
            /// </summary>
            public bool IsBaseVirtualGlobalButtonPresent
            {
                get => (_baseVirtualGlobalButton != null &&
                        (_baseVirtualGlobalButton.IsGlobalAnalog || _baseVirtualGlobalButton.IsGlobalDigital));
            }

            /// <summary>
            /// On a null controller or an unset button, it traces an error and returns before the
            /// arrays are created and with the service index still -1.
            /// </summary>
            public ConfigDataDigitalButtonInfo(ControllerInfo controller,
                AssociatedControllerButtonCompiler? controllerButton)
            {
                _serviceButtonIndex = -1;
                if (controller == null)
                {
                    Tracer.TraceWrite("ConfigDataDigitalButtonInfo:Init: Error! Controller is NULL");
                    return;
                }

                if (controllerButton == null || controllerButton.IsSet == false)
                {
                    Tracer.TraceWrite("ConfigDataDigitalButtonInfo:Init: Error! ControllerButton is Invalid");
                    return;
                }

                _baseVirtualGlobalButton = new VirtualGlobalButton();
                _controller = controller;
                // Stores a clone, so later changes to the caller's button object do not reach this
                // instance.
                _controllerButton = controllerButton.Clone();
                _layerTotal = _controller.LayerTotal;
                // Highest layer index; for example, 4 layers give indexes 0 to 3.
                _layerMax = _layerTotal - 1;
                CreateBlankInstance();

                // For gamepads, the index comes from the gamepad button table. Physical trackpad
                // taps with no valid index are left at -1 without tracing an error.
                if (_controller.ControllerType.IsGamepad())
                {
                    if (IsGamepadButtonIndexValid(_controllerButton.GamepadButton, controller.ControllerType))
                    {
                        _serviceButtonIndex =
                            GetGamepadButtonIndex(_controllerButton.GamepadButton, controller.ControllerType);
                    }
                    else
                    {
                        if (_controllerButton.GamepadButton.IsAnyPhysicalTrackPadTap() == false)
                        {
                            Tracer.TraceWrite("ConfigDataDigitalButtonInfo:Init: Error! IsGamepadButtonIndexValid return FALSE. " +
                                              $"GamepadButton {_controllerButton.GamepadButton}");
                        }
                    }
                }

                // Runs after the gamepad branch, so for a type matching both checks this value
                // replaces the gamepad one. Mouse scan codes use the mouse service button lookup,
                // and all other scan codes use the general scan code index.
                if (_controller.ControllerType.IsAnyKeyboardTypesOrMouse())
                {
                    _serviceButtonIndex = _controllerButton.KeyScanCode.IsMouse
                        ? (int)KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(_controllerButton.KeyScanCode)
                        : KeyScanCodeV2.GetIndex(_controllerButton.KeyScanCode);
                }
            }

            /// <summary>
            /// Replaces every per-layer array with a new one built for _layerTotal layers. Calling
            /// it again discards all results from earlier ProcessBinding calls.
            /// </summary>
            public void CreateBlankInstance()
            {
                JumpToLayerPresent = BelsaZo.GeneratorUtils.CreateInitializedArray<bool>(_layerTotal);
                VirtualMappingPresent = BelsaZo.GeneratorUtils.CreateInitializedArray<bool>(_layerTotal);
                VirtualMappingsMap = BelsaZo.GeneratorUtils.CreateInitializedArray<byte>(_layerTotal);
                DoNotInherit = BelsaZo.GeneratorUtils.CreateInitializedArray<bool>(_layerTotal);
                HwUnmapped = BelsaZo.GeneratorUtils.CreateInitializedArray<bool>(_layerTotal);
                HwRemapped = BelsaZo.GeneratorUtils.CreateInitializedArray<bool>(_layerTotal);
                HwRemappedOrUnmapped = BelsaZo.GeneratorUtils.CreateInitializedArray<bool>(_layerTotal);
                HwRemapsMap = BelsaZo.GeneratorUtils.CreateInitializedArray<byte>(_layerTotal);
                MaskVirtualMappingPresent = BelsaZo.GeneratorUtils.CreateInitializedArray<bool>(_layerTotal);
                MaskJumpToLayerPresent = BelsaZo.GeneratorUtils.CreateInitializedArray<bool>(_layerTotal);
            }

            /// <summary>
            /// Also marks the index as present, so IsBaseVirtualGlobalButtonIndexPresent becomes
            /// true even when the index is 0.
            /// </summary>
            public void SetBaseGlobalVirtualButtonIndex(uint baseVirtualGlobalButtonIndex)
            {
                _baseVirtualGlobalButtonIndex = baseVirtualGlobalButtonIndex;
                _baseVirtualGlobalButtonIndexPresent = true;
            }

            public void SetBaseGlobalVirtualButton(VirtualGlobalButton baseVirtualGlobalButton)
            {
                _baseVirtualGlobalButton = baseVirtualGlobalButton;
            }

            /// <summary>
            /// Records the binding's flags for one layer. Layer 0 overwrites every shift layer with
            /// its own values, so it must be processed before the shifts. A shift layer reads group
            /// numbers from lower layers and looks up their bindings in bindingCollection. Returns
            /// false only for a null binding or an out-of-range layer.
            /// </summary>
            public bool ProcessBinding(ControllerTypeEnum controllerType, MainXBBindingCollection bindingCollection,
                LicenseData licenseData, byte modeIndex, XBBinding binding, bool compileSlotManager = false)
            {
                if (binding == null)
                {
                    Tracer.TraceWrite("ConfigDataDigitalButtonInfo:ProcessBinding: Error! Binding is NULL");
                    return false;
                }

                // For example, with 4 layers, modeIndex 4 is rejected while 0 to 3 are accepted.
                if (modeIndex >= _layerTotal)
                {
                    Tracer.TraceWrite($"ConfigDataDigitalButtonInfo:ProcessBinding: Error! Invalid ModeIndex: {modeIndex}");
                    return false;
                }

                CompileSlotManager = compileSlotManager;

                var remappedOrUnmapped = false;
                // Hardware remap is tracked only for gamepad controllers that are neither Steam
                // nor Flydigi types, and only when the bound button itself is a gamepad button.
                var bindingIsGamepadButton = binding.ControllerButton.IsGamepad;
                var gamepadCanBeRemapped = Controller.ControllerType.IsGamepad() &&
                                           !Controller.ControllerType.IsAnySteam() &&
                                           !Controller.ControllerType.IsFlydigi() &&
                                           bindingIsGamepadButton;
                // For Azeron controllers, every hardware remap and unmap flag is left untouched by
                // this method.
                var bindingIsNotAzeron = !Controller.ControllerType.IsAnyAzeron();
                if (bindingIsNotAzeron)
                {
                    if (gamepadCanBeRemapped)
                    {
                        // Without the advanced feature or an allowing controller type, the flag
                        // keeps its earlier value. For a shift layer, that value can be the one
                        // copied from layer 0.
                        if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() ||
                            licenseData.IsAdvancedMappingFeatureUnlocked == true)
                        {
                            HwRemapped[modeIndex] = binding.IsRemaped;
                        }

                        if (HwRemapped[modeIndex])
                        {
                            remappedOrUnmapped = true;
                        }
                    }

                    // Unmapping is also recorded for engine keyboards, and for engine mice when
                    // the button is a digital mouse scan code, even without the advanced feature.
                    if (licenseData.IsAdvancedMappingFeatureUnlocked == true ||
                        controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature()
                        || controllerType.IsEngineKeyboard()
                        || (controllerType.IsAnyEngineMouse() && binding.ControllerButton.IsKeyScanCode &&
                            binding.ControllerButton.KeyScanCode.IsMouseDigital)
                    )
                    {
                        HwUnmapped[modeIndex] = binding.IsUnmapped;
                    }

                    if (HwUnmapped[modeIndex])
                    {
                        remappedOrUnmapped = true;
                    }

                    // Reflects only this layer's own remap or unmap, before any inheritance below.
                    HwRemappedOrUnmapped[modeIndex] = remappedOrUnmapped;
                }

                VirtualMappingPresent[modeIndex] = binding.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer;
                // Jump-to-layer is not recorded for trackpad direction buttons on Steam
                // controllers.
                if (!(binding.GamepadButton.IsAnyPhysicalTrackPadDirection() && Controller.ControllerType.IsAnySteam()))
                {
                    JumpToLayerPresent[modeIndex] = binding.IsAnyActivatorJumpToLayerPresent;
                }

                // Base layer: assigns group 1 when present, then copies its state to every shift
                // layer. This sets the default that later shift calls can override.
                if (modeIndex == 0)
                {
                    if (VirtualMappingPresent[0])
                    {
                        VirtualMappingsMap[0] = 1;
                    }

                    if (bindingIsNotAzeron && HwRemapped[0] && gamepadCanBeRemapped)
                    {
                        HwRemapsMap[0] = 1;
                    }

                    // The do-not-inherit and jump-to-layer arrays are not copied to the shifts.
                    for (var index = 1; index <= _layerMax; index++)
                    {
                        VirtualMappingPresent[index] = VirtualMappingPresent[0];
                        VirtualMappingsMap[index] = VirtualMappingsMap[0];

                        if (bindingIsNotAzeron)
                        {
                            HwUnmapped[index] = HwUnmapped[0];

                            if (gamepadCanBeRemapped)
                            {
                                HwRemapped[index] = HwRemapped[0];
                                HwRemapsMap[index] = HwRemapsMap[0];
                            }

                            HwRemappedOrUnmapped[index] = HwRemappedOrUnmapped[0];
                        }
                    }
                }
                else // modeIndex > 0 - shifters
                {
                    DoNotInherit[modeIndex] = binding.IsDoNotInheritPresent;

                    // A shift with no mapping of its own inherits layer 0's virtual and hardware
                    // state.
                    if (VirtualMappingPresent[modeIndex] == false && HwRemapped[modeIndex] == false &&
                        HwUnmapped[modeIndex] == false)
                    {
                        VirtualMappingPresent[modeIndex] = VirtualMappingPresent[0];
                        VirtualMappingsMap[modeIndex] = VirtualMappingsMap[0];

                        if (bindingIsNotAzeron)
                        {
                            HwUnmapped[modeIndex] = HwUnmapped[0];

                            if (gamepadCanBeRemapped)
                            {
                                HwRemapped[modeIndex] = HwRemapped[0];
                            }
                        }
                    }
                    else
                    {
                        // A shift with its own virtual mapping reuses the group number of the
                        // first lower layer whose binding has equal virtual mappings, or else
                        // takes one more than the highest group number seen.
                        if (VirtualMappingPresent[modeIndex])
                        {
                            bool found = false;
                            // Starts from layer 0's number, so a first distinct mapping on a shift
                            // gets at least 1. For example, with maps [0, 0] on layers 0 and 1,
                            // layer 2 gets 0 + 1 = 1.
                            var VirtualMappingsMapMax = VirtualMappingsMap[0];
                            for (var index = 0; index < modeIndex; index++)
                            {
                                if (VirtualMappingsMap[index] == 0)
                                {
                                    continue;
                                }

                                if (VirtualMappingsMap[index] > VirtualMappingsMapMax)
                                {
                                    VirtualMappingsMapMax = VirtualMappingsMap[index];
                                }

                                // Layer 0's binding comes from the main collection.
                                if (index == 0)
                                {
                                    var bndg = binding.ControllerButton.IsGamepad
                                        ? bindingCollection.TryGetValue(binding.GamepadButton)
                                        : bindingCollection.GetXBBindingByKeyScanCodeButton(binding.KeyScanCode);

                                    if (!(bndg != null && bndg.EqualsByVirtualMappings(binding)))
                                    {
                                        continue;
                                    }

                                    VirtualMappingsMap[modeIndex] = VirtualMappingsMap[0];
                                    found = true;

                                    break;
                                }

                                // Shift collections are offset by one from the layer index: layer
                                // 1 is ShiftXBBindingCollections[0].
                                var bndg1 = binding.ControllerButton.IsGamepad
                                    ? bindingCollection.ShiftXBBindingCollections[index - 1]
                                        .TryGetValue(binding.GamepadButton)
                                    : bindingCollection.ShiftXBBindingCollections[index - 1]
                                        .GetXBBindingByKeyScanCodeButton(binding.KeyScanCode);

                                if (!(bndg1 != null && bndg1.EqualsByVirtualMappings(binding)))
                                {
                                    continue;
                                }

                                VirtualMappingsMap[modeIndex] = VirtualMappingsMap[index];
                                found = true;
                                break;
                            }

                            // When nothing matches, the loop has scanned every lower layer, so the
                            // new number is above all earlier groups. For example, maps [1, 2] on
                            // layers 0 and 1 give layer 2 the number 3.
                            if (!found)
                            {
                                VirtualMappingsMap[modeIndex] = (byte)(VirtualMappingsMapMax + 1);
                            }

                            // A virtual mapping with no hardware remap or unmap on this layer
                            // clears the hardware flags that layer 0 copied in earlier.
                            if (bindingIsNotAzeron && !remappedOrUnmapped)
                            {
                                HwUnmapped[modeIndex] = false;
                                HwRemapped[modeIndex] = false;
                                HwRemappedOrUnmapped[modeIndex] = false;
                                HwRemapsMap[modeIndex] = 0;
                            }
                        }
                        else
                        {
                            // The opposite case: a hardware remap or unmap without its own virtual
                            // mapping drops the virtual mapping inherited from layer 0.
                            if (bindingIsNotAzeron && remappedOrUnmapped)
                            {
                                VirtualMappingPresent[modeIndex] = false;
                                VirtualMappingsMap[modeIndex] = 0;
                            }
                        }

                        // Hardware remap groups follow the same reuse-or-next-number rule,
                        // comparing bindings by hardware mappings instead.
                        if (bindingIsNotAzeron && HwRemapped[modeIndex] && gamepadCanBeRemapped)
                        {
                            var found = false;
                            var HwRemapsMapMax = HwRemapsMap[0];
                            for (var index = 0; index < modeIndex; index++)
                            {
                                if (HwRemapsMap[index] == 0)
                                {
                                    continue;
                                }

                                if (HwRemapsMap[index] > HwRemapsMapMax)
                                {
                                    HwRemapsMapMax = HwRemapsMap[index];
                                }

                                if (index == 0)
                                {
                                    var bndg = binding.ControllerButton.IsGamepad
                                        ? bindingCollection.TryGetValue(binding.GamepadButton)
                                        : bindingCollection.GetXBBindingByKeyScanCodeButton(binding.KeyScanCode);

                                    if (!(bndg != null && bndg.EqualsByHardwareMappings(binding)))
                                    {
                                        continue;
                                    }

                                    HwRemapsMap[modeIndex] = HwRemapsMap[0];
                                    found = true;
                                    break;
                                }

                                var bndg1 = binding.ControllerButton.IsGamepad
                                    ? bindingCollection.ShiftXBBindingCollections[index - 1]
                                        .TryGetValue(binding.GamepadButton)
                                    : bindingCollection.ShiftXBBindingCollections[index - 1]
                                        .GetXBBindingByKeyScanCodeButton(binding.KeyScanCode);

                                if (!(bndg1 != null && bndg1.EqualsByHardwareMappings(binding)))
                                {
                                    continue;
                                }

                                HwRemapsMap[modeIndex] = HwRemapsMap[index];
                                found = true;

                                break;
                            }

                            if (!found)
                            {
                                HwRemapsMap[modeIndex] = (byte)(HwRemapsMapMax + 1);
                            }
                        }
                    }
                }

                return true;
            }


            /// <summary>
            /// Lists the other layers that do not share currentLayer's virtual mapping group, or
            /// that have a mask virtual mapping or mask jump-to-layer flag. For example, maps [1,
            /// 1, 2] with currentLayer 0 give [2].
            /// </summary>
            public List<byte> GetMappingUnLockLayers(byte currentLayer, bool repressButtonForShift)
            {
                var mappingUnLockLayers = new List<byte>();

                // Returns an empty list for an out-of-range layer, a layer without virtual
                // mapping, or when re-pressing for shift is off.
                if (currentLayer >= _layerTotal || VirtualMappingsMap[currentLayer] == 0 || !repressButtonForShift)
                {
                    return mappingUnLockLayers;
                }

                for (var index = 0; index <= _layerMax; index++)
                {
                    if (index != currentLayer)
                    {
                        if (VirtualMappingsMap[index] != VirtualMappingsMap[currentLayer] ||
                            MaskVirtualMappingPresent[index] || MaskJumpToLayerPresent[index])
                        {
                            if (mappingUnLockLayers.All(x => x != index))
                            {
                                mappingUnLockLayers.Add((byte)index);
                            }
                        }
                    }
                }

                return mappingUnLockLayers;
            }
        }

        public partial class ControllerInfo
        {
            private int _layerTotal;
            private byte _controllerIndex;
            private ushort _controllerIndexBitmask;
            private UInt64 _id;
            private ControllerTypeEnum _controllerType;
            private byte _gamepadIndex;
            private byte _keyboardIndex;
            private byte _mouseIndex;
            private List<ConfigDataDigitalButtonInfo> _digitalButtonInfoList;
            public JALRALIA_KERNEL_REMAP[] Remap;
            public Dictionary<int, byte[]> RemapBytesList;

            private UInt64 _gamepadBitmask;
            private UInt64 _mouseBitmask;
            private UInt64[] _keyboardBitmask;

            private uint _baseVirtualGlobalButtons;
            private uint _totalBaseVirtualGlobalButtons;

            /// <summary>
            /// ConfigDataDigitalButtonInfo sizes its per-layer arrays from this value, and its
            /// highest layer index is this value minus one.
            /// </summary>
            public int LayerTotal
            {
                get => _layerTotal;
            }

            public byte ControllerIndex
            {
                get => _controllerIndex;
            }

            public ushort ControllerIndexBitmask
            {
                get => _controllerIndexBitmask;
            }

            public UInt64 Id
            {
                get => _id;
            }

            public ControllerTypeEnum ControllerType
            {
                get => _controllerType;
            }

            public byte GamepadIndex
            {
                get => _gamepadIndex;
            }

            public byte KeyboardIndex
            {
                get => _keyboardIndex;
            }
        }
    }
}
