/*
 * Reads one keyboard or mouse device's bindings out of a parsed JSON config and into binding
 * collections. ReadPeripheralBindingsFromFile loads the mask and mapping lists and keeps only the
 * masks that touch this device. It then calls ReadBasePeripheralBindingCollection once for the
 * main collection, with the mappings that have no shift id, and once for each shift collection
 * that exists, with that shift's mappings. Each pass matches key scan codes, and for mice also
 * stick and scroll buttons, against hardware mappings and single-button masks to build XBBinding
 * entries. For mice it also reads stick settings and scroll deltas. FillStickSensivity goes the
 * other way and writes a directional group's sensitivities into a JSON stick element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using reWASDCommon.Infrastructure.Enums;
using ActivatorType = reWASDCommon.Infrastructure.Enums.ActivatorType;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        #region Peripheral

        // groupIndex - Mouse/Keyboard tab; deviceIndex - Device tab; isMouse - mouse/keyboard tab;
        // need shift modificator button names to use shift
        private bool ReadBasePeripheralBindingCollection(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, 
            byte groupIndex, 
            byte deviceIndex,
            bool isMouse,
            BaseXBBindingCollection bindings, 
            ShiftModificatorDictionary shiftModificators, 
            ref List<reWASDConfigJSON_3_0.Mask> maskList, 
            ref List<reWASDConfigJSON_3_0.Mapping> mappingList, 
            reWASDConfigJSON_3_0.ShiftShift? currShift = null)
        {
            // Result flag: it becomes true when any key or mouse button gets a virtual mapping, an
            // unmap, a hardware remap, or a directional-group unmap in this collection. The caller
            // ORs it across the main and shift passes.
            bool isAnyActivatorVirtualMappingPresent = false;
            bool isShiftCollection = bindings.IsShiftCollection;
            // Stays 1 for the main collection. It is read only behind isShiftCollection checks, so
            // the default matters only as a placeholder.
            int shiftModificatorNum = 1;

            if (isShiftCollection)
            {
                shiftModificatorNum = ((ShiftXBBindingCollection)bindings).ShiftModificatorNum;
                // dont read Shift if this shift modifier is a key and it is not for reading
                if (shiftModificators[shiftModificatorNum].IsKeyScanCode && currShift == null)
                {
                    // A shift collection whose modifier is a keyboard key is skipped when no JSON
                    // shift is given. It reports no virtual mapping and adds no bindings.
                    return false;
                }
            }

            // Only the keys this device reports are read: its slot (standard, multimedia or mouse)
            // decides the category, as CalculatePeripheralDeviceIndex gave it when writing.
            foreach (var keyScanCode in KeyScanCodeV2.SCAN_CODE_TABLE.Where(ksc => {
                // The device tab index divided by 10 gives the group argument, so deviceIndex 23
                // passes 2. A key is kept only if that call maps its category back to exactly
                // deviceIndex. Keys from other categories, or from other slots, are dropped before
                // the loop.
                return (ksc.KeyScanCodeCategory == KeyScanCodeCategory.KeyboardStandart
                || ksc.KeyScanCodeCategory == KeyScanCodeCategory.KeyboardConsumer
                || ksc.KeyScanCodeCategory == KeyScanCodeCategory.KeyboardSystem
                || ksc.KeyScanCodeCategory == KeyScanCodeCategory.MouseDigital)
                && CalculatePeripheralDeviceIndex((byte)(deviceIndex / 10), ksc.KeyScanCodeCategory) == deviceIndex;
            }).ToList())
            {
                // Per-key state. It is reset on every iteration, so a mask or mapping found for
                // one key never carries over to the next.
                bool isThisKeyScanAdded = false;

                var currMask = default(reWASDConfigJSON_3_0.MaskMask);

                bool isForceNoInheritance = false;
                //MaskList Fix
                List<reWASDConfigJSON_3_0.Mapping>? maskMappingList = default;
                reWASDConfigJSON_3_0.Mapping? maskMapping = default;

                reWASDConfigJSON_3_0.Mapping? baseKeyScanMapping = default;

                string? singleActivatorDescription = "";

                BaseRewasdMapping? mappingTarget = null;

                // The table index is the ButtonId that the JSON hardware conditions and mask sets
                // are compared against.
                long button = KeyScanCodeV2.GetIndex(keyScanCode);
	            //reWASD 6.0 maps a mouse digital scancode as "B2M_Button0 -> B2M_Button0/1 -> B2M_Button1"
	            if (keyScanCode.IsMouseDigital)
                {
                    // Subtracts 247, so a mouse digital key at table index 248 becomes ButtonId 1,
                    // and each next index becomes the next id.
                    button -= 248 - 1;
                }

                //chosing suitable keyboard scan-code/mouse button mapping
                if (mappingList?.Count > 0)//Rule #4
                {
                    //checking - if there is a hardware mapping of this key on this device
                    baseKeyScanMapping = mappingList.Find(x =>
                        x.Condition?.Hardware?.DeviceId == deviceIndex + 1 &&
                        x.Condition.Hardware.ButtonId == button
                    );
                }


                //chosing suitable mask
                if (maskList?.Count > 0)
                {
                    // Only single-button masks count; masks whose set is null (radial menu) or
                    // holds a combination never match.
                    currMask = maskList.Find(x => x.MaskMask.Set?.Count == 1 && x.MaskMask.Set[0].ButtonId == button)?.MaskMask;
                    // Below this point currMask is non-null. The mask lookups and the
                    // shift-inheritance check run only when a single-button mask on this key
                    // exists.
                    if (currMask != default)
                    {
                        //checking - if there is emulation of keyboard button from mask
                        if (mappingList?.Count > 0)//Rule #3
                        {
                            // Every mapping conditioned on the mask is gathered for the non-single
                            // activators. maskMapping below picks out the one with a Single
                            // activator, if any.
                            maskMappingList = mappingList.FindAll(x =>
                                    x.Condition?.Mask?.Id == currMask.Id
                            );
                            //mask single activator mapping
                            maskMapping = mappingList.Find(x =>
                                x.Condition?.Mask?.Id == currMask.Id &&
                                x.Condition.Mask.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Single
                            );
                        }


                        // ◘ Unheritable Shift XBIsMap
                        // ◘ Does not throw if currShift == null
                        if (isShiftCollection)
                        {
                            //checking - if there is shift with special mask, blocked in current XBIsMap
                            if (currShift?.UnheritableMasks != null && currShift.UnheritableMasks.Exists(x => x == currMask.Id))
                            {
                                // The current shift lists this mask as not inheritable. The key is
                                // then written as a NoInheritance binding instead of being read
                                // from mask mappings.
                                isForceNoInheritance = true;
                            }
                        }
                    }
                }


                // if the keyboard button and shift modificator equals
                if (isShiftCollection && shiftModificators[shiftModificatorNum].IsKeyScanCode && Equals(shiftModificators[shiftModificatorNum].KeyScanCode, keyScanCode))
                {
                    // The key is the shift's own modifier. It is skipped unless the shift's first
                    // set button equals the mask's first button. When both are null they count as
                    // equal, so the key falls through without creating a binding.
                    if (currShift?.Set?[0].ButtonId != currMask?.Set?[0].ButtonId)
                    {
                        continue;
                    }
                }
                else if ((maskMappingList?.Count > 0 || baseKeyScanMapping != null) | isForceNoInheritance)
                {
                    // Set when this key's own hardware mapping carries an Unmap. The key's binding
                    // is then marked Unmapped, and this alone makes the collection count as
                    // mapped.
                    bool isSingleActivatorMapFound = false;

                    if (baseKeyScanMapping?.Condition?.Hardware?.ButtonId is long hardwareButtonId && hardwareButtonId == button)
                    {
                        //Rule Unmap is strong, cant have other mapping targets but keys can still be mapped to this one
                        if (baseKeyScanMapping.Hardware?.Unmap != null)
                        {
                            // An Unmap hardware mapping is treated as exclusive: the key itself is
                            // marked Unmapped, while other sources may still target it.
                            isSingleActivatorMapFound = true;
                        }
                    }

                    //add new controller button binding
                    if (isForceNoInheritance)
                    {
                        // No binding is read from the mask mappings here. The NoInheritance target
                        // is used further down to build the placeholder binding.
                        mappingTarget = KeyScanCodeV2.NoInheritance;
                    }
                    else
                    {
                        // A fresh XBBinding replaces any earlier entry for this key, so a key's
                        // bindings come only from the mappings found in this pass.
                        bindings.ControllerBindings[keyScanCode] = new XBBinding(bindings);

                        if (isSingleActivatorMapFound)
                        {
                            bindings.ControllerBindings[keyScanCode].RemapedTo = GamepadButtonDescription.Unmapped;
                        }

                        isThisKeyScanAdded = true;

                        // The single activator is read first, from maskMapping, and then the
                        // remaining activators from the full mask mapping list. Both receive the
                        // same key and collection.
                        ReadPeripheralButtonSingleActivator(ref rewasdJson, ref bindings, maskMapping, keyScanCode, singleActivatorDescription);

                        ReadPeripheralButtonOtherActivators(ref rewasdJson, ref bindings, maskMappingList, keyScanCode);
                    }

                    //if no remaping or remaped to binding other than "No inheritance"
                    if ((mappingTarget != null && !ReferenceEquals(mappingTarget, KeyScanCodeV2.NoInheritance) ||
                        //there is at least one mapping: single etc
                        isThisKeyScanAdded && bindings.ControllerBindings[keyScanCode] != null && bindings.ControllerBindings[keyScanCode].IsAnyActivatorVirtualMappingPresent)
                        //unmapped
                        | isSingleActivatorMapFound)
                    {
                        isAnyActivatorVirtualMappingPresent = true;
                    }

                    //this is how SetIsMap without any mappings looks like 
                    if (!isThisKeyScanAdded)
                    {
                        // Reached only in the NoInheritance case. A binding holding just a Single
                        // activator with BTN_EMPTY and the NoInheritance target marks the key as
                        // set without real mappings.
                        bindings.ControllerBindings[keyScanCode] = new XBBinding(bindings)
                        {
                            ActivatorXBBindingDictionary = {
                                [ActivatorType.Single] = new ActivatorXBBinding(GamepadButton.BTN_EMPTY, ActivatorType.Single, null, mappingTarget, singleActivatorDescription)
                            }
                        };

                        if (isSingleActivatorMapFound)
                        {
                            bindings.ControllerBindings[keyScanCode].RemapedTo = GamepadButtonDescription.Unmapped;
                        }
                    }
                }
            }


            if (isMouse)
            {
                // Looks up this mouse's hardware entry by the one-based device id under the
                // "mouse" kind. A null result skips stick settings and the scroll-delta step
                // below.
                var hardwareDevice = GetPeripheralHardware(ref rewasdJson, groupIndex, (byte)(deviceIndex + 1), "mouse", default, false);
                reWASDConfigJSON_3_0.HardwareDeviceDefault? hardwareDefault = default;

                //reWASD 6.0: mouse hardware are the same
                if (hardwareDevice != null && bindings.MouseDirectionalGroup != null)
                {
                    // The main collection reads its stick class from the device's default
                    // hardware. A shift collection reads it from the hardware shift numbered by
                    // its modifier.
                    if (!isShiftCollection)
                    {
                        hardwareDefault = JsonGetDeviceHardwareDefault(ref hardwareDevice, false);
                        if (hardwareDefault != null)
                        {
                            var stickClass = JsonGetDeviceHardwareStickClass(ref hardwareDefault, false);
                            if (stickClass != null)
                            {
                                // Stick settings are read before zones, both into the same mouse
                                // directional group. Either lookup returning null leaves the group
                                // untouched.
                                ReadMouseStickSettings(bindings.MouseDirectionalGroup, ref stickClass);
                                GetStickClassZones(bindings.MouseDirectionalGroup, ref stickClass);
                            }
                        }
                    }
                    else
                    {
                        var hardwareShift = JsonGetDeviceHardwareShift(ref hardwareDevice, shiftModificatorNum, false);
                        if (hardwareShift != null)
                        {
                            var stickClass = JsonGetDeviceHardwareStickClass(ref hardwareShift, false);
                            if (stickClass != null)
                            {
                                ReadMouseStickSettings(bindings.MouseDirectionalGroup, ref stickClass);
                                GetStickClassZones(bindings.MouseDirectionalGroup, ref stickClass);
                            }
                        }
                    }
                }

                // Walks every GamepadButton value and acts only on mouse-stick and mouse-scroll
                // ones. Those have no scan-code entry and are matched by their description's
                // ButtonId instead.
                foreach (GamepadButton button in Enum.GetValues(typeof(GamepadButton)))
                {
                    if (button.IsMouseStick() || button.IsMouseScroll())
                    {
                        bool isThisButtonAdded = false;

                        reWASDConfigJSON_3_0.MaskMask? currMask = default;
                        bool isForceNoInheritance = false;

                        //MaskList Fix
                        List<reWASDConfigJSON_3_0.Mapping>? maskMappingList = default;
                        reWASDConfigJSON_3_0.Mapping? maskMapping = default;

                        reWASDConfigJSON_3_0.Mapping? baseButtonMapping = default;

                        // A button without a description entry is skipped entirely, because its
                        // ButtonId is needed for every lookup below.
                        var gamepadButtonDescription = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, x => x.Button == button);
                        if (gamepadButtonDescription != null)
                        {
                            string singleActivatorDescription = "";

                            BaseRewasdMapping? mappingTarget = null;

                            //chosing suitable mouse stick/scroll mapping
                            //Rule #4
                            if (mappingList?.Count > 0)
                            {
                                //checking - if there is a hardware mapping of this button on this device
                                baseButtonMapping = mappingList.Find(x =>
                                    x.Condition?.Hardware?.DeviceId == deviceIndex + 1 &&
                                    x.Condition.Hardware.ButtonId == gamepadButtonDescription.ButtonId
                                );
                            }

                            //chosing suitable mask
                            if (maskList?.Count > 0)
                            {
                                // Single-button masks only, as for keys, compared against the
                                // description's ButtonId. The mask list was already narrowed to
                                // this device by the caller.
                                currMask = maskList.Find(x => x.MaskMask.Set?.Count == 1 && x.MaskMask.Set[0].ButtonId == gamepadButtonDescription.ButtonId)?.MaskMask;
                                if (currMask != default)
                                {
                                    //checking - if there is emulation of mouse stick/scroll from mask
                                    //Rule #3
                                    if (mappingList?.Count > 0)
                                    {
                                        maskMappingList = mappingList.FindAll(x =>
                                                x.Condition?.Mask?.Id == currMask.Id
                                        );
                                        //mask single activator mapping
                                        maskMapping = mappingList.Find(x =>
                                                x.Condition?.Mask?.Id == currMask.Id &&
                                                x.Condition.Mask.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Single
                                        );
                                    }

                                    // ◘ Unheritable Shift XBIsMap
                                    // ◘ Does not throw if currShift == null
                                    if (isShiftCollection)
                                    {
                                        //checking - if there is shift with special mask, blocked in current XBIsMap
                                        if (currShift?.UnheritableMasks != null && currShift.UnheritableMasks.Exists(x => x == currMask.Id))
                                        {
                                            isForceNoInheritance = true;
                                        }
                                    }
                                }
                            }

                            // By default the binding targets the button itself. Only scroll
                            // buttons with a mapping may get a different target, from the hardware
                            // remap.
                            GamepadButtonDescription gamepadButtonDescriptionMappingTarget = gamepadButtonDescription;

                            // The button is this shift's gamepad modifier. A binding is created
                            // only to carry the mask's single-activator description, and only when
                            // the shift and mask first buttons match.
                            if (isShiftCollection && shiftModificators[shiftModificatorNum].IsGamepad
                                && Equals(shiftModificators[shiftModificatorNum].GamepadButton, gamepadButtonDescription.Button))
                            {
                                if (currShift?.Set?[0].ButtonId == currMask?.Set?[0].ButtonId)
                                {
                                    if (!string.IsNullOrEmpty(maskMapping?.Description))
                                    {
                                        bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescriptionMappingTarget)
                                        {
                                            SingleActivator =
                                            {
                                                Description = maskMapping.Description
                                            }
                                        };
                                    }
                                }
                            }
                            else if (button.IsMouseStick() || button.IsMouseScroll())
                            {

                                // Same trigger as for keys: a mask mapping, a hardware mapping, or
                                // a forced NoInheritance.
                                if ((maskMappingList?.Count > 0 || baseButtonMapping != null) | isForceNoInheritance)
                                {
                                    if (button.IsMouseScroll())
                                    {
                                        // actual mouse scroll staff
                                        gamepadButtonDescriptionMappingTarget = ReadButtonHardwareRemap(gamepadButtonDescription, baseButtonMapping);
                                    }

                                    //add new controller button binding
                                    if (isForceNoInheritance)
                                    {
                                        mappingTarget = KeyScanCodeV2.NoInheritance;
                                    }
                                    else
                                    {
                                        // Stick and scroll bindings keep the remap target in the
                                        // constructor. The single activator is then read from
                                        // maskMapping with both trailing flags set to true.
                                        bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescriptionMappingTarget);
                                        isThisButtonAdded = true;

                                        ReadStickZoneAndDirectionSingleActivator(ref rewasdJson,
                                            ref bindings,
                                            maskMapping,
                                            button,
                                            gamepadButtonDescription,
                                            singleActivatorDescription,
                                            true,
                                            true);
                                    }

                                    //if no remaping or remaped to binding other than "No inheritance"
                                    if (!(mappingTarget is null) && !ReferenceEquals(mappingTarget, KeyScanCodeV2.NoInheritance) ||
                                        //there is at least one mapping: single etc
                                        IsHardwareRemap(gamepadButtonDescription, gamepadButtonDescriptionMappingTarget) || isThisButtonAdded && bindings[button].IsAnyActivatorVirtualMappingPresent
                                        //remapped
                                        )
                                    {
                                        //virtual mapping present
                                        isAnyActivatorVirtualMappingPresent = true;
                                    }

                                    //this is how SetIsMap without any mappings looks like 
                                    if (!isThisButtonAdded)
                                    {
                                        // Placeholder for the NoInheritance case. Unlike keys, its
                                        // Single activator carries the button itself rather than
                                        // BTN_EMPTY.
                                        bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescriptionMappingTarget)
                                        {
                                            ActivatorXBBindingDictionary = {
                                                [ActivatorType.Single] = new ActivatorXBBinding(gamepadButtonDescription.Button, ActivatorType.Single, null, mappingTarget, singleActivatorDescription)
                                            }
                                        };
                                    }
                                }
                            }
                        }
                    }
                }

                // Does the target banding have the mouse direcitonal binded to something. Delete banding if so - to prevent vibing.
                // (a hardware mapping of this mouse's X and of its Y direction)
                if (mappingList?.Count > 0 && mappingList.Exists(x => x.Condition?.Hardware?.DeviceId == deviceIndex + 1 && ((GamepadButton)(x.Condition.Hardware.ButtonId ?? 0)).IsMouseStickXAxis())
                    && mappingList.Exists(x => x.Condition?.Hardware?.DeviceId == deviceIndex + 1 && ((GamepadButton)(x.Condition.Hardware.ButtonId ?? 0)).IsMouseStickYAxis()) && bindings.MouseDirectionalGroup != null)
                {
                    // Unmapping the whole directional group runs after the per-button loop, so it
                    // also applies when stick buttons were just given bindings above.
                    bindings.MouseDirectionalGroup.Unmap();

                    isAnyActivatorVirtualMappingPresent = true;
                }

                //Scroll delta emulation fix
                if (hardwareDevice != null && !isShiftCollection)
                {
                    // Only the main collection, and only when the mouse has default hardware, gets
                    // scroll deltas. Shift collections keep whatever their scroll bindings already
                    // hold.
                    hardwareDefault = JsonGetDeviceHardwareDefault(ref hardwareDevice, false);
                    if (hardwareDefault != null)
                    {
                        XBBinding? mouseScrollButtonUpBinding = bindings.TryGetValue(GamepadButton.BTN_MOUSE_SCROLL_UP);
                        XBBinding? mouseScrollButtonDownBinding = bindings.TryGetValue(GamepadButton.BTN_MOUSE_SCROLL_DOWN);

                        // Fallback step used when a scroll binding is missing, its JSON delta is
                        // absent, or the value falls outside 1 to 10.
                        const int defaultXBDeltaValue = 2;//constant
                        //The more engine scroll delta value, the more scrolling per physical wheel scroll

                        int xbScrollUpDelta = defaultXBDeltaValue;
                        int xbScrollDownDelta = defaultXBDeltaValue;

                        //Rule, maximia are constants
                        if (mouseScrollButtonUpBinding != null && hardwareDefault.Scrolls != null && hardwareDefault.Scrolls.ScrollUpDelta is long scrollUpDelta)
                        {
                            // Values outside 1..10 are ignored. A JSON delta of 0 or 11 leaves the
                            // step at 2, while 7 becomes 7.
                            if (scrollUpDelta > 0 && scrollUpDelta <= 10)
                            {
                                xbScrollUpDelta = (int)scrollUpDelta;
                            }
                        }
                        //Rule, maximia are constants
                        if (mouseScrollButtonDownBinding != null && hardwareDefault.Scrolls != null && hardwareDefault.Scrolls.ScrollDownDelta is long scrollDownDelta)
                        {
                            if (scrollDownDelta > 0 && scrollDownDelta <= 10)
                            {
                                xbScrollDownDelta = (int)scrollDownDelta;
                            }
                        }

                        // Only ever cleared here, never set back to true. For example, an up delta
                        // of 5 with a missing down delta gives 5 against 2, which marks the deltas
                        // as different.
                        if (bindings.IsMainCollection && xbScrollUpDelta != xbScrollDownDelta)
                        {
                            bindings.IsSameScrollDelta = false;
                        }

                        // Once default hardware is found, the step is assigned to each scroll
                        // binding that exists.
                        if (mouseScrollButtonUpBinding != null)
                        {
                            // Each existing scroll binding gets its step, including the fallback 2
                            // when the JSON supplied none.
                            mouseScrollButtonUpBinding.MouseScrollDelta = xbScrollUpDelta;
                        }
                        if (mouseScrollButtonDownBinding != null)
                        {
                            mouseScrollButtonDownBinding.MouseScrollDelta = xbScrollDownDelta;
                        }
                    }
                }
            }

            return isAnyActivatorVirtualMappingPresent;
        }


        // groupIndex - Mouse/Keyboard tab; deviceIndex - Device tab; isMouse - mouse/keyboard tab;
        private bool ReadPeripheralBindingsFromFile(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, byte groupIndex, byte deviceIndex, bool isMouse, MainXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators)
        {
            // A null collection or JSON yields false before any list is read.
            if (bindings == null || rewasdJson == null)
            {
                return false;
            }
            bool isAnyActivatorVirtualMappingPresent = false;

            // Kept are only masks with at least one set button on this device's one-based id. A
            // mask combining this device with another one still passes this filter, but the base
            // reader's single-button match drops it.
            List<reWASDConfigJSON_3_0.Mask>? maskList = JsonGetMaskList(ref rewasdJson, true);
            if (maskList != null)
            {
                maskList = maskList.Where(x => x.MaskMask.Set != null && x.MaskMask.Set.Any(b => b.DeviceId == deviceIndex + 1)).ToList();
            }
            else
            {
                maskList = default;
            }

            var mappingList = JsonGetMappingList(ref rewasdJson, true);
            // The main collection sees only mappings without a shift id. Each shift pass below
            // gets only the mappings with its own id.
            var lastTypeMappingList = mappingList?.FindAll(x => x.Condition.ShiftId == null);

            // MAIN
            if (ReadBasePeripheralBindingCollection(ref rewasdJson, groupIndex, deviceIndex, isMouse, bindings, shiftModificators, ref maskList, ref lastTypeMappingList))
            {
                // The main collection is read first. Shift passes follow and can only add to the
                // result flag, never clear it.
                isAnyActivatorVirtualMappingPresent = true;
            }

            // SHIFTS
            if (bindings.ShiftXBBindingCollections != null && rewasdJson.Shifts?.Count > 0)
            {
                //maximum shifts in reWASD 6.0/6.1 = 20
                foreach (var rewasdShift in rewasdJson.Shifts.Where(x => x.ShiftShift != null && x.ShiftShift.Id > 0 && x.ShiftShift.Id <= 19))
                {
                    // The JSON shift is passed through as currShift. This enables the modifier and
                    // inheritance checks in the base reader.
                    var shiftShift = rewasdShift.ShiftShift;
                    int shiftId = (int)shiftShift.Id;

                    // JSON shifts with no matching collection in the bindings are ignored.
                    if (bindings.IsExistShiftXBBindingCollections(shiftId))
                    {
                        var preShiftMappingList = mappingList?.FindAll(x => x.Condition.ShiftId == shiftId);

                        if (ReadBasePeripheralBindingCollection(ref rewasdJson, groupIndex, deviceIndex, isMouse, bindings.GetShiftXBBindingCollections(shiftId), shiftModificators, ref maskList, ref preShiftMappingList, shiftShift))
                        {
                            isAnyActivatorVirtualMappingPresent = true;
                        }
                    }
                }
            }

            return isAnyActivatorVirtualMappingPresent;
        }

        /// <summary>
        /// Copies the group's X and Y sensitivities into the JSON stick element's sensitivity. It
        /// returns false if the element is null or no sensitivity object comes back. Otherwise it
        /// returns true, even when neither axis was written.
        /// </summary>
        private bool FillStickSensivity(ref reWASDConfigJSON_3_0.StickElement stickElement, BaseDirectionalAnalogGroup directionalGroup)
        {
            if (stickElement == null)
            {
                return false;
            }

            var sensitivity = JsonGetDeviceHardwareStickSensivity(ref stickElement, true);
            if (sensitivity == null)
            {
                return false;
            }

            // An axis is written only when its value lies in 1..32768 and is not 13573. Otherwise
            // the JSON keeps its existing value, so 0 or 40000 leaves X unchanged.
            if (directionalGroup.XSensitivity > 0 && directionalGroup.XSensitivity <= 32768 && directionalGroup.XSensitivity != 13573)
            {
                sensitivity.X = directionalGroup.XSensitivity;
            }

            if (directionalGroup.YSensitivity > 0 && directionalGroup.YSensitivity <= 32768 && directionalGroup.YSensitivity != 13573)
            {
                sensitivity.Y = directionalGroup.YSensitivity;
            }

            return true;
        }

        #endregion
    }
}
