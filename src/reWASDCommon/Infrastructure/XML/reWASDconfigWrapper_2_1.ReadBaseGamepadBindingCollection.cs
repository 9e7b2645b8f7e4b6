/*
 * Turns one deserialized config node into gamepad bindings and reports whether anything in it
 * differs from the default layout. ReadBaseGamepadBindingCollection visits every GamepadButton
 * value except BTN_EMPTY. For each it finds the matching config element: a plain button, the
 * button of a stick or trigger, or a stick or trigger zone or direction. It passes that element to
 * the class's ReadButtonSingleActivator, ReadButtonOtherActivators or ReadZoneSingleActivator
 * helpers, which fill bindings[button]. Buttons left without a primary mapping get a fallback
 * single activator built from a four-byte port array, and rumble values are applied last. After
 * the loop it sets deadzone, response curve, mouse sensitivity, unmapping and axis swaps for both
 * stick groups.
 */
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Utils.Wrappers;
using BelsaZo;

using System;
using System.Linq;

using System.Text.Json;

using System.IO.Compression;
using System.Xml.Serialization;

using reWASDConfigXML_2_1;

namespace reWASDCommon.Infrastructure.XML
{
    public partial class reWASDconfigWrapper_2_1
    {

        /// <summary>
        /// Fills bindings in place and returns true as soon as any button, stick or axis is found
        /// to differ from default; the flag is only ever raised, never cleared. shiftModificators
        /// is consulted only when bindings is a shift collection, and mainBinding is passed
        /// straight through to ReadButtonHardwareRemap. Elements the node does not contain leave
        /// their bindings untouched, apart from the stick curves, which are reset to defaults when
        /// a stick element is absent.
        /// </summary>
        private bool ReadBaseGamepadBindingCollection(common currNode, BaseXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators, bool mainBinding = true) {
            // Starts false, so a node with no elements, default curves and no remaps returns
            // false. Every later assignment sets it to true.
            bool hasNonDefaultBinding = false;

            // Decides whether the shift-key guard inside the loop applies. For a base collection
            // the shift dictionary is never indexed.
            bool isShiftCollection = bindings.IsShiftCollection;
            // The default of 1 is never used as an index: the only read of shiftModificators sits
            // behind isShiftCollection, which short-circuits first.
            int shiftModificatorNumber = 1;
            if (isShiftCollection)
            {
                // The cast relies on IsShiftCollection being true only for
                // ShiftXBBindingCollection instances; any other type here would throw
                // InvalidCastException.
                shiftModificatorNumber = ((ShiftXBBindingCollection)bindings).ShiftModificatorNum;
            }

            bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
            bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;

            // Each enum value is processed independently. A later value can only overwrite its own
            // bindings[button] slot, so the order of values does not affect the result.
            foreach (reWASDCommon.Infrastructure.Enums.GamepadButton button in Enum.GetValues(typeof(reWASDCommon.Infrastructure.Enums.GamepadButton))) {
                // BTN_EMPTY has no element in the config and must never get a binding.
                if (button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_EMPTY) continue;

                bool hasRumbleMapping = false;
                uint rumbleDuration = 0;
                byte rumbleLeftMotorSpeed = 0;
                byte rumbleRightMotorSpeed = 0;
                byte rumbleLeftTriggerSpeed = 0;
                byte rumbleRightTriggerSpeed = 0;
                bool isPrimaryMappingPresent = false;

                // These macro inputs feed ConvertToMacroSequenceType in the fallback path, which
                // is only called when baseMacroPrimaryName is non-empty.
                string baseMacroPrimaryName = "";
                string baseMacroPrimaryState = "";

                string macroActivationMode = "";

                string macroRunningMode = "";


                // Looks up the static description for this enum value. If none exists, Array.Find
                // returns null and the button is skipped entirely: no binding is written and the
                // flag is unchanged.
                GamepadButtonDescription curButtonDescription = Array.Find
                    (GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS
                    , item => item.Button == button);

                if (curButtonDescription != null)
                {
                    // Carries the user-facing description from whichever config element is read
                    // below into the activator. It stays empty when no element is found.
                    string newButtonDescription = "";

                    // ports
                    byte[] ports = new byte[4] { 0, 0, 0, 0 };

                    GamepadButtonDescription currentButtonDescription = curButtonDescription;

                    // check if this binding has shift key 
                    if (isShiftCollection && shiftModificators[shiftModificatorNumber].IsGamepad && Equals(shiftModificators[shiftModificatorNumber].GamepadButton, curButtonDescription.Button))
                    {
                        // This button is the shift key of the current layer, so its mapping is not
                        // read; only a non-empty single-activator description is kept. The id is
                        // the enum value cast to ushort and written in decimal, for example value
                        // 12 becomes "12".
                        var xmlButtonModel = currNode.button.Find(x => x.id == ((ushort)curButtonDescription.Button).ToString());
                        // The ?. after xmlButtonModel short-circuits the whole chain, so a missing
                        // element gives null, IsNullOrEmpty returns true and nothing is written.
                        // mapping itself has no null guard.
                        if (!string.IsNullOrEmpty(xmlButtonModel?.mapping.activators?.single?.description))
                        {
                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);
                            bindings[button].SingleActivator.Description = xmlButtonModel.mapping.activators?.single?.description;
                        }
                    }
                    else
                    {
                        // LEFT stick
                        stick left_stick = null;

                        if (((int)curButtonDescription.Button >= 37 && (int)curButtonDescription.Button <= 50)
                            || curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_9
                            || curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_10)
                        {
                            // LEFT stick buttons
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_9)
                            {
                                // BUTTON_9 is read from the left stick's button element rather
                                // than from the top-level button list.
                                left_stick = GetStick(currNode, stickName.left, false);

                                if (left_stick != null)
                                {
                                    currentButtonDescription = ReadButtonHardwareRemap(curButtonDescription, left_stick.button, mainBinding);

                                    // Taken before the disable check so that a disabled button
                                    // still carries its description into the fallback activator.
                                    newButtonDescription = left_stick.button.mapping.description;

                                    // The disable marker applies only when copying is disabled and
                                    // the single activator has a key list that is present but
                                    // empty. A null list makes ?.Count yield null, which is not
                                    // equal to 0, so the else branch runs. Setting ports[0] to
                                    // 0x55 leaves isPrimaryMappingPresent false, and the fallback
                                    // builds the activator with scan code index 0x55.
                                    if (left_stick.button.mapping.disable_copying && left_stick.button.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                    else
                                    {
                                        // Replaces any existing entry with a fresh binding. The
                                        // Read helpers below receive the collection by ref and
                                        // fill this same slot.
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                        isPrimaryMappingPresent = true;

                                        // The single activator receives the element description.
                                        // The other activators at the next line are read with an
                                        // empty description.
                                        ReadButtonSingleActivator(ref bindings, left_stick.button, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        ReadButtonOtherActivators(ref bindings, left_stick.button, button, curButtonDescription, "");
                                    }

                                    // Only the first rumble entry is used. It is read whether or
                                    // not the mapping was disabled, so the fallback binding can
                                    // also carry rumble.
                                    if (left_stick.button.mapping.activators?.single?.rumble?.Count > 0)
                                        ReadRumble(left_stick.button.mapping.activators.single.rumble[0], ref hasRumbleMapping, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
                                }
                            }

                            // RIGHT stick buttons
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_10)
                            {
                                // Same flow as BUTTON_9, using the right stick's button element.
                                stick right_stick = GetStick(currNode, stickName.right, false);

                                if (right_stick != null)
                                {
                                    currentButtonDescription = ReadButtonHardwareRemap(curButtonDescription, right_stick.button, mainBinding);

                                    newButtonDescription = right_stick.button.mapping.description;

                                    if (right_stick.button.mapping.disable_copying && right_stick.button.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                        isPrimaryMappingPresent = true;

                                        ReadButtonSingleActivator(ref bindings, right_stick.button, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        ReadButtonOtherActivators(ref bindings, right_stick.button, button, curButtonDescription, "");
                                    }

                                    // First rumble entry of the right stick button only; any
                                    // further entries are ignored.
                                    if (right_stick.button.mapping.activators?.single?.rumble?.Count > 0)
                                        ReadRumble(right_stick.button.mapping.activators.single.rumble[0], ref hasRumbleMapping, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
                                }
                            }
                            // LEFT STICK ZONES
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_LOW)
                            {
                                // Zone entries do not read a hardware remap, so
                                // currentButtonDescription still equals curButtonDescription when
                                // the binding is built.
                                stick left_stick_low = GetStick(currNode, stickName.left, false);

                                if (left_stick_low != null)
                                {
                                    // A null result for the stick or the zone leaves this button
                                    // unread, so it falls through to the fallback path with all
                                    // ports at zero.
                                    zone left_stick_low_low = GetStickZone(left_stick_low, zoneName.low, false);

                                    if (left_stick_low_low != null)
                                    {
                                        newButtonDescription = left_stick_low_low.mapping.description;

                                        if (left_stick_low_low.mapping.disable_copying && left_stick_low_low.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            // Zones use only the zone reader. No other activators
                                            // are read, unlike the button branches.
                                            ReadZoneSingleActivator(ref bindings, left_stick_low_low.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_MED)
                            {
                                // Medium zone of the left stick; same read, disable and fallback
                                // rules as the low zone above.
                                stick left_stick_med = GetStick(currNode, stickName.left, false);

                                if (left_stick_med != null)
                                {
                                    zone left_stick_med_med = GetStickZone(left_stick_med, zoneName.med, false);

                                    if (left_stick_med_med != null)
                                    {
                                        newButtonDescription = left_stick_med_med.mapping.description;

                                        if (left_stick_med_med.mapping.disable_copying && left_stick_med_med.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, left_stick_med_med.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            // High zone of the left stick; same pattern as the low and medium
                            // zones.
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_HIGH)
                            {
                                stick left_stick_high = GetStick(currNode, stickName.left, false);

                                if (left_stick_high != null)
                                {
                                    zone left_stick_high_high = GetStickZone(left_stick_high, zoneName.high, false);

                                    if (left_stick_high_high != null)
                                    {
                                        newButtonDescription = left_stick_high_high.mapping.description;

                                        if (left_stick_high_high.mapping.disable_copying && left_stick_high_high.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, left_stick_high_high.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            // RIGHT STICK ZONES
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_LOW)
                            {
                                // Right-stick zones mirror the left-stick zone handling, including
                                // the 0x55 marker when copying is disabled with an empty key list.
                                stick right_stick_low = GetStick(currNode, stickName.right, false);

                                if (right_stick_low != null)
                                {
                                    zone right_stick_low_low = GetStickZone(right_stick_low, zoneName.low, false);

                                    if (right_stick_low_low != null)
                                    {
                                        newButtonDescription = right_stick_low_low.mapping.description;

                                        if (right_stick_low_low.mapping.disable_copying && right_stick_low_low.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_stick_low_low.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_MED)
                            {
                                // Medium zone of the right stick, read the same way.
                                stick right_stick_med = GetStick(currNode, stickName.right, false);

                                if (right_stick_med != null)
                                {
                                    zone right_stick_med_med = GetStickZone(right_stick_med, zoneName.med, false);

                                    if (right_stick_med_med != null)
                                    {
                                        newButtonDescription = right_stick_med_med.mapping.description;

                                        if (right_stick_med_med.mapping.disable_copying && right_stick_med_med.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_stick_med_med.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH)
                            {
                                // High zone of the right stick, read the same way.
                                stick right_stick_high = GetStick(currNode, stickName.right, false);

                                if (right_stick_high != null)
                                {
                                    zone right_stick_high_high = GetStickZone(right_stick_high, zoneName.high, false);

                                    if (right_stick_high_high != null)
                                    {
                                        newButtonDescription = right_stick_high_high.mapping.description;

                                        if (right_stick_high_high.mapping.disable_copying && right_stick_high_high.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_stick_high_high.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }

                            // LEFT STICK DIRECTIONS
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_UP)
                            {
                                // Direction entries come from GetStickDirection instead of
                                // GetStickZone, but otherwise follow the zone pattern:
                                // description, disable test, then ReadZoneSingleActivator.
                                stick left_stick_up = GetStick(currNode, stickName.left, false);

                                if (left_stick_up != null)
                                {
                                    direction left_stick_up_up = GetStickDirection(left_stick_up, directionName.up, false);
                                    if (left_stick_up_up != null)
                                    {
                                        newButtonDescription = left_stick_up_up.mapping.description;

                                        if (left_stick_up_up.mapping.disable_copying && left_stick_up_up.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, left_stick_up_up.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                            {
                                // Left stick down direction; the local holds the down entry
                                // despite its name.
                                stick left_stick_down = GetStick(currNode, stickName.left, false);

                                if (left_stick_down != null)
                                {
                                    direction left_stick_up_down = GetStickDirection(left_stick_down, directionName.down, false);
                                    if (left_stick_up_down != null)
                                    {
                                        newButtonDescription = left_stick_up_down.mapping.description;

                                        if (left_stick_up_down.mapping.disable_copying && left_stick_up_down.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, left_stick_up_down.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_LEFT)
                            {
                                // Left stick left direction, handled like the other directions.
                                stick left_stick_left = GetStick(currNode, stickName.left, false);

                                if (left_stick_left != null)
                                {
                                    direction left_stick_up_left = GetStickDirection(left_stick_left, directionName.left, false);
                                    if (left_stick_up_left != null)
                                    {
                                        newButtonDescription = left_stick_up_left.mapping.description;

                                        if (left_stick_up_left.mapping.disable_copying && left_stick_up_left.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, left_stick_up_left.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
                            {
                                // Left stick right direction, handled like the other directions.
                                stick left_stick_right = GetStick(currNode, stickName.left, false);

                                if (left_stick_right != null)
                                {
                                    direction left_stick_up_right = GetStickDirection(left_stick_right, directionName.right, false);
                                    if (left_stick_up_right != null)
                                    {
                                        newButtonDescription = left_stick_up_right.mapping.description;

                                        if (left_stick_up_right.mapping.disable_copying && left_stick_up_right.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, left_stick_up_right.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }

                            // RIGHT STICK DIRECTIONS
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_UP)
                            {
                                // Right-stick directions mirror the left-stick ones, reading the
                                // right stick element.
                                stick right_stick_up = GetStick(currNode, stickName.right, false);

                                if (right_stick_up != null)
                                {
                                    direction right_stick_up_up = GetStickDirection(right_stick_up, directionName.up, false);
                                    if (right_stick_up_up != null)
                                    {
                                        newButtonDescription = right_stick_up_up.mapping.description;

                                        if (right_stick_up_up.mapping.disable_copying && right_stick_up_up.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_stick_up_up.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                            {
                                // Right stick down direction.
                                stick right_stick_down = GetStick(currNode, stickName.right, false);

                                if (right_stick_down != null)
                                {
                                    direction right_stick_up_down = GetStickDirection(right_stick_down, directionName.down, false);
                                    if (right_stick_up_down != null)
                                    {
                                        newButtonDescription = right_stick_up_down.mapping.description;

                                        if (right_stick_up_down.mapping.disable_copying && right_stick_up_down.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_stick_up_down.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT)
                            {
                                // Right stick left direction.
                                stick right_stick_left = GetStick(currNode, stickName.right, false);

                                if (right_stick_left != null)
                                {
                                    direction right_stick_up_left = GetStickDirection(right_stick_left, directionName.left, false);
                                    if (right_stick_up_left != null)
                                    {
                                        newButtonDescription = right_stick_up_left.mapping.description;

                                        if (right_stick_up_left.mapping.disable_copying && right_stick_up_left.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_stick_up_left.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                            {
                                // Right stick right direction.
                                stick right_stick_right = GetStick(currNode, stickName.right, false);

                                if (right_stick_right != null)
                                {
                                    direction right_stick_up_right = GetStickDirection(right_stick_right, directionName.right, false);
                                    if (right_stick_up_right != null)
                                    {
                                        newButtonDescription = right_stick_up_right.mapping.description;

                                        if (right_stick_up_right.mapping.disable_copying && right_stick_up_right.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_stick_up_right.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                        }
                        else if (((int)curButtonDescription.Button >= (int)reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_TRIGGER && (int)curButtonDescription.Button <= (int)reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_TRIGGER_HIGH))
                        {
                            // TRIGGERS
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_TRIGGER)
                            {
                                // Whole triggers read a hardware remap from the trigger's button
                                // element before deciding between analog and button mapping.
                                trigger left_trigger = GetTrigger(currNode, triggerName.left, false);

                                if (left_trigger != null)
                                {
                                    currentButtonDescription = ReadButtonHardwareRemap(curButtonDescription, left_trigger.button, mainBinding);

                                    if (left_trigger.analog.mapping.key.Count > 0)
                                    {
                                        ReadTriggerAnalogKeyBytes(ref ports, left_trigger.analog.mapping.key);

                                        // The analog description replaces the button one, because
                                        // the analog keys become the activator.
                                        newButtonDescription = left_trigger.analog.mapping.description;
                                    }
                                    else
                                    {
                                        // With no analog keys, the trigger is read like an
                                        // ordinary button, including the 0x55 disable rule.
                                        newButtonDescription = left_trigger.button.mapping.description;

                                        if (left_trigger.button.mapping.disable_copying && left_trigger.button.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            // Single and other activators are read from the
                                            // trigger's button element, as for stick buttons.
                                            ReadButtonSingleActivator(ref bindings, left_trigger.button, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                            ReadButtonOtherActivators(ref bindings, left_trigger.button, button, curButtonDescription, "");
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_TRIGGER)
                            {
                                // The right trigger follows the same analog-first, then button
                                // flow as the left trigger.
                                trigger right_trigger = GetTrigger(currNode, triggerName.right, false);

                                if (right_trigger != null)
                                {
                                    currentButtonDescription = ReadButtonHardwareRemap(curButtonDescription, right_trigger.button, mainBinding);

                                    // A non-empty analog key list of the right trigger routes this
                                    // button to the port-based fallback.
                                    if (right_trigger.analog.mapping.key.Count > 0)
                                    {
                                        ReadTriggerAnalogKeyBytes(ref ports, right_trigger.analog.mapping.key);

                                        newButtonDescription = right_trigger.analog.mapping.description;
                                    }
                                    else
                                    {
                                        // Button-style reading of the right trigger when it has no
                                        // analog keys.
                                        newButtonDescription = right_trigger.button.mapping.description;

                                        if (right_trigger.button.mapping.disable_copying && right_trigger.button.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadButtonSingleActivator(ref bindings, right_trigger.button, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                            ReadButtonOtherActivators(ref bindings, right_trigger.button, button, curButtonDescription, "");
                                        }
                                    }
                                }
                            }

                            // LEFT TRIGGER ZONES
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_TRIGGER_LOW)
                            {
                                // Trigger zones use GetTriggerZone and read no hardware remap,
                                // matching the stick zone handling.
                                trigger left_trigger_low = GetTrigger(currNode, triggerName.left, false);

                                if (left_trigger_low != null)
                                {
                                    zone left_trigger_low_low = GetTriggerZone(left_trigger_low, zoneName.low, false);

                                    if (left_trigger_low_low != null)
                                    {
                                        newButtonDescription = left_trigger_low_low.mapping.description;

                                        if (left_trigger_low_low.mapping.disable_copying && left_trigger_low_low.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, left_trigger_low_low.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_TRIGGER_MED)
                            {
                                // Medium zone of the left trigger.
                                trigger left_trigger_med = GetTrigger(currNode, triggerName.left, false);

                                if (left_trigger_med != null)
                                {
                                    zone left_trigger_med_med = GetTriggerZone(left_trigger_med, zoneName.med, false);

                                    if (left_trigger_med_med != null)
                                    {
                                        newButtonDescription = left_trigger_med_med.mapping.description;

                                        if (left_trigger_med_med.mapping.disable_copying && left_trigger_med_med.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, left_trigger_med_med.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_TRIGGER_HIGH)
                            {
                                // High zone of the left trigger.
                                trigger left_trigger_high = GetTrigger(currNode, triggerName.left, false);

                                if (left_trigger_high != null)
                                {
                                    zone left_trigger_high_high = GetTriggerZone(left_trigger_high, zoneName.high, false);

                                    if (left_trigger_high_high != null)
                                    {
                                        newButtonDescription = left_trigger_high_high.mapping.description;

                                        if (left_trigger_high_high.mapping.disable_copying && left_trigger_high_high.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, left_trigger_high_high.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            // RIGHT TRIGGER ZONES
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_TRIGGER_LOW)
                            {
                                // Right trigger zones mirror the left trigger zones.
                                trigger right_trigger_low = GetTrigger(currNode, triggerName.right, false);

                                if (right_trigger_low != null)
                                {
                                    zone right_trigger_low_low = GetTriggerZone(right_trigger_low, zoneName.low, false);

                                    if (right_trigger_low_low != null)
                                    {
                                        newButtonDescription = right_trigger_low_low.mapping.description;

                                        if (right_trigger_low_low.mapping.disable_copying && right_trigger_low_low.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_trigger_low_low.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_TRIGGER_MED)
                            {
                                // Medium zone of the right trigger.
                                trigger right_trigger_med = GetTrigger(currNode, triggerName.right, false);

                                if (right_trigger_med != null)
                                {
                                    zone right_trigger_med_med = GetTriggerZone(right_trigger_med, zoneName.med, false);

                                    if (right_trigger_med_med != null)
                                    {
                                        newButtonDescription = right_trigger_med_med.mapping.description;

                                        if (right_trigger_med_med.mapping.disable_copying && right_trigger_med_med.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_trigger_med_med.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
                            {
                                // High zone of the right trigger.
                                trigger right_trigger_high = GetTrigger(currNode, triggerName.right, false);

                                if (right_trigger_high != null)
                                {
                                    zone right_trigger_high_high = GetTriggerZone(right_trigger_high, zoneName.high, false);

                                    if (right_trigger_high_high != null)
                                    {
                                        newButtonDescription = right_trigger_high_high.mapping.description;

                                        if (right_trigger_high_high.mapping.disable_copying && right_trigger_high_high.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                            isPrimaryMappingPresent = true;

                                            ReadZoneSingleActivator(ref bindings, right_trigger_high_high.mapping, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // BUTTON_12 is read from button 63
                            if (curButtonDescription.Button == reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_12 && currNode.button.Exists(item => item.id == "63"))
                            {
                                // The Exists check above guarantees that Find returns an element.
                                // If no "63" entry exists, BUTTON_12 falls to the next branch and
                                // is looked up under its own numeric id.
                                var xmlButtonModel = currNode.button.Find(x => x.id == "63");
                                // Rumble is read before the disable check, so it applies to the
                                // primary binding or to the fallback binding alike.
                                if (xmlButtonModel.mapping.activators?.single?.rumble?.Count > 0)
                                    ReadRumble(xmlButtonModel.mapping.activators.single.rumble[0], ref hasRumbleMapping, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);

                                currentButtonDescription = ReadButtonHardwareRemap(curButtonDescription, xmlButtonModel, mainBinding);
                                newButtonDescription = xmlButtonModel.mapping.description;

                                // Same disable rule as the stick buttons: copying disabled with a
                                // present but empty key list gives the 0x55 marker.
                                if (xmlButtonModel.mapping.disable_copying && xmlButtonModel.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                else
                                {
                                    bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                    isPrimaryMappingPresent = true;

                                    ReadButtonSingleActivator(ref bindings, xmlButtonModel, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                    ReadButtonOtherActivators(ref bindings, xmlButtonModel, button, curButtonDescription, "");
                                }
                            }
                            else if (currNode.button.Exists(item => item.id == ((ushort)curButtonDescription.Button).ToString()))
                            {
                                // General buttons are matched by the decimal string of their
                                // ushort enum value. Buttons with no matching entry keep whatever
                                // bindings[button] already held and pass on to the fallback path.
                                var xmlButtonModel = currNode.button.Find(x => x.id == ((ushort)curButtonDescription.Button).ToString());
                                if (xmlButtonModel.mapping.activators?.single?.rumble?.Count > 0)
                                    ReadRumble(xmlButtonModel.mapping.activators.single.rumble[0], ref hasRumbleMapping, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);

                                currentButtonDescription = ReadButtonHardwareRemap(curButtonDescription, xmlButtonModel, mainBinding);
                                newButtonDescription = xmlButtonModel.mapping.description;

                                // Disabled with an empty key list gives the marker; anything else
                                // gets a full primary binding.
                                if (xmlButtonModel.mapping.disable_copying && xmlButtonModel.mapping.activators?.single?.key?.Count == 0) ports[0] = 0x55;
                                else
                                {
                                    bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription);

                                    isPrimaryMappingPresent = true;

                                    ReadButtonSingleActivator(ref bindings, xmlButtonModel, button, curButtonDescription, currentButtonDescription, newButtonDescription);
                                    ReadButtonOtherActivators(ref bindings, xmlButtonModel, button, curButtonDescription, "");
                                }
                            }
                        }

                        // A button counts as non-default if ports[0] holds a real key (non-zero
                        // and not 85, which is the 0x55 disable marker), if it is physically
                        // remapped, or if its primary binding has any virtual mapping. The
                        // short-circuit keeps bindings[button] from being read unless this
                        // iteration created it. Example: ports[0] = 0x55 alone does not raise the
                        // flag.
                        if ((ports[0] != 0 && ports[0] != 85) || (IsHardwareRemap(curButtonDescription, currentButtonDescription) || (isPrimaryMappingPresent && bindings[button].IsAnyActivatorVirtualMappingPresent)))
                        {
                            hasNonDefaultBinding = true;
                        }

                        // Fallback for every button not given a primary binding above. It covers
                        // disabled buttons, analog trigger keys and buttons with no config entry.
                        // This guarantees bindings[button] exists before the rumble block reads
                        // it.
                        if (!isPrimaryMappingPresent)
                        {
                            MacroSequence macroSequence = null;

                            bool isLocalTurbo = false;
                            bool isLocalToggle = false;
                            // Default repeat count of 1 and zero interval and delay, unless
                            // ConvertToMacroSequenceType overwrites them through ref.
                            int macroRepeatCount = 1;
                            int macroInterval = 0;
                            int macroKeyDelaySilentChange = 0;

                            // A single key in ports[0] becomes the activator's scan code directly.
                            // A second key in ports[1] forces port to 0 and switches to a macro.
                            // Example: {0x55,0,0,0} gives port 0x55 and no macro; {10,20,0,0}
                            // gives port 0 and a two-key macro.
                            byte port = ports[0];
                            if (ports[1] != 0)
                                port = 0;

                            // macroSequence stays null whenever port is non-zero, so the activator
                            // then carries only the scan code.
                            if (port == 0)
                            {
                                // Onetime is the default type. When a base macro name is set,
                                // ConvertToMacroSequenceType picks the type and also fills the
                                // turbo, toggle, repeat, interval and delay locals.
                                reWASDCommon.Infrastructure.Enums.MacroSequenceType macroSequenceType = reWASDCommon.Infrastructure.Enums.MacroSequenceType.Onetime;

                                // get macro type
                                if (baseMacroPrimaryName != "")
                                    macroSequenceType = ConvertToMacroSequenceType(baseMacroPrimaryName, baseMacroPrimaryState, macroActivationMode, macroRunningMode, ref isLocalTurbo, ref isLocalToggle, ref macroRepeatCount, ref macroInterval, ref macroKeyDelaySilentChange);

                                // create macro sequence
                                macroSequence = new MacroSequence(button, macroSequenceType, reWASDCommon.Infrastructure.Enums.ActivatorType.Single);

                                // add macro buttons (up to four)
                                for (int i = 0; i < 4; i++)
                                {
                                    // Zero bytes are skipped, so {0,12,0,34} adds two Down keys,
                                    // 12 then 34. With all ports zero the macro is created empty.
                                    if (ports[i] != 0)
                                        macroSequence.Add(new MacroKeyBinding(ports[i], reWASDCommon.Infrastructure.Enums.MacroKeyType.Down));
                                }

                                // The interval is scaled by 10, so 5 becomes 50 and the default 0
                                // stays 0.
                                macroSequence.RepeatCount = macroRepeatCount;
                                macroSequence.RepeatInterval = macroInterval * 10;
                                // The key delay is applied only when a running mode is given and
                                // the raw value is at most 50. Scaled by 10, it is capped at 500;
                                // larger raw values leave the default untouched.
                                if (!string.IsNullOrEmpty(macroRunningMode) && macroKeyDelaySilentChange <= 50)
                                {
                                    macroSequence.KeyDelaySilentChange = macroKeyDelaySilentChange * 10;
                                }
                            }

                            // Replaces any binding already stored for this button. The nested
                            // initializer assigns into the dictionary the XBBinding constructor
                            // created rather than replacing it, storing a Single activator that
                            // holds the macro (possibly null), the scan code for index port and
                            // the element description.
                            bindings[button] = new XBBinding(bindings, curButtonDescription, currentButtonDescription) 
                            {
                                ActivatorXBBindingDictionary = { [reWASDCommon.Infrastructure.Enums.ActivatorType.Single] = new ActivatorXBBinding(curButtonDescription.Button, reWASDCommon.Infrastructure.Enums.ActivatorType.Single, macroSequence, KeyScanCodeV2.GetKeyScanCodeByIndex(port), newButtonDescription) }
            };

                            // Both the local turbo and toggle setters and the compiler flags
                            // receive the same values, so the two sets stay in step.
                            bindings[button].SingleActivator.SetIsTurboLocal(isLocalTurbo);
                            bindings[button].SingleActivator.SetIsToggleLocal(isLocalToggle);
                            bindings[button].SingleActivator.turboFlagForCompiler = isLocalTurbo;
                            bindings[button].SingleActivator.toggleFlagForCompiler = isLocalToggle;
                        }

                        // set RUMBLE values
                        if (hasRumbleMapping)
                        {
                            // Each motor or trigger counts as locally set only when its speed is
                            // in 1..100. Zero, or a byte value above 100, turns that flag off
                            // while the raw speed is still stored below.
                            bindings[button].SingleActivator.SetIsRumbleLocal((rumbleLeftMotorSpeed > 0 && rumbleLeftMotorSpeed <= 100), (rumbleRightMotorSpeed > 0 && rumbleRightMotorSpeed <= 100), (rumbleLeftTriggerSpeed > 0 && rumbleLeftTriggerSpeed <= 100), (rumbleRightTriggerSpeed > 0 && rumbleRightTriggerSpeed <= 100));
                            // The duration is scaled by 10 in uint arithmetic and then truncated
                            // to ushort. For example 150 gives 1500, while values above 6553 wrap
                            // around.
                            bindings[button].SingleActivator.RumbleDuration = (ushort)(rumbleDuration * 10);
                            bindings[button].SingleActivator.RumbleLeftMotorSpeed = rumbleLeftMotorSpeed;
                            bindings[button].SingleActivator.RumbleRightMotorSpeed = rumbleRightMotorSpeed;
                            bindings[button].SingleActivator.RumbleLeftTriggerSpeed = rumbleLeftTriggerSpeed;
                            bindings[button].SingleActivator.RumbleRightTriggerSpeed = rumbleRightTriggerSpeed;
                        }
                    }
                }
            }

            // Stick-level settings are read once, after all buttons, because they apply to the
            // directional groups rather than to single buttons.
            stick leftStick = GetStick(currNode, stickName.left, false);
            if (leftStick != null) {
                stickAxis leftStickAxisX = GetStickAxis(leftStick, axisName.x, true);
                stickAxis leftStickAxisY = GetStickAxis(leftStick, axisName.y, true);
                // The stick counts as unmapped only when both axes exist and both hardware ids
                // equal "unmap". One unmapped axis alone does not trigger Unmap.
                if (leftStickAxisX != null && leftStickAxisY != null && leftStickAxisX.mapping.hardware.id == "unmap" && leftStickAxisY.mapping.hardware.id == "unmap")
                {
                    bindings.LeftStickDirectionalGroup.Unmap();
                    hasNonDefaultBinding = true;
                }

                // Wraps the deflection curve read from the config; this wrapped copy becomes the
                // group's Sensitivity below.
                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE curveDeflectionL = new(GetStickDeflection(leftStick));
                // A first horizontal point with non-zero travel but output 0 is read as a hardware
                // deadzone of that travel. Example: travel 15, new value 0 gives XLow = 15.
                if (curveDeflectionL.HorizontalPoint[0].TravelDistance != 0 && curveDeflectionL.HorizontalPoint[0].NewValue == 0) {
                    bindings.LeftStickDirectionalGroup.XLow = Convert.ToUInt16(curveDeflectionL.HorizontalPoint[0].TravelDistance);
                    bindings.LeftStickDirectionalGroup.IsHardwareDeadzone = true;
                    hasNonDefaultBinding = true;
                }

                // The raw curve is read again because IsStickCurveDeflectionCustom takes it by
                // ref. Only its verdict is used, to raise the flag.
                JALRALIA_GAMEPAD_STICK_DEFLECTION curveDeflectionLOriginal = GetStickDeflection(leftStick);
                if (XBUtils.IsStickCurveDeflectionCustom(ref curveDeflectionLOriginal))
                {
                    hasNonDefaultBinding = true;
                }

                // Assigned whether or not the curve is custom, so the group always reflects the
                // config's curve when the stick element exists.
                bindings.LeftStickDirectionalGroup.Sensitivity = curveDeflectionL;
                if (!string.IsNullOrEmpty(leftStick.mouse_sensitivity.value)) {
                    ushort leftMouseSensitivity = Convert.ToUInt16(leftStick.mouse_sensitivity.value);
                    // Only 1..100 and different from the current global value switches the group
                    // to its own sensitivity. Mouse sensitivity alone never raises
                    // hasNonDefaultBinding.
                    if (leftMouseSensitivity != bindings.LeftStickDirectionalGroup.GlobalMouseSensitivity && leftMouseSensitivity > 0 && leftMouseSensitivity <= 100) {
                        bindings.LeftStickDirectionalGroup.MouseSensitivity = leftMouseSensitivity;
                        bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
                    }
                }
            }
            else
            {
                // With no left stick element, the group gets a blank curve reset to the default
                // shape, and the flag stays unchanged.
                JALRALIA_GAMEPAD_STICK_DEFLECTION curveDeflectionL = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref curveDeflectionL);
                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE curveDeflectionLNPropChange = new(curveDeflectionL);
                bindings.LeftStickDirectionalGroup.Sensitivity = curveDeflectionLNPropChange;
            }

            // The right stick gets the same unmap, deadzone, curve and mouse sensitivity handling
            // as the left.
            stick rightStick = GetStick(currNode, stickName.right, false);
            if (rightStick != null) {
                stickAxis rightStickAxisX = GetStickAxis(rightStick, axisName.x, true);
                stickAxis rightStickAxisY = GetStickAxis(rightStick, axisName.y, true);
                // Both right axes must be present and both ids must be "unmap" for the group to be
                // unmapped.
                if (rightStickAxisX != null && rightStickAxisY != null && rightStickAxisX.mapping.hardware.id == "unmap" && rightStickAxisY.mapping.hardware.id == "unmap")
                {
                    bindings.RightStickDirectionalGroup.Unmap();
                    hasNonDefaultBinding = true;
                }

                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE curveDeflectionR = new(GetStickDeflection(rightStick));
                // Same deadzone rule as the left stick: non-zero travel with output 0 on the first
                // horizontal point.
                if (curveDeflectionR.HorizontalPoint[0].TravelDistance != 0 && curveDeflectionR.HorizontalPoint[0].NewValue == 0)
                {
                    bindings.RightStickDirectionalGroup.XLow = Convert.ToUInt16(curveDeflectionR.HorizontalPoint[0].TravelDistance);
                    bindings.RightStickDirectionalGroup.IsHardwareDeadzone = true;
                    hasNonDefaultBinding = true;
                }

                // The raw right-stick curve is tested for custom shape; only the flag depends on
                // it.
                JALRALIA_GAMEPAD_STICK_DEFLECTION curveDeflectionLOriginal = GetStickDeflection(rightStick);
                if (XBUtils.IsStickCurveDeflectionCustom(ref curveDeflectionLOriginal))
                {
                    hasNonDefaultBinding = true;
                }

                bindings.RightStickDirectionalGroup.Sensitivity = curveDeflectionR;
                // Same rules as the left stick: empty keeps global, and only 1..100 differing from
                // global is applied.
                if (!string.IsNullOrEmpty(rightStick.mouse_sensitivity.value)) {
                    ushort rightMouseSensitivity = Convert.ToUInt16(rightStick.mouse_sensitivity.value);
                    if (rightMouseSensitivity != bindings.RightStickDirectionalGroup.GlobalMouseSensitivity && rightMouseSensitivity > 0 && rightMouseSensitivity <= 100) {
                        bindings.RightStickDirectionalGroup.MouseSensitivity = rightMouseSensitivity;
                        bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
                    }
                }
            }
            else
            {
                // Default curve for a missing right stick element, without touching the flag.
                JALRALIA_GAMEPAD_STICK_DEFLECTION curveDeflectionR = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref curveDeflectionR);
                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE curveDeflectionRNPropChange = new(curveDeflectionR);
                bindings.RightStickDirectionalGroup.Sensitivity = curveDeflectionRNPropChange;
            }

            // Axis swaps and inversions run after unmapping and curves. The axes are fetched with
            // false here instead of the true used for the unmap test. Each check is a separate if,
            // so if more than one id matched, the last assignment would win.
            if (leftStick != null) {
                stickAxis leftStickY = GetStickAxis(leftStick, axisName.y, false);
                if (leftStickY != null) {
                    // An inverted left Y swaps the targets of up and down within the left stick.
                    if (leftStickY.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_y)) {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickDown;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickUp;
                        hasNonDefaultBinding = true;
                    }
                    // Left Y sent to the right stick's Y: up and down point to the right stick's
                    // up and down.
                    if (leftStickY.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_y)) {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickUp;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickDown;
                        hasNonDefaultBinding = true;
                    }
                    // Left Y sent to the right stick's inverted Y: up and down map to the right
                    // stick's down and up.
                    if (leftStickY.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_y))  {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickDown;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickUp;
                        hasNonDefaultBinding = true;
                    }
                }
                // The same three cases for the left X axis, applied to the left and right
                // direction values.
                stickAxis leftStickX = GetStickAxis(leftStick, axisName.x, false);
                if (leftStickX != null) {
                    // An inverted left X swaps the left and right targets.
                    if (leftStickX.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_x)) {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickRight;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickLeft;
                        hasNonDefaultBinding = true;
                    }
                    // Left X sent to the right stick's X keeps the direction but changes the
                    // stick.
                    if (leftStickX.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_x))  {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickLeft;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickRight;
                        hasNonDefaultBinding = true;
                    }
                    // Left X sent to the right stick's inverted X changes the stick and swaps the
                    // direction.
                    if (leftStickX.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_x)) {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickRight;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickLeft;
                        hasNonDefaultBinding = true;
                    }
                }
            }
            // The right stick mirrors the left: its own inversion, or sending its axis to the left
            // stick, plain or inverted.
            if (rightStick != null) {
                stickAxis rightStickY = GetStickAxis(rightStick, axisName.y, false);
                if (rightStickY != null) {
                    // An inverted right Y swaps up and down within the right stick.
                    if (rightStickY.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_y)) {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickDown;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickUp;
                        hasNonDefaultBinding = true;
                    }
                    // Right Y sent to the left stick's Y.
                    if (rightStickY.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_y)) {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickUp;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickDown;
                        hasNonDefaultBinding = true;
                    }
                    // Right Y sent to the left stick's inverted Y, so up and down are swapped.
                    if (rightStickY.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_y)) {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickDown;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickUp;
                        hasNonDefaultBinding = true;
                    }
                }
                // The right X axis gets the same three checks for its left and right direction
                // values.
                stickAxis rightStickX = GetStickAxis(rightStick, axisName.x, false);
                if (rightStickX != null) {
                    // An inverted right X swaps left and right within the right stick.
                    if (rightStickX.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_x)) {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickRight;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickLeft;
                        hasNonDefaultBinding = true;
                    }
                    // Right X sent to the left stick's X.
                    if (rightStickX.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_x)) {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickLeft;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickRight;
                        hasNonDefaultBinding = true;
                    }
                    // Right X sent to the left stick's inverted X, so left and right are swapped.
                    if (rightStickX.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_x))  {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickRight;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickLeft;
                        hasNonDefaultBinding = true;
                    }
                }
            }

            // True if any button, curve, deadzone, unmap or axis remap above was non-default.
            return hasNonDefaultBinding;
        }
    }

}
