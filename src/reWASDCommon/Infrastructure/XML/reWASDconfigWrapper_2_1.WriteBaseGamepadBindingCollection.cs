/*
 * Writes one gamepad binding collection, either a main layer or a shift layer, into a 2.1-format
 * config XML node. Per-stick sensitivity curves are written first. Then every binding is routed by
 * its GamepadButton value to one of three places: a stick node (click button, low/med/high zones,
 * four directions), a trigger node (whole trigger and its zones) or a plain button node. Zone
 * values come from the thresholds array. After the loop come stick-wide settings: unmapped axes,
 * per-stick mouse sensitivity and, on the main layer only, axis hardware ids for swapped or
 * inverted sticks. The GetStick, GetTrigger, GetButton, zone and direction getters are called
 * again for each write, reaching their nodes through currNode, and the *IdenticalToMain flags
 * suppress stick clicks, zones or directions in the cases tested below.
 */
using System;
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;
using reWASDConfigXML_2_1;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Utils.XBUtilModel;
using BelsaZo;

namespace reWASDCommon.Infrastructure.XML
{
    public partial class reWASDconfigWrapper_2_1
    {
        #region save-related functions

        /// <summary>
        /// thresholds is read by fixed index: 0–2 are the left stick's low/med/high, 3–5 the right
        /// stick's, 6–8 the left trigger's and 9–11 the right trigger's. Only the indices of zones
        /// actually written are read, so the array must reach the index of every mapped zone.
        /// shiftModificators is indexed only when bindings is a shift collection.
        /// shiftXBBindingCollections is only compared with null. saveHardware reaches the mapping
        /// writers for plain buttons, stick clicks and whole triggers. Zones and directions test
        /// mappings with false instead.
        /// </summary>
        private void WriteBaseGamepadBindingCollection(reWASDConfigXML_2_1.common currNode,
            BaseXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators, ushort[] thresholds,
            List<ShiftXBBindingCollection> shiftXBBindingCollections,
            bool leftStickClickIdenticalToMain = false, bool leftStickZonesIdenticalToMain = false, bool leftStickDirectionsIdenticalToMain = false,
            bool rightStickClickIdenticalToMain = false, bool rightStickZonesIdenticalToMain = false, bool rightStickDirectionsIdenticalToMain = false,
            bool saveHardware = true
            )
        {


            // The shift number defaults to 1 but is only read through shiftModificators when
            // isShift is true, because the skip test in the loop checks isShift first and
            // short-circuits, so a main collection never indexes shiftModificators.
            bool isShift = bindings.IsShiftCollection;
            int shiftModificatorNum = 1;
            if (isShift)
            {
                shiftModificatorNum = ((ShiftXBBindingCollection)bindings).ShiftModificatorNum;
            }

            //Sticks sensitivity settings
            if (bindings.LeftStickDirectionalGroup.Sensitivity != null)
            {
                // A scratch deflection struct is filled with defaults and then overwritten with
                // the binding's sensitivity, only so it can be compared with the default curve;
                // the scratch copy itself is not what gets written.
                var stickdeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref stickdeflection);
                XBUtils.CopyStickDeflectionFromBinding(bindings.LeftStickDirectionalGroup.Sensitivity, ref stickdeflection);
                // The curve is written when any shift collection list is passed, even an empty
                // one, or when it differs from the default. With a null list and a default curve,
                // the stick node is not requested here at all.
                if (shiftXBBindingCollections != null || (!XBUtils.IsStickCurveDeflectionDefault(ref stickdeflection))) 
                {
                    stick stick_left = GetStick(currNode, stickName.left);
                    // FillStickDeflection receives the binding's own Sensitivity object, not the
                    // scratch copy built above.
                    FillStickDeflection(stick_left, bindings.LeftStickDirectionalGroup.Sensitivity);
                }
            }
            // Same default test and write as for the left stick, applied to the right stick node.
            if (bindings.RightStickDirectionalGroup.Sensitivity != null)
            {
                var stickdeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref stickdeflection);
                XBUtils.CopyStickDeflectionFromBinding(bindings.RightStickDirectionalGroup.Sensitivity, ref stickdeflection);
                if (shiftXBBindingCollections != null || (!XBUtils.IsStickCurveDeflectionDefault(ref stickdeflection))) 
                {
                    stick stick_right = GetStick(currNode, stickName.right);
                    FillStickDeflection(stick_right, bindings.RightStickDirectionalGroup.Sensitivity);
                }
            }

