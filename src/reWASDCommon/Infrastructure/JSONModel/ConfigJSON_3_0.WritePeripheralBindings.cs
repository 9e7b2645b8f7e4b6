/*
 * Writes one keyboard or mouse peripheral's bindings, with its shift layers, into the 3.0 JSON
 * config. WritePeripheralBindingsToFile first fetches the peripheral JSON root, its device list
 * and its hardware list. It then works out from the bindings and the shift modifier keys which
 * hardware entries (standard keyboard, multimedia keyboard, mouse) are needed, creates them, and
 * writes keyboard and mouse settings onto each. Next it adds masks for key and mouse-digital
 * bindings and for mouse stick and scroll bindings, base layer before shift layers, advancing the
 * caller's shared maskCounter once per mask. Last, it writes the binding collections and the
 * hardware bindings for the base layer and then for each shift. Every failure is traced and
 * returns false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using reWASDEngine;
using reWASDConfigJSON_3_0;
using reWASDCommon.Infrastructure.JSONModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Maps an int key to the modifier record for that layer. Unlike the base TryGetValue(key,
        /// out value), this overload returns the value directly.
        /// </summary>
        private class ShiftModificatorDictionary : Dictionary<int, ShiftModificator>
        {
            public new ShiftModificator TryGetValue(int key)
            {
                // A missing key gives null instead of throwing KeyNotFoundException. Callers must
                // therefore treat null as "no modifier for this layer".
                return !ContainsKey(key) ? null : this[key];
            }
        }

        /// <summary>
        /// A modifier button record that also carries its layer number, a link back to the
        /// dictionary holding it, and a toggle flag. The IsKeyScanCode and KeyScanCode members used
        /// by the checks below come from AssociatedControllerButton.
        /// </summary>
        private class ShiftModificator : AssociatedControllerButton
        {
            public int LayerNum { get; set; }

            public ShiftModificatorDictionary HostCollection { get; set; }

            public bool IsToggle { get; set; }

            /// <summary>
            /// Only stores the host reference and layer number. It does not insert itself into
            /// hostCollection, so the caller must add it under the right key.
            /// </summary>
            public ShiftModificator(ShiftModificatorDictionary hostCollection, int layerNum)
            {
                HostCollection = hostCollection;
                LayerNum = layerNum;
            }
        }

        /// <summary>
        /// Returns true on success, including when there is nothing to write, and false as soon as
        /// any lookup or write fails. maskCounter is shared with other writers, so the mask ids
        /// added here continue from wherever the caller left it. deviceIndex is scaled by ten to
        /// form hardware ids, and is also the base for each mask's target device index.
        /// </summary>
        private bool WritePeripheralBindingsToFile(byte groupIndex, byte deviceIndex, bool isMouse, ref uint maskCounter,
          ControllerFamily controllerFamily, MainXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators, bool writeRadialMenuShift)
        {
            // The three JSON lookups are checked in order and each aborts on null. The devices
            // result is only tested here and is not kept. The hardware list is kept for the
            // "already exists" checks further down.
            var peripheralRewasdJson = JsonGet(true);
            if (peripheralRewasdJson == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json peripheral object is NULL (error, skip saving config file)", false);
                return false;
            }

            if (JsonGetDevices(ref peripheralRewasdJson, true) == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json peripheral devices is NULL (error, skip saving config file)", false);
                return false;
            }

            var hardware = JsonGetDevicesHardwareList(ref peripheralRewasdJson, true);
            if (hardware == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json peripheral hardware is NULL (error, skip saving config file)", false);
                return false;
            }

            if (bindings == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: peripheral binding is NULL (error, skip saving config file)", false);
                return false;
            }

            // Only the Keyboard and Mouse families are accepted. This check runs after the JSON
            // lookups, so a missing JSON node is reported before a wrong family.
            if (controllerFamily != ControllerFamily.Keyboard && controllerFamily != ControllerFamily.Mouse)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: wrong peripheral type", false);
                return false;
            }

            // True when mouse digital bindings exist in the base layer or in any shift collection
            // returned by FilterShiftXBBindingCollections, which is called with the negation of
            // writeRadialMenuShift.
            bool isIndentityActive = bindings.IsControllerBindingsMouseDigitalPresent ||
                                     (bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Count > 0 &&
                                      bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Any(
                                          x => x.IsControllerBindingsMouseDigitalPresent));

            // True when a mouse direction or scroll binding has a virtual activator mapping or is
            // unmapped, in the base layer or a filtered shift. It is also true when the
            // MouseDirectionalGroup of the base layer or of a filtered shift is itself unmapped.
            bool isDirectionalGestureMouseActive = bindings.Any(x => (x.GamepadButton.IsMouseDirection() || x.GamepadButton.IsMouseScroll()) &&
                                                                     (x.IsAnyActivatorVirtualMappingPresent || x.IsUnmapped)) ||
                                                   (bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Count > 0 &&
                                         bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Any(col =>
                                             col.Any(item => (item.GamepadButton.IsMouseDirection() || item.GamepadButton.IsMouseScroll()) && (item.IsAnyActivatorVirtualMappingPresent || item.IsUnmapped)))) ||
                                         bindings.MouseDirectionalGroup.IsUnmapped ||
                                         (bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Count > 0 &&
                                          bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Any(col =>
                                              col.MouseDirectionalGroup.IsUnmapped));

            // Standard and system keyboard bindings count together, because both are served by the
            // same Standard keyboard hardware entry below.
            bool isStandardKeyboardActive = bindings.IsControllerBindingsKeyboardStandartPresent ||
                                            bindings.IsControllerBindingsKeyboardSystemPresent ||
                                            (bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Count > 0 &&
                                            bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Any(
                                              x => x.IsControllerBindingsKeyboardStandartPresent ||
                                                   x.IsControllerBindingsKeyboardSystemPresent));

            // Consumer key bindings, in the base layer or a filtered shift, are served by the
            // Multimedia keyboard hardware entry.
            bool isConsumerKeyboardActive = bindings.IsControllerBindingsKeyboardConsumerPresent ||
                                            (bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Count > 0 &&
                                            bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift).Any(
                                              x => x.IsControllerBindingsKeyboardConsumerPresent));


            // Shift modifier keys are scanned across every layer, and null entries are skipped. A
            // modifier key can require a hardware entry even when no binding uses that category.
            bool keyboardStandartOrSystemShiftModkeyFound = shiftModificators.Any(x => x.Value != null
                                                                   && x.Value.IsKeyScanCode
                                                                   && x.Value.KeyScanCode.IsCategoryKeyboardStandartOrSystem);

            bool keyboardConsumerShiftModkeyFound = shiftModificators.Any(x => x.Value != null
                                                                 && x.Value.IsKeyScanCode
                                                                 && x.Value.KeyScanCode.IsCategoryKeyboardConsumer);

            // A mouse digital modifier key only counts when isMouse is set. For a keyboard
            // peripheral this flag is always false.
            bool mouseIdentityShiftModkeyFound = isMouse && shiftModificators.Any(x => x.Value != null
                                                                                      && x.Value.IsKeyScanCode
                                                                                      && x.Value.KeyScanCode.IsCategoryMouseDigital);

            // With nothing active, the method returns success without adding any hardware or
            // masks, and maskCounter is left unchanged.
            if (!isIndentityActive && !isDirectionalGestureMouseActive && !isStandardKeyboardActive &&
                !isConsumerKeyboardActive && !keyboardStandartOrSystemShiftModkeyFound && !keyboardConsumerShiftModkeyFound && !mouseIdentityShiftModkeyFound)
            {
                return true;
            }

            // The Standard keyboard entry is created when bindings need it. It is also created
            // when only a modifier key needs it and no entry named "keyboard" of Standard type
            // exists yet. Its id is deviceIndex * 10 + 1, so deviceIndex 2 gives 21. The byte cast
            // keeps only the low eight bits, so deviceIndex 26 gives 261, stored as 5.
            if (isStandardKeyboardActive ||
                (keyboardStandartOrSystemShiftModkeyFound &&
                 !hardware.Exists(device => device.Name.ToString() == "keyboard" && device.Type == HardwareDeviceType.Standard)))
            {
                var keyboardStandardHardware = GetPeripheralHardware(ref peripheralRewasdJson, groupIndex, (byte)(deviceIndex * 10 + 1), "keyboard", HardwareDeviceType.Standard, true);
                if (keyboardStandardHardware == null)
                {
                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: get peripheral device failed", false);
                    return false;
                }

                // Keyboard settings are written only when the repeat rate differs from Native, and
                // mouse settings only when they differ from the defaults. The same pair of checks
                // is repeated for each hardware entry created.
                if (bindings.VirtualKeyboardRepeatRate != KeyboardRepeatType.Native)
                {
                    if (!WriteKeyboardSettings(keyboardStandardHardware, bindings))
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing keyboard settings failed", false);
                        return false;
                    }
                }

                if (!IsMouseSettingsDefaults(bindings))
                {
                    if (!WriteMouseSettings(keyboardStandardHardware, bindings))
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing mouse settings failed", false);
                        return false;
                    }
                }
            }

            // The Multimedia keyboard entry uses id deviceIndex * 10 + 2, so deviceIndex 2 gives
            // 22. The existence check here looks for a "keyboard" entry of Multimedia type.
            if (isConsumerKeyboardActive ||
                (keyboardConsumerShiftModkeyFound &&
                 !hardware.Exists(device => device.Name.ToString() == "keyboard" && device.Type == HardwareDeviceType.Multimedia)))
            {
                var keyboardMultimediaHardware = GetPeripheralHardware(ref peripheralRewasdJson, groupIndex, (byte)(deviceIndex * 10 + 2), "keyboard", HardwareDeviceType.Multimedia, true);
                if (keyboardMultimediaHardware == null)
                {
                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: get peripheral device failed", false);
                    return false;
                }

                if (bindings.VirtualKeyboardRepeatRate != KeyboardRepeatType.Native)
                {
                    if (!WriteKeyboardSettings(keyboardMultimediaHardware, bindings))
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing keyboard settings failed", false);
                        return false;
                    }
                }

                if (!IsMouseSettingsDefaults(bindings))
                {
                    if (!WriteMouseSettings(keyboardMultimediaHardware, bindings))
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing mouse settings failed", false);
                        return false;
                    }
                }
            }

            // The mouse entry uses id deviceIndex * 10 + 3 and is passed no hardware type. For the
            // modifier-only case, any existing "mouse" entry counts regardless of its type.
            if (isIndentityActive || isDirectionalGestureMouseActive ||
                (mouseIdentityShiftModkeyFound &&
                 !hardware.Exists(device => device.Name.ToString() == "mouse")))
            {
                var mouseHardware = GetPeripheralHardware(ref peripheralRewasdJson, groupIndex, (byte)(deviceIndex * 10 + 3), "mouse", null, true);
                if (mouseHardware == null)
                {
                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: get peripheral device failed", false);
                    return false;
                }

                if (bindings.VirtualKeyboardRepeatRate != KeyboardRepeatType.Native)
                {
                    if (!WriteKeyboardSettings(mouseHardware, bindings))
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing keyboard settings failed", false);
                        return false;
                    }
                }

                if (!IsMouseSettingsDefaults(bindings))
                {
                    if (!WriteMouseSettings(mouseHardware, bindings))
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing mouse settings failed", false);
                        return false;
                    }
                }
            }

            // The mask and shift lists are fetched only after the hardware entries are in place.
            // Within this method, shiftList is only checked for null.
            var maskList = JsonGetMaskList(ref peripheralRewasdJson, true);
            if (maskList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing peripheral masks failed", false);
                return false;
            }
            var shiftList = JsonGetShiftList(ref peripheralRewasdJson, true);
            if (shiftList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing peripheral shifts failed", false);
                return false;
            }

            // Base-layer key masks. A binding is skipped when its key is not a keyboard or mouse
            // digital category, when it has neither a peripheral mapping nor an activator
            // description, or when its derived device index is invalid. Each mask takes the
            // current maskCounter. For example, starting at 5, three qualifying bindings get masks
            // 5, 6 and 7, and the counter ends at 8.
            foreach (var controllerBinding in bindings.ControllerBindings)
            {
                var xbBinding = controllerBinding.XBBinding;
                if (!xbBinding.KeyScanCode.IsCategoryAllKeyboardTypesOrMouseDigital)
                {
                    continue;
                }
                if (!(IsPeripheralMappingExist(controllerBinding) || xbBinding.IsAnyActivatorDescriptionPresent))
                {
                    continue;
                }
                // The target device index is derived from deviceIndex and the key's category. This
                // lets keys of different categories point at different hardware entries.
                var deviceNewIndex = CalculatePeripheralDeviceIndex(deviceIndex, xbBinding.KeyScanCode.KeyScanCodeCategory);
                if (!IsValidPeripheralDeviceIndex(deviceNewIndex))
                {
                    continue;
                }
                // A failed add aborts the whole write. Masks already added by earlier iterations
                // stay in maskList, and maskCounter reflects only the adds that succeeded.
                if (!JsonAddPeripheralSingleButtonMask(controllerFamily, (byte)deviceNewIndex, ref maskList, maskCounter, xbBinding.KeyScanCode))
                {
                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing peripheral mask failed", false);
                    return false;
                }
                maskCounter++;
            }

            // This uses the unfiltered shift collections. Radial menu shifts are then skipped one
            // by one when writeRadialMenuShift is false.
            var shifts = bindings.ShiftXBBindingCollections;
            if (shifts.Count > 0)
            {
                // A single probe object is reused for the duplicate check. Its device index and
                // key are overwritten for every binding before it is compared, so the constructor
                // arguments do not matter.
                MaskItemCondition tempItem = new MaskItemCondition(deviceIndex, KeyScanCodeV2.NoMap, controllerFamily);
                foreach (ShiftXBBindingCollection shift in shifts)
                {
                    if (!writeRadialMenuShift && shift.IsRadialMenuShift)
                    {
                        continue;
                    }
                    foreach (ControllerBinding controllerBinding in shift.ControllerBindings)
                    {
                        var xbBinding = controllerBinding.XBBinding;
                        if (!xbBinding.KeyScanCode.IsCategoryAllKeyboardTypesOrMouseDigital)
                        {
                            continue;
                        }
                        if (!(IsPeripheralMappingExist(controllerBinding) || xbBinding.IsAnyActivatorDescriptionPresent))
                        {
                            continue;
                        }
                        var deviceNewIndex = CalculatePeripheralDeviceIndex(deviceIndex, xbBinding.KeyScanCode.KeyScanCodeCategory);
                        if (!IsValidPeripheralDeviceIndex(deviceNewIndex))
                        {
                            continue;
                        }
                        tempItem.ControllerFamilyIndex = (byte)deviceNewIndex;
                        tempItem.KeyScanCode = xbBinding.KeyScanCode;
                        // A key already recorded in _maskItemConditionDictionary for the same
                        // device index is skipped, so no second mask is added for it. Keys are
                        // compared by reference, so only the same KeyScanCode instance counts as a
                        // match. The base-layer loop above does not make this check.
                        if (_maskItemConditionDictionary.Values.Count(x => ReferenceEquals(x.KeyScanCode, tempItem.KeyScanCode) && x.ControllerFamilyIndex == tempItem.ControllerFamilyIndex) != 0)
                        {
                            continue;
                        }
                        if (!JsonAddPeripheralSingleButtonMask(controllerFamily, (byte)deviceNewIndex, ref maskList, maskCounter, xbBinding.KeyScanCode))
                        {
                            Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing peripheral shift mask failed", false);
                            return false;
                        }
                        maskCounter++;
                    }
                }
            }

            // Mouse analog masks. Only mouse stick and scroll buttons qualify, and only when they
            // have a mapping, a zero rumble setting, or an activator description. They are written
            // as gamepad-button masks on the device index derived for the MouseAnalog category.
            foreach (var xbBinding in bindings)
            {
                if (!xbBinding.GamepadButton.IsMouseStick() && !xbBinding.GamepadButton.IsMouseScroll())
                {
                    continue;
                }

                if (!(IsMappingExist(xbBinding, true) || IsZeroRumbleExist(xbBinding) || xbBinding.IsAnyActivatorDescriptionPresent))
                {
                    continue;
                }
                var deviceNewIndex = CalculatePeripheralDeviceIndex(deviceIndex, KeyScanCodeCategory.MouseAnalog);
                if (!IsValidPeripheralDeviceIndex(deviceNewIndex))
                {
                    continue;
                }
                if (!JsonAddGamepadSingleButtonMask((byte)deviceNewIndex, ref maskList, maskCounter, xbBinding.GamepadButton))
                {
                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing mask failed", false);
                    return false;
                }
                maskCounter++;
            }

            if (shifts.Count > 0)
            {
                // The category is fixed to MouseAnalog, so the device index is computed once for
                // all shifts. The probe starts with BTN_CONNECT and the Gamepad family, and its
                // button is overwritten for each binding before comparison.
                int deviceNewIndex = CalculatePeripheralDeviceIndex(deviceIndex, KeyScanCodeCategory.MouseAnalog);
                MaskItemCondition tempItem = new MaskItemCondition((byte)deviceNewIndex,
                    GamepadButton.BTN_CONNECT)
                {
                    ControllerFamily = ControllerFamily.Gamepad
                };
                foreach (ShiftXBBindingCollection shift in shifts)
                {
                    if (!writeRadialMenuShift && shift.IsRadialMenuShift)
                    {
                        continue;
                    }
                    foreach (XBBinding xbBinding in shift)
                    {
                        if (!xbBinding.GamepadButton.IsMouseStick() && !xbBinding.GamepadButton.IsMouseScroll())
                        {
                            continue;
                        }
                        if (!(IsMappingExist(xbBinding, true) || IsZeroRumbleExist(xbBinding) ||
                              xbBinding.IsAnyActivatorDescriptionPresent))
                        {
                            continue;
                        }

                        tempItem.GamepadButton = xbBinding.GamepadButton;
                        // Unlike the key check above, buttons are compared by value. An entry with
                        // the same button and device index means the mask is not added again.
                        if (_maskItemConditionDictionary.Values.Count(x =>
                                x.GamepadButton == tempItem.GamepadButton &&
                                x.ControllerFamilyIndex == tempItem.ControllerFamilyIndex) != 0)
                        {
                            continue;
                        }

                        // This index validity check runs after the duplicate check. Because the
                        // index is the same for every binding, an invalid index skips all of them.
                        if (!IsValidPeripheralDeviceIndex(deviceNewIndex))
                        {
                            continue;
                        }

                        if (!JsonAddGamepadSingleButtonMask((byte) deviceNewIndex, ref maskList, maskCounter, xbBinding.GamepadButton))
                        {
                            Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing shift mask failed", false);
                            return false;
                        }

                        maskCounter++;
                    }
                }
            }

            // Bindings are written only after all masks exist: the base layer first, then each
            // shift that is not skipped. All of them receive the same shiftModificators
            // dictionary.
            if (!WriteBasePeripheralBindingCollection(controllerFamily, groupIndex, deviceIndex, isMouse, bindings, shiftModificators))
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing peripheral bindings failed", false);
                return false;
            }

            if (shifts.Count > 0)
            {
                foreach (ShiftXBBindingCollection shift in shifts)
                {
                    if (!writeRadialMenuShift && shift.IsRadialMenuShift)
                    {
                        continue;
                    }
                    if (!WriteBasePeripheralBindingCollection(controllerFamily, groupIndex, deviceIndex, isMouse, shift, shiftModificators))
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing peripheral shift bindings failed", false);
                        return false;
                    }
                }
            }

            // Hardware bindings are written last, again base layer first and then each non-skipped
            // shift. This call is keyed only by deviceIndex, not by groupIndex.
            if (!WritePeripheralHardware(deviceIndex, bindings))
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing peripheral HW bindings failed", false);
                return false;
            }

            if (shifts.Count > 0)
            {
                foreach (ShiftXBBindingCollection shift in shifts)
                {
                    if (!writeRadialMenuShift && shift.IsRadialMenuShift)
                    {
                        continue;
                    }
                    if (!WritePeripheralHardware(deviceIndex, shift))
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing peripheral shift HW bindings failed", false);
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
