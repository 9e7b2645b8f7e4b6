/*
 * Works out which gamepad bindings, in the main layer and in each shift layer, must be recorded as
 * digital buttons in the analyzer's per-controller data. AnalyzeGamepad and AnalyzeGamepadShift
 * each fetch the ControllerInfo for one controller slot, build an optional filter of supported
 * buttons, walk GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS in order and hand each
 * binding that passes their checks to ProcessBinding. ProcessBinding decides whether the binding
 * needs digital analysis at all and, if so, passes it on to the matching
 * ConfigDataDigitalButtonInfo. The first false returned anywhere stops the walk and is passed up
 * to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.interfaces;
using XBEliteWPF.DataModels;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class ConfigDataAnalyzer
        {
            /// <summary>
            /// Returns true both when the binding needs no analysis and when it was analyzed
            /// without error; it returns false only when the digital button record cannot be found
            /// or rejects the binding. modeIndex is 0 for the main layer and the shift index plus
            /// one for shift layers.
            /// </summary>
            private bool ProcessBinding(ControllerTypeEnum controllerType, MainXBBindingCollection bindingCollection, LicenseData licenseData, ControllerInfo controllerInfo, byte modeIndex, XBBinding binding, bool virtualGamepadMapping = false, bool hideOriginalGamepad = false)
            {
                // Unlike the Analyze methods, tilt mode counts here only when the controller type
                // is a gamepad.
                bool IsGyroTiltDirectionalMode = controllerType.IsGamepad() && bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;
                bool isAnyActivatorVirtualMappingPresent = binding.IsAnyActivatorVirtualMappingPresent || binding.SingleActivator.IsRumble;
                bool isRemapedOrUnmapped = binding.IsRemapedOrUnmapped;
                bool virtualGamepadDestination = virtualGamepadMapping && hideOriginalGamepad;
                // True for any engine peripheral whose binding is not unmapped, so such bindings
                // are always analyzed.
                bool enginePeripheralUnmappedDestination = controllerType.IsAnyEnginePeripheral() && !binding.IsUnmapped;
                // Stays null or becomes true and is never set to false; it is turned into a plain
                // bool with ?? false when passed on.
                bool? slotsOverlay = null;
                // The slot and overlay checks run only when IsSlotManager is set. Any enabled slot
                // or overlay list that holds this binding's button marks it, so a button with no
                // mapping of its own is still analyzed.
                if (IsSlotManager)
                {
                    // Slot hotkeys are checked only when the license unlocks slots and at least
                    // one slot is enabled.
                    if (licenseData.IsSlotFeatureUnlocked)
                    {
                        {
                            if (HotkeyCollection?.IsAnySlotEnabled == true)
                            {
                                // The four slot checks are independent, and any one match is
                                // enough, so a button tied to slot 2 alone still sets the flag.
                                if (HotkeyCollection.IsSlot1Enabled &&
                                    HotkeyCollection.Slot1AssociatedButtonCollection?.Any(x => x.IsAssociatedSetToEqualButtons(binding.ControllerButton)) == true)
                                {
                                    slotsOverlay = true;
                                }
                                if (HotkeyCollection.IsSlot2Enabled &&
                                    HotkeyCollection.Slot2AssociatedButtonCollection?.Any(x => x.IsAssociatedSetToEqualButtons(binding.ControllerButton)) == true)
                                {
                                    slotsOverlay = true;
                                }
                                if (HotkeyCollection.IsSlot3Enabled &&
                                    HotkeyCollection.Slot3AssociatedButtonCollection?.Any(x => x.IsAssociatedSetToEqualButtons(binding.ControllerButton)) == true)
                                {
                                    slotsOverlay = true;
                                }
                                if (HotkeyCollection.IsSlot4Enabled &&
                                    HotkeyCollection.Slot4AssociatedButtonCollection?.Any(x => x.IsAssociatedSetToEqualButtons(binding.ControllerButton)) == true)
                                {
                                    slotsOverlay = true;
                                }
                            }
                        }
                    }

                    // Overlay checks are separate from the slot license, so overlay buttons are
                    // marked even when slots are locked.
                    if (UserSettingsService?.IsOverlayEnable == true)
                    {
                        // The dictionaries hold collections of associated buttons, and any entry
                        // holding a set equal to this button counts as a match.
                        if (UserSettingsService.IsOverlayShowGamepadEnable &&
                            GamepadOverlayAssociatedButtonCollectionDict?.Any(x => x.Value.Any(y =>
                            y.IsAssociatedSetToEqualButtons(binding.ControllerButton))) == true)
                        {
                            slotsOverlay = true;
                        }
                        // Either the mappings dictionary or the mapping descriptions dictionary
                        // can produce a match.
                        if (UserSettingsService.IsOverlayShowMappingsEnable &&
                            (MappingOverlayAssociatedButtonCollectionDict?.Any(x => x.Value.Any(y =>
                            y.IsAssociatedSetToEqualButtons(binding.ControllerButton))) == true ||
                            MappingDescriptionsOverlayAssociatedButtonCollectionDict?.Any(x => x.Value.Any(y =>
                            y.IsAssociatedSetToEqualButtons(binding.ControllerButton))) == true))
                        {
                            slotsOverlay = true;
                        }
                    }
                }
                // A binding that meets none of these conditions skips analysis and falls through
                // to return true.
                if (isAnyActivatorVirtualMappingPresent || isRemapedOrUnmapped || virtualGamepadDestination || enginePeripheralUnmappedDestination || slotsOverlay == true)
                {
                    // Only gamepad buttons can count as global analogs, and the check also takes
                    // the gyro tilt mode into account. A keyboard scan code binding always goes
                    // down the digital path.
                    bool isValidGlobalAnalog = binding.ControllerButton.IsGamepad ? IsVirtualGlobalAnalogEnumValid(binding.GamepadButton, IsGyroTiltDirectionalMode) : false;

                    // The && parts group before the trailing ||. So trackpad directions are
                    // excluded only on controllers with a touchpad, while a trackpad tap button is
                    // excluded on every controller type.
                    if ((controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsEngineControllerWithTouchpad()) &&
                        (binding.ControllerButton.IsGamepad && binding.GamepadButton.IsPhysicalTrackPad1Direction()) || binding.GamepadButton.IsAnyPhysicalTrackPadTap()
                        )
                    {
                        //avoid analysing TrackPad axis (LTouchPadX, LTouchPadY, RTouchPadX, RTouchPadY) for DS4
                        isValidGlobalAnalog = false;
                    }

                    // A binding accepted as a global analog gets no digital record and ends with
                    // true.
                    if (!isValidGlobalAnalog)
                    {
                        // A binding with no controller button set is skipped and counts as
                        // success.
                        if (binding.ControllerButton.IsSet)
                        {
                            //Find or Add ConfigDataDigitalButtonInfo in DigitalButtonInfoList
                            controllerInfo.InitDigitalButton(new AssociatedControllerButtonCompiler(binding.ControllerButton));

                            // The record is looked up by both the gamepad button and the key scan
                            // code. The record created or found just above must match on both, or
                            // the null branch below is taken.
                            var configDataDigitalButtonInfo = controllerInfo.DigitalButtonInfoList.Find(x => x.ControllerButton.GamepadButton == binding.ControllerButton.GamepadButton
                            && x.ControllerButton.KeyScanCode == binding.ControllerButton.KeyScanCode);
                            if (configDataDigitalButtonInfo != null)
                            {
                                //process couple activators
                                if (!configDataDigitalButtonInfo.ProcessBinding(controllerType, bindingCollection, licenseData, modeIndex, binding, slotsOverlay ?? false))
                                {
                                    // The two trace calls cover gamepad and scan code bindings.
                                    // Either way the failure returns false.
                                    if (binding.ControllerButton.IsGamepad)
                                        Tracer.TraceWrite(
                                        $"ConfigDataAnalyzer:ProcessBinding: Error! ProcessBinding return FALSE. " +
                                        $"GamepadButton: {(int)binding.GamepadButton}");
                                    if (binding.ControllerButton.IsKeyScanCode)
                                        Tracer.TraceWrite(
                                        $"ConfigDataAnalyzer:ProcessBinding: Error! ProcessBinding return FALSE. " +
                                        $"KeyScanCode: {binding.KeyScanCode.Description}");
                                    return false;
                                }
                            }
                            else
                            {
                                // This branch is reached only when the lookup right after
                                // InitDigitalButton finds no matching record.
                                if (binding.ControllerButton.IsGamepad)
                                    Tracer.TraceWrite(
                                        $"ConfigDataAnalyzer:ProcessBinding: Error! ConfigDataDigitalButtonInfo is NULL. " +
                                        $"GamepadButton: {(int)binding.GamepadButton}");
                                if (binding.ControllerButton.IsKeyScanCode)
                                    Tracer.TraceWrite(
                                    $"ConfigDataAnalyzer:ProcessBinding: Error! ConfigDataDigitalButtonInfo is NULL. " +
                                    $"KeyScanCode: {binding.KeyScanCode.Description}");

                                return false;
                            }
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// Handles only the main layer, passing mode index 0 to ProcessBinding. controllerInfos
            /// is passed by ref so GetControllerInfo can work on the caller's array.
            /// </summary>
            private bool AnalyzeGamepad(ref XBEliteWPF.DataModels.ControllerProfileInfo.ControllerProfileInfoCollection[] controllerInfos, byte controllerIndex, ulong id, ControllerTypeEnum controllerType, MainXBBindingCollection bindingCollection, LicenseData licenseData,
                bool controllerAnalogTriggersPresent, bool controllerGyroPresent, bool joyconPair, byte gamepadIndex, bool virtualGamepadMapping, bool hideOriginalGamepad, bool isClone)
            {
                bool IsGyroTiltDirectionalMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;

                // A null here means no controller entry could be obtained for this index, id and
                // gamepad index, so nothing is analyzed.
                ControllerInfo controllerInfo = GetControllerInfo(ref controllerInfos, controllerIndex, id, controllerType, gamepadIndex);
                if (controllerInfo == null)
                {
                    Tracer.TraceWrite($"ConfigDataAnalyzer:AnalyzeGamepad: Error! ControllerInfo is NULL");
                    return false;
                }
                // An empty list means no filtering. That holds for controllers that are not engine
                // gamepads, and also when the type is missing from the supported dictionary or is
                // not an ISupportedGamepad.
                List<GamepadButton> supportedGamepadButtons = new List<GamepadButton>();
                if (controllerType.IsAnyEngineGamepad())
                {
                    reWASDCommon.Infrastructure.SupportedControllers.ControllersHelper.SupportedControllersDictionary.TryGetValue(controllerType, out var supportedControllerInfo);
                    if (supportedControllerInfo is ISupportedGamepad supportedGamepad)
                    {
                        // For an engine gamepad, only buttons listed in its supported controller
                        // entry get past the filter below.
                        supportedGamepadButtons = supportedGamepad.Buttons.Keys.ToList();
                    }
                }
                bool isSupportedButtonsNotEmpty = supportedGamepadButtons.Count > 0;
                //iterate main binding collection
                foreach (GamepadButtonDescription gamepadButtonDescription in GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS)
                {
                    // Buttons with no binding in the collection are skipped. The walk follows the
                    // order of the description table, not the order of the collection.
                    XBBinding curMainButton = bindingCollection.TryGetValue(gamepadButtonDescription.Button);
                    if (curMainButton != null)
                    {
                        // Trackpad taps get past the index check without being tested. All other
                        // buttons must be valid for this controller type.
                        if (curMainButton.GamepadButton.IsAnyPhysicalTrackPadTap() ||
                        IsGamepadButtonIndexValid(curMainButton.GamepadButton, controllerType, false))
                        {
                            // With an empty filter list every button passes; otherwise the button
                            // must appear in the list.
                            if (!isSupportedButtonsNotEmpty ||
                                supportedGamepadButtons.Exists(x => x == curMainButton.GamepadButton))
                            {
                                // SkipAnalyzeGamepadButton uses the hardware flags (analog
                                // triggers, gyro, joycon pair, clone) to drop buttons that are not
                                // to be analyzed on this controller.
                                if (!SkipAnalyzeGamepadButton(curMainButton.GamepadButton, controllerIndex, controllerType, controllerAnalogTriggersPresent, controllerGyroPresent, IsGyroTiltDirectionalMode, joyconPair, isClone))
                                {
                                    // The main layer always uses mode index 0.
                                    if (!ProcessBinding(controllerType, bindingCollection, licenseData, controllerInfo, 0, curMainButton, virtualGamepadMapping, hideOriginalGamepad))
                                    {
                                        Tracer.TraceWrite("ConfigDataAnalyzer:AnalyzeGamepad: Error! ProcessBinding return FALSE");
                                        // One failed binding ends the whole pass, so the bindings
                                        // after it in the table are not analyzed.
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// Same flow as AnalyzeGamepad, but reads one shift layer chosen by shiftIndex.
            /// shiftIndex must be a valid index into ShiftXBBindingCollections, since the indexer
            /// is used with no range check.
            /// </summary>
            private bool AnalyzeGamepadShift(ref XBEliteWPF.DataModels.ControllerProfileInfo.ControllerProfileInfoCollection[] controllerInfos, byte controllerIndex, ulong id, ControllerTypeEnum controllerType, MainXBBindingCollection bindingCollection, LicenseData licenseData,
                int shiftIndex, bool controllerAnalogTriggersPresent, bool controllerGyroPresent, bool joyconPair, byte gamepadIndex, bool virtualGamepadMapping, bool hideOriginalGamepad, bool isClone)
            {
                bool IsGyroTiltDirectionalMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;

                // The shift pass shares the same ControllerInfo as the main pass, so its records
                // collect in the same DigitalButtonInfoList.
                ControllerInfo controllerInfo = GetControllerInfo(ref controllerInfos, controllerIndex, id, controllerType, gamepadIndex);
                if (controllerInfo == null)
                {
                    Tracer.TraceWrite($"ConfigDataAnalyzer:AnalyzeGamepadShift: Error! ControllerInfo is NULL");
                    return false;
                }
                // Built the same way as in AnalyzeGamepad: the filter is empty, and so inactive,
                // unless the type is a known engine gamepad.
                List<GamepadButton> supportedGamepadButtons = new List<GamepadButton>();
                if (controllerType.IsAnyEngineGamepad())
                {
                    reWASDCommon.Infrastructure.SupportedControllers.ControllersHelper.SupportedControllersDictionary.TryGetValue(controllerType, out var supportedControllerInfo);
                    if (supportedControllerInfo is ISupportedGamepad supportedGamepad)
                    {
                        supportedGamepadButtons = supportedGamepad.Buttons.Keys.ToList();
                    }
                }
                bool isSupportedButtonsNotEmpty = supportedGamepadButtons.Count > 0;
                //iterate shift binding collection
                foreach (GamepadButtonDescription gamepadButtonDescription in GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS)
                {
                    // Only the bindings of the chosen shift layer are read here, never the main
                    // layer's.
                    XBBinding curShiftButton = bindingCollection.ShiftXBBindingCollections[shiftIndex].TryGetValue(gamepadButtonDescription.Button);
                    if (curShiftButton != null)
                    {
                        // The same trackpad tap bypass and index check as in the main pass.
                        if (curShiftButton.GamepadButton.IsAnyPhysicalTrackPadTap() ||
                        IsGamepadButtonIndexValid(curShiftButton.GamepadButton, controllerType, false))
                        {
                            if (!isSupportedButtonsNotEmpty ||
                                supportedGamepadButtons.Exists(x => x == curShiftButton.GamepadButton))
                            {
                                // The tilt mode flag comes from the main collection's gyro group,
                                // which is shared by every shift layer.
                                if (!SkipAnalyzeGamepadButton(curShiftButton.GamepadButton, controllerIndex, controllerType, controllerAnalogTriggersPresent, controllerGyroPresent, IsGyroTiltDirectionalMode, joyconPair, isClone))
                                {
                                    // Mode index is shift index plus one, so shift 0 is mode 1 and
                                    // shift 2 is mode 3, leaving 0 for the main layer.
                                    if (!ProcessBinding(controllerType, bindingCollection, licenseData, controllerInfo, (byte)(shiftIndex + 1), curShiftButton, virtualGamepadMapping, hideOriginalGamepad))
                                    {
                                        Tracer.TraceWrite("ConfigDataAnalyzer:AnalyzeGamepadShift: Error! ProcessBinding return FALSE");
                                        // As in the main pass, the first failure returns false at
                                        // once.
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached only when every qualifying shift binding was processed without error.
                return true;
            }
        }
    }
}