            // Each binding goes through at most one of the three branches below, chosen by the
            // numeric value of its GamepadButton. Bindings that fail the content gate fall through
            // without touching currNode.
            foreach (XBBinding binding in bindings)
            {
                //avoid <button id="0" modificator="1" ... />
                if ((isShift) && (shiftModificators[shiftModificatorNum].IsGamepad) && (
                        Object.Equals(shiftModificators[shiftModificatorNum].GamepadButton, binding.GamepadButton)))
                {
                    // Reached only in a shift layer, for the gamepad button that is itself this
                    // layer's shift modifier. No mapping is written for it. At most its
                    // single-activator description is kept, on a button node whose single
                    // activator is forced to hold_until_release.
                    if (binding.SingleActivator.IsDescriptionPresent)
                    {
                        // The button id is the enum's numeric value as a decimal string, the same
                        // scheme the plain button branch uses.
                        button button_0 = GetButton(currNode, ((ushort)binding.GamepadButton).ToString());
                        // Both the activators container and its single activator are created when
                        // missing, so the mode and description assignments below never meet a
                        // null. An existing single activator keeps its object but has its mode
                        // replaced.
                        if (button_0.mapping.activators == null)
                            button_0.mapping.activators = new activators
                            {
                                single = new activatorSingle() { mode = "hold_until_release" }
                            };

                        if (button_0.mapping.activators.single == null)
                            button_0.mapping.activators.single = new activatorSingle { mode = "hold_until_release" };

                        button_0.mapping.activators.single.mode = "hold_until_release";
                        button_0.mapping.activators.single.description = binding.SingleActivator.Description;
                    }
                    // The continue runs whether or not a description was written, so the modifier
                    // button never reaches the mapping, rumble, zone or direction logic below.
                    continue;
                }

                // The gate passes saveHardware to IsMappingExist, while the zone, trigger-zone and
                // direction writers below call it with false. As a result, a binding that passes
                // here can still produce no zone or direction node.
                if (IsMappingExist(binding, saveHardware) || IsZeroRumbleExist(binding) || binding.IsAnyActivatorDescriptionPresent)
                {
                    //Node for stick
                    if (((ushort)binding.GamepadButton >= (ushort)GamepadButton.BTN_LEFT_THUMBSTICK_UP && (ushort)binding.GamepadButton <= (ushort)GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT) || 
                        (binding.GamepadButton == GamepadButton.BUTTON_9 || binding.GamepadButton == GamepadButton.BUTTON_10))
                    {
                        // The stick branch also takes BUTTON_9 and BUTTON_10, which are written as
                        // the button child of the left and right stick node respectively. The zone
                        // and direction checks that follow never match those two values.
                        if (binding.GamepadButton == GamepadButton.BUTTON_9)
                        {
                            // The hardware flag is decided per binding: in a shift layer with the
                            // left stick swapped, a click remapped to RightStickClick is written
                            // without its hardware part.
                            bool saveBindingAsHardware = saveHardware;
                            if (bindings.IsLeftStickSwapped && isShift)
                            {
                                if (Object.Equals(binding.RemapedTo, GamepadButtonDescription.RightStickClick))
                                    saveBindingAsHardware = false;
                            }
                            // Since !V || (V && same) reduces to !V || same, the click is skipped
                            // when no hardware is written, no activator has a description, and
                            // either there is no virtual mapping or leftStickClickIdenticalToMain
                            // is set. Example: a shift layer with a swapped left stick and
                            // BUTTON_9 remapped to RightStickClick, with no descriptions and no
                            // virtual mapping. Here continue runs and no left stick node is
                            // requested for the click.
                            if (!saveBindingAsHardware && !binding.IsAnyActivatorDescriptionPresent && 
                                (!binding.IsAnyActivatorVirtualMappingPresent || (binding.IsAnyActivatorVirtualMappingPresent && leftStickClickIdenticalToMain)))
                                continue;

                            // The stick's button gets the numeric id and, only when the lookup
                            // returns non-empty text, a description. An empty lookup leaves any
                            // existing description in place.
                            stick stick_left = GetStick(currNode, stickName.left);
                            stick_left.button.id = ((ushort)binding.GamepadButton).ToString();
                            string description = XBUtils.GetGamepadButtonDescription(binding.GamepadButton);
                            if (!string.IsNullOrEmpty(description))
                                stick_left.button.description = description;
                            // The mapping is written before the activators, using the per-binding
                            // hardware flag rather than saveHardware.
                            WriteMappedButton(stick_left.button, binding, saveBindingAsHardware);
                            WriteMappedButtonActivators(stick_left.button, binding);
                        }
                        if (binding.GamepadButton == GamepadButton.BUTTON_10)
                        {
                            // Mirror of the BUTTON_9 case for the right stick. A shift layer with
                            // the right stick swapped drops hardware for a click remapped to
                            // LeftStickClick, and rightStickClickIdenticalToMain takes part in the
                            // skip test.
                            bool saveBindingAsHardware = saveHardware;
                            if (bindings.IsRightStickSwapped && isShift)
                            {
                                if (Object.Equals(binding.RemapedTo, GamepadButtonDescription.LeftStickClick))
                                    saveBindingAsHardware = false;
                            }
                            if (!saveBindingAsHardware && !binding.IsAnyActivatorDescriptionPresent &&
                                (!binding.IsAnyActivatorVirtualMappingPresent || (binding.IsAnyActivatorVirtualMappingPresent && rightStickClickIdenticalToMain)))
                                continue;

                            stick stick_right = GetStick(currNode, stickName.right);
                            stick_right.button.id = ((ushort)binding.GamepadButton).ToString();
                            string description = XBUtils.GetGamepadButtonDescription(binding.GamepadButton);
                            if (!string.IsNullOrEmpty(description))
                                stick_right.button.description = description;
                            WriteMappedButton(stick_right.button, binding, saveBindingAsHardware);
                            WriteMappedButtonActivators(stick_right.button, binding);
                        }

                        // Left stick zones are written unless leftStickZonesIdenticalToMain is set
                        // while the left stick is swapped or has either axis inverted. With the
                        // flag unset, zones are always eligible.
                        if (!leftStickZonesIdenticalToMain || (!bindings.IsLeftStickSwapped && 
                            !bindings.IsLeftStickXInverted && !bindings.IsLeftStickYInverted))
                        {
                            if (binding.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_LOW)
                            {
                                // Each zone re-tests with IsMappingExist(binding, false) or an
                                // activator description, independently of saveHardware.
                                if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                                {
                                    stick stick_left = GetStick(currNode, stickName.left);
                                    zone zone_left_low = GetStickZone(stick_left, zoneName.low);
                                    // The left stick zones read thresholds[0], [1] and [2] for
                                    // low, med and high. For example, a thresholds[0] of 12000
                                    // becomes value "12000" on the low zone.
                                    zone_left_low.value = thresholds[0].ToString();
                                    WriteMappedZone(zone_left_low, binding);
                                }
                            }
                            if (binding.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_MED)
                            {
                                if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                                {
                                    stick stick_left = GetStick(currNode, stickName.left);
                                    zone zone_left_med = GetStickZone(stick_left, zoneName.med);
                                    zone_left_med.value = thresholds[1].ToString();
                                    WriteMappedZone(zone_left_med, binding);
                                }
                            }
                            if (binding.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH)
                            {
                                if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                                {
                                    stick stick_left = GetStick(currNode, stickName.left);
                                    zone zone_left_high = GetStickZone(stick_left, zoneName.high);
                                    zone_left_high.value = thresholds[2].ToString();
                                    WriteMappedZone(zone_left_high, binding);
                                }
                            }
                        }

                        // Same gate and layout for the right stick, reading thresholds[3] to [5]
                        // for low, med and high.
                        if (!rightStickZonesIdenticalToMain || (!bindings.IsRightStickSwapped && 
                            !bindings.IsRightStickXInverted && !bindings.IsRightStickYInverted))
                        {
                            if (binding.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW)
                            {
                                if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                                {
                                    stick stick_right = GetStick(currNode, stickName.right);
                                    zone zone_right_low = GetStickZone(stick_right, zoneName.low);
                                    zone_right_low.value = thresholds[3].ToString();
                                    WriteMappedZone(zone_right_low, binding);
                                }
                            }
                            if (binding.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_MED)
                            {
                                if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                                {
                                    stick stick_right = GetStick(currNode, stickName.right);
                                    zone zone_right_med = GetStickZone(stick_right, zoneName.med);
                                    zone_right_med.value = thresholds[4].ToString();
                                    WriteMappedZone(zone_right_med, binding);
                                }
                            }
                            if (binding.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH)
                            {
                                if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                                {
                                    stick stick_right = GetStick(currNode, stickName.right);
                                    zone zone_right_high = GetStickZone(stick_right, zoneName.high);
                                    zone_right_high.value = thresholds[5].ToString();
                                    WriteMappedZone(zone_right_high, binding);
                                }
                            }
                        }

                        //Nodes for stick directions
                        if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                        {
                            // All directions share the mapping test just above. Each stick's four
                            // directions are then gated like the zones: skipped only when the
                            // matching *DirectionsIdenticalToMain flag is set and that stick is
                            // swapped or has an inverted axis.
                            if (!leftStickDirectionsIdenticalToMain || 
                                (!bindings.IsLeftStickSwapped && !bindings.IsLeftStickXInverted && !bindings.IsLeftStickYInverted))
                            {
                                if (binding.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP)
                                {
                                    stick stick_left = GetStick(currNode, stickName.left);
                                    // The direction is requested with true and written first; only
                                    // afterwards is its content checked.
                                    direction direction_left_up = GetStickDirection(stick_left, directionName.up, true);
                                    WriteMappedDirection(direction_left_up, binding);

                                    // A direction is taken back out of the stick's analog
                                    // direction list when all three hold: its single activator is
                                    // empty, its mapping has no description, and disable_copying
                                    // is false. This keeps an empty direction element from being
                                    // saved. The same three-part test follows each of the other
                                    // seven directions.
                                    if (IsActivatorEmpty(direction_left_up.mapping.activators.single) && 
                                        string.IsNullOrEmpty(direction_left_up.mapping.description) &&
                                        !direction_left_up.mapping.disable_copying)
                                    {
                                        stick_left.analog.direction.Remove(direction_left_up);
                                    }
                                }
                                if (binding.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                                {
                                    stick stick_left = GetStick(currNode, stickName.left);
                                    direction direction_left_down = GetStickDirection(stick_left, directionName.down, true);
                                    WriteMappedDirection(direction_left_down, binding);
                                    if (IsActivatorEmpty(direction_left_down.mapping.activators.single) && 
                                        string.IsNullOrEmpty(direction_left_down.mapping.description) &&
                                        !direction_left_down.mapping.disable_copying)
                                    {
                                        stick_left.analog.direction.Remove(direction_left_down);
                                    }
                                }
                                if (binding.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT)
                                {
                                    stick stick_left = GetStick(currNode, stickName.left);
                                    direction direction_left_left = GetStickDirection(stick_left, directionName.left, true);
                                    WriteMappedDirection(direction_left_left, binding);
                                    if (IsActivatorEmpty(direction_left_left.mapping.activators.single) && 
                                        string.IsNullOrEmpty(direction_left_left.mapping.description) &&
                                        !direction_left_left.mapping.disable_copying)
                                    {
                                        stick_left.analog.direction.Remove(direction_left_left);
                                    }
                                }
                                if (binding.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
                                {
                                    stick stick_left = GetStick(currNode, stickName.left);
                                    direction direction_left_right = GetStickDirection(stick_left, directionName.right, true);
                                    WriteMappedDirection(direction_left_right, binding);
                                    if (IsActivatorEmpty(direction_left_right.mapping.activators.single) && 
                                        string.IsNullOrEmpty(direction_left_right.mapping.description) &&
                                        !direction_left_right.mapping.disable_copying)
                                    {
                                        stick_left.analog.direction.Remove(direction_left_right);
                                    }
                                }
                            }
                            // Right stick directions are gated by
                            // rightStickDirectionsIdenticalToMain together with the right stick's
                            // own swap and inversion flags.
                            if (!rightStickDirectionsIdenticalToMain ||
                                (!bindings.IsRightStickSwapped && !bindings.IsRightStickXInverted && !bindings.IsRightStickYInverted))
                            {
                                if (binding.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP)
                                {
                                    stick stick_right = GetStick(currNode, stickName.right);
                                    direction direction_right_up = GetStickDirection(stick_right, directionName.up, true);
                                    WriteMappedDirection(direction_right_up, binding);
                                    if (IsActivatorEmpty(direction_right_up.mapping.activators.single) && 
                                        string.IsNullOrEmpty(direction_right_up.mapping.description) &&
                                        !direction_right_up.mapping.disable_copying)
                                    {
                                        stick_right.analog.direction.Remove(direction_right_up);
                                    }
                                }
                                if (binding.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                                {
                                    stick stick_right = GetStick(currNode, stickName.right);
                                    direction direction_right_down = GetStickDirection(stick_right, directionName.down, true);
                                    WriteMappedDirection(direction_right_down, binding);
                                    if (IsActivatorEmpty(direction_right_down.mapping.activators.single) && 
                                        string.IsNullOrEmpty(direction_right_down.mapping.description) &&
                                        !direction_right_down.mapping.disable_copying)
                                    {
                                        stick_right.analog.direction.Remove(direction_right_down);
                                    }
                                }
                                if (binding.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT)
                                {
                                    stick stick_right = GetStick(currNode, stickName.right);
                                    direction direction_right_left = GetStickDirection(stick_right, directionName.left, true);
                                    WriteMappedDirection(direction_right_left, binding);
                                    if (IsActivatorEmpty(direction_right_left.mapping.activators.single) && 
                                        string.IsNullOrEmpty(direction_right_left.mapping.description) &&
                                        !direction_right_left.mapping.disable_copying)
                                    {
                                        stick_right.analog.direction.Remove(direction_right_left);
                                    }
                                }
                                if (binding.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                                {
                                    stick stick_right = GetStick(currNode, stickName.right);
                                    direction direction_right_right = GetStickDirection(stick_right, directionName.right, true);
                                    WriteMappedDirection(direction_right_right, binding);
                                    if (IsActivatorEmpty(direction_right_right.mapping.activators.single) && 
                                        string.IsNullOrEmpty(direction_right_right.mapping.description) &&
                                        !direction_right_right.mapping.disable_copying)
                                    {
                                        stick_right.analog.direction.Remove(direction_right_right);
                                    }
                                }
                            }
                        }
                    }
                    //Node for trigger
                    else if ((ushort)binding.GamepadButton >= (ushort)GamepadButton.BTN_LEFT_TRIGGER && (ushort)binding.GamepadButton <= (ushort)GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
                    {
                        // The trigger branch covers the numeric range from BTN_LEFT_TRIGGER to
                        // BTN_RIGHT_TRIGGER_HIGH. Whole triggers are written with saveHardware,
                        // while their zones use the same hardware-free test as stick zones.
                        if (binding.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                        {
                            trigger trigger_left = GetTrigger(currNode, triggerName.left);
                            WriteMappedTrigger(trigger_left, binding, saveHardware);
                        }

                        if (binding.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                        {
                            trigger trigger_right = GetTrigger(currNode, triggerName.right);
                            WriteMappedTrigger(trigger_right, binding, saveHardware);
                        }

                        if (binding.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER_LOW)
                        {
                            if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                            {
                                trigger trigger_left = GetTrigger(currNode, triggerName.left);
                                zone zone_left_low = GetTriggerZone(trigger_left, zoneName.low);
                                // Trigger zones read thresholds[6] to [8] for the left trigger and
                                // [9] to [11] for the right, in low, med, high order.
                                zone_left_low.value = thresholds[6].ToString();
                                WriteMappedZone(zone_left_low, binding);
                            }
                        }
                        if (binding.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER_MED)
                        {
                            if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                            {
                                trigger trigger_left = GetTrigger(currNode, triggerName.left);
                                zone zone_left_low = GetTriggerZone(trigger_left, zoneName.med);
                                zone_left_low.value = thresholds[7].ToString();
                                WriteMappedZone(zone_left_low, binding);
                            }
                        }
                        if (binding.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER_HIGH)
                        {
                            if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                            {
                                trigger trigger_left = GetTrigger(currNode, triggerName.left);
                                zone zone_left_low = GetTriggerZone(trigger_left, zoneName.high);
                                zone_left_low.value = thresholds[8].ToString();
                                WriteMappedZone(zone_left_low, binding);
                            }
                        }
                        if (binding.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER_LOW)
                        {
                            if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                            {
                                trigger trigger_right = GetTrigger(currNode, triggerName.right);
                                zone zone_right_low = GetTriggerZone(trigger_right, zoneName.low);
                                zone_right_low.value = thresholds[9].ToString();
                                WriteMappedZone(zone_right_low, binding);
                            }
                        }
                        if (binding.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER_MED)
                        {
                            if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                            {
                                trigger trigger_right = GetTrigger(currNode, triggerName.right);
                                zone zone_right_med = GetTriggerZone(trigger_right, zoneName.med);
                                zone_right_med.value = thresholds[10].ToString();
                                WriteMappedZone(zone_right_med, binding);
                            }
                        }
                        if (binding.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
                        {
                            if (IsMappingExist(binding, false) || binding.IsAnyActivatorDescriptionPresent)
                            {
                                trigger trigger_right = GetTrigger(currNode, triggerName.right);
                                zone zone_right_high = GetTriggerZone(trigger_right, zoneName.high);
                                zone_right_high.value = thresholds[11].ToString();
                                WriteMappedZone(zone_right_high, binding);
                            }
                        }
                    }
                    else
                    {
                        //<button id="0"... />
                        if (binding.GamepadButton != GamepadButton.BTN_NOT_SELECTED)
                        {
                            // Any other button except BTN_NOT_SELECTED becomes a button node keyed
                            // by its numeric enum value.
                            string button_id_str = ((ushort)binding.GamepadButton).ToString();

                            // BUTTON_12 is the one exception to the numeric id and is stored under
                            // id "63".
                            if (binding.GamepadButton == GamepadButton.BUTTON_12)
                                button_id_str = "63";

                            button newButton = GetButton(currNode, button_id_str);
                            string description = XBUtils.GetGamepadButtonDescription(binding.GamepadButton);
                            // Only a description that differs from the empty string is assigned;
                            // an empty one leaves the node's description as it is.
                            if (description != "")
                                newButton.description = description;
                            // As with stick clicks, the mapping is written before the activators,
                            // here with the caller's saveHardware.
                            WriteMappedButton(newButton, binding, saveHardware);
                            WriteMappedButtonActivators(newButton, binding);
                        }
                    }
                }
            }

            // An unmapped stick gets "unmap" as the hardware id of both axes. On the main layer
            // the swap and inversion block below runs afterwards, so a swapped stick or an
            // inverted axis ends up with the swap or invert id instead.
            if (bindings.LeftStickDirectionalGroup.IsUnmapped)
            {
                stick stick_left = GetStick(currNode, stickName.left);
                stickAxis stickA_left_x = GetStickAxis(stick_left, axisName.x, true);
                stickAxis stickA_left_y = GetStickAxis(stick_left, axisName.y, true);
                stickA_left_x.mapping.hardware.id = "unmap";
                stickA_left_y.mapping.hardware.id = "unmap";
            }
            if (bindings.RightStickDirectionalGroup.IsUnmapped)
            {
                stick stick_right = GetStick(currNode, stickName.right);
                stickAxis stickA_right_x = GetStickAxis(stick_right, axisName.x, true);
                stickAxis stickA_right_y = GetStickAxis(stick_right, axisName.y, true);
                stickA_right_x.mapping.hardware.id = "unmap";
                stickA_right_y.mapping.hardware.id = "unmap";
            }

            // A per-stick mouse sensitivity is written only when the group does not follow the
            // global setting and its own value differs from the global one. An equal value is left
            // out even with the global option off.
            if (!bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity && bindings.LeftStickDirectionalGroup.MouseSensitivity != bindings.LeftStickDirectionalGroup.GlobalMouseSensitivity)
            {
                stick stick_left = GetStick(currNode, stickName.left);
                stick_left.mouse_sensitivity.value = bindings.LeftStickDirectionalGroup.MouseSensitivity.ToString();
            }
            if (!bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity && bindings.RightStickDirectionalGroup.MouseSensitivity != bindings.RightStickDirectionalGroup.GlobalMouseSensitivity)
            {
                stick stick_right = GetStick(currNode, stickName.right);
                stick_right.mouse_sensitivity.value = bindings.RightStickDirectionalGroup.MouseSensitivity.ToString();
            }

            //fix for inverted
            if (!isShift)
            {
                // Swap and inversion axis ids are written only for the main layer; shift layers
                // write none here. An unswapped stick gets an id only on its inverted axes, each
                // on its own axis.
                if (!bindings.IsLeftStickSwapped)
                {
                    if (bindings.IsLeftStickYInverted)
                    {
                        stick stick_left = GetStick(currNode, stickName.left);
                        stickAxis stickA_left_y = GetStickAxis(stick_left, axisName.y, true);
                        stickA_left_y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_y);
                    }
                    if (bindings.IsLeftStickXInverted)
                    {
                        stick stick_left = GetStick(currNode, stickName.left);
                        stickAxis stickA_left_x = GetStickAxis(stick_left, axisName.x, true);
                        stickA_left_x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_x);
                    }
                }
                else
                {
                    // A swapped left stick always has both axes pointed at the right stick's axis
                    // ids. The left stick's own inversion flags then switch either axis to the
                    // right stick's inverted id. Example: swapped, Y inverted and X not gives x =
                    // stick_right_x and y = stick_right_invert_y.
                    stick stick_left = GetStick(currNode, stickName.left);
                    stickAxis stickA_right_x = GetStickAxis(stick_left, axisName.x, true);
                    stickAxis stickA_right_y = GetStickAxis(stick_left, axisName.y, true);
                    stickA_right_x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_x);
                    stickA_right_y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_y);
                    if (bindings.IsLeftStickYInverted)
                    {
                        stickA_right_y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_y);
                    }
                    if (bindings.IsLeftStickXInverted)
                    {
                        stickA_right_x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_x);
                    }
                }

                // The right stick follows the same rules, mirrored. When unswapped, it inverts its
                // own axes. When swapped, it points both axes at the left stick's ids and applies
                // the right stick's inversion flags to them.
                if (!bindings.IsRightStickSwapped)
                {
                    if (bindings.IsRightStickYInverted)
                    {
                        stick stick_right = GetStick(currNode, stickName.right);
                        stickAxis stickA_right_y = GetStickAxis(stick_right, axisName.y, true);
                        stickA_right_y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_y);
                    }
                    if (bindings.IsRightStickXInverted)
                    {
                        stick stick_right = GetStick(currNode, stickName.right);
                        stickAxis stickA_right_x = GetStickAxis(stick_right, axisName.x, true);
                        stickA_right_x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_x);
                    }
                }
                else
                {
                    stick stick_right = GetStick(currNode, stickName.right);
                    stickAxis stickA_left_x = GetStickAxis(stick_right, axisName.x, true);
                    stickAxis stickA_left_y = GetStickAxis(stick_right, axisName.y, true);
                    stickA_left_x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_x);
                    stickA_left_y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_y);
                    if (bindings.IsRightStickYInverted)
                    {
                        stickA_left_y.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_y);
                    }
                    if (bindings.IsRightStickXInverted)
                    {
                        stickA_left_x.mapping.hardware.id = GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_x);
                    }
                }
            }
        }
        #endregion
    }
}
