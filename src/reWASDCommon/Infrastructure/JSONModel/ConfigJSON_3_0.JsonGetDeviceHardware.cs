/*
 * Reads and, when asked, builds parts of a version 3.0 JSON config object tree. This covers
 * per-device hardware settings (triggers, analog buttons, sticks, vibration, zones), the virtual
 * gamepad and mouse sections, and single-button mask entries. Most getters take a parent, often by
 * ref, and a createOnDemand flag. With the flag set, missing containers and named elements are
 * created; with it cleared, any missing link returns null and nothing changes. The Get...Hardware
 * readers chain these getters from the root json through a device to its default or a numbered
 * shift section, passing false (for sticks, a flag that defaults to false). The two mask methods
 * append a mask to a caller-owned list and record a condition in the shared
 * _maskItemConditionDictionary under the mask counter.
 */
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtilModel;

// ReSharper disable once CheckNamespace

namespace reWASDCommon.Infrastructure.JSONModel
{
    #region ConfigJSON_3_0

    public partial class ConfigJSON_3_0
    {
        #region Json wrappers
        // Device
        // Device.Default
        // Device.Default.Triggers[]
        // Device.Default.Triggers[].Name
        private reWASDConfigJSON_3_0.TriggerElement JsonGetDeviceHardwareTrigger(
            ref reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware,
            reWASDConfigJSON_3_0.LeftRightEnum name,
            bool createOnDemand = true)
        {
            // Finds the trigger element with the given name in a default hardware section. When
            // createOnDemand is true, it first creates the section, its Triggers list and the
            // element if any is missing. A section created here is assigned only through the ref
            // parameter, so the caller's variable holds it; nothing in this method links it into a
            // device. With createOnDemand false, a null section, a null list or an absent name
            // each yield null and nothing is modified.
            if (defaultHardware == null && createOnDemand)
            {
                defaultHardware = new reWASDConfigJSON_3_0.HardwareDeviceDefault();
            }

            if (defaultHardware == null)
            {
                return null;
            }

            if (defaultHardware.Triggers == null && createOnDemand)
            {
                defaultHardware.Triggers = new List<reWASDConfigJSON_3_0.TriggerElement>();
            }

            if (defaultHardware.Triggers == null)
            {
                return null;
            }

            // Lookup is by Name. If the list already holds several elements with this name, no new
            // one is added and the Find below returns the first of them.
            if (defaultHardware.Triggers.Exists(x => x.Name == name) == false)
            {
                if (createOnDemand)
                {
                    defaultHardware.Triggers.Add(new reWASDConfigJSON_3_0.TriggerElement
                        {
                            Name = name
                        }
                    );
                }
                else
                {
                    return null;
                }
            }


            // Reached only when a matching element existed or was just appended, so with
            // createOnDemand true this finds an element.
            return defaultHardware.Triggers.Find(x => x.Name == name);
        }

        /// <summary>
        /// Shift-section twin of the overload above: same null handling, same lookup by Name, and
        /// the same assignment of a newly created section through the ref parameter.
        /// </summary>
        private reWASDConfigJSON_3_0.TriggerElement JsonGetDeviceHardwareTrigger(
            ref reWASDConfigJSON_3_0.HardwareDeviceShift shiftHardware,
            reWASDConfigJSON_3_0.LeftRightEnum name,
            bool createOnDemand = true)
        {
            if (shiftHardware == null && createOnDemand)
            {
                shiftHardware = new reWASDConfigJSON_3_0.HardwareDeviceShift();
            }

            if (shiftHardware == null)
            {
                return null;
            }

            if (shiftHardware.Triggers == null && createOnDemand)
            {
                shiftHardware.Triggers = new List<reWASDConfigJSON_3_0.TriggerElement>();
            }

            if (shiftHardware.Triggers == null)
            {
                return null;
            }

            if (shiftHardware.Triggers.Exists(x => x.Name == name) == false)
            {
                if (createOnDemand)
                {
                    shiftHardware.Triggers.Add(new reWASDConfigJSON_3_0.TriggerElement
                        {
                            Name = name
                        }
                    );
                }
                else
                {
                    return null;
                }
            }

            return shiftHardware.Triggers.Find(x => x.Name == name);
        }

        /// <summary>
        /// Reads one trigger from the root: the device list, the device at deviceIndex, then either
        /// the default section or the shift section numbered shiftNum, and finally the trigger
        /// named leftRightName. Every step that takes a createOnDemand flag gets false, so a
        /// missing link anywhere returns null and json is left unchanged.
        /// </summary>
        private reWASDConfigJSON_3_0.TriggerElement GetTriggerHardware(
            byte deviceIndex,
            ref reWASDConfigJSON_3_0.RewasdJson json,
            reWASDConfigJSON_3_0.LeftRightEnum leftRightName,
            bool isShift,
            int shiftNum = 1)
        {
            if (json == null)
            {
                return null;
            }

            var jsonHardwareList = JsonGetDevicesHardwareList(ref json, false);

            if (jsonHardwareList != null)
            {
                var device = JsonGetDeviceHardware(deviceIndex, ref jsonHardwareList);
                if (device != null)
                {
                    // isShift false selects the default section and ignores shiftNum; otherwise
                    // shiftNum, 1 by default, picks the shift section.
                    if (isShift == false)
                    {
                        var hardwareShort = JsonGetDeviceHardwareDefault(ref device, false);
                        if (hardwareShort != null)
                        {
                            // With createOnDemand false the ref overload never reassigns its
                            // argument, so hardwareShort keeps pointing at the device's own
                            // section.
                            return JsonGetDeviceHardwareTrigger(ref hardwareShort, leftRightName, false);
                        }
                    }
                    else
                    {
                        var shiftHardware = JsonGetDeviceHardwareShift(ref device, shiftNum, false);
                        if (shiftHardware != null)
                        {
                            return JsonGetDeviceHardwareTrigger(ref shiftHardware, leftRightName, false);
                        }
                    }
                }
            }

            return null;
        }



        // Device.Default.vibration[]
        private List<reWASDConfigJSON_3_0.Vibration> JsonGetDeviceHardwareVibrationSettingsList(
            ref reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware,
            bool createOnDemand = true)
        {
            // Returns the default section's Vibration list, creating the section and an empty list
            // on demand. Unlike triggers, there is no lookup by name: the whole list goes back to
            // the caller to read or fill.
            if (defaultHardware == null && createOnDemand)
            {
                defaultHardware = new reWASDConfigJSON_3_0.HardwareDeviceDefault();
            }

            if (defaultHardware == null)
            {
                return null;
            }

            if (defaultHardware.Vibration == null && createOnDemand)
            {
                defaultHardware.Vibration = new List<reWASDConfigJSON_3_0.Vibration>();
            }

            if (defaultHardware.Vibration == null)
            {
                return null;
            }

            return defaultHardware.Vibration;
        }

        /// <summary>
        /// Read-only path to the vibration list. Only the default section is consulted, since
        /// vibration has no shift variant here. All flags are false, so null means some link from
        /// json down to the list is absent.
        /// </summary>
        private List<reWASDConfigJSON_3_0.Vibration> GetVibrationSettingsHardware(
            byte deviceIndex,
            ref reWASDConfigJSON_3_0.RewasdJson json)
        {
            if (json == null)
            {
                return null;
            }

            var jsonHardwareList = JsonGetDevicesHardwareList(ref json, false);

            if (jsonHardwareList != null)
            {
                var device = JsonGetDeviceHardware(deviceIndex, ref jsonHardwareList);
                if (device != null)
                {
                    var hardwareShort = JsonGetDeviceHardwareDefault(ref device, false);
                    if (hardwareShort != null)
                    {
                        return JsonGetDeviceHardwareVibrationSettingsList(ref hardwareShort, false);
                    }
                }
            }

            return null;
        }

        // Device.Default.AnalogButtons[]
        private reWASDConfigJSON_3_0.AnalogButtonElement JsonGetDeviceHardwareAnalogButton(
            ref reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware,
            long buttonId,
            bool createOnDemand = true)
        {
            // Finds or creates the analog button element whose ButtonId equals buttonId. Section
            // and list creation follow the same rules as the trigger getters.
            if (defaultHardware == null && createOnDemand)
            {
                defaultHardware = new reWASDConfigJSON_3_0.HardwareDeviceDefault();
            }

            if (defaultHardware == null)
            {
                return null;
            }

            if (defaultHardware.AnalogButtons == null && createOnDemand)
            {
                defaultHardware.AnalogButtons = new List<reWASDConfigJSON_3_0.AnalogButtonElement>();
            }

            if (defaultHardware.AnalogButtons == null)
            {
                return null;
            }

            if (defaultHardware.AnalogButtons.Exists(x => x.ButtonId == buttonId) == false)
            {
                if (createOnDemand)
                {
                    var buttonElement = new reWASDConfigJSON_3_0.AnalogButtonElement
                    {
                        ButtonId = buttonId
                    };

                    // A newly created element gets a Description from the gamepad button with the
                    // same numeric value as buttonId. A null or empty description leaves the
                    // property unset. Elements that already exist are returned with their
                    // descriptions untouched.
                    var description = XBUtils.GetGamepadButtonDescription((GamepadButton)buttonId);
                    if (!string.IsNullOrEmpty(description))
                    {
                        buttonElement.Description = description;
                    }

                    defaultHardware.AnalogButtons.Add(buttonElement);
                }
                else
                {
                    return null;
                }
            }

            return defaultHardware.AnalogButtons.Find(x => x.ButtonId == buttonId);
        }

        private reWASDConfigJSON_3_0.AnalogButtonElement JsonGetDeviceHardwareAnalogButton(
            ref reWASDConfigJSON_3_0.HardwareDeviceShift shiftHardware,
            long buttonId,
            bool createOnDemand = true)
        {
            // Shift-section twin of the overload above, except that a newly added element gets
            // only its ButtonId and no Description.
            if (shiftHardware == null && createOnDemand)
            {
                shiftHardware = new reWASDConfigJSON_3_0.HardwareDeviceShift();
            }

            if (shiftHardware == null)
            {
                return null;
            }

            if (shiftHardware.AnalogButtons == null && createOnDemand)
            {
                shiftHardware.AnalogButtons = new List<reWASDConfigJSON_3_0.AnalogButtonElement>();
            }

            if (shiftHardware.AnalogButtons == null)
            {
                return null;
            }

            if (shiftHardware.AnalogButtons.Exists(x => x.ButtonId == buttonId) == false)
            {
                if (createOnDemand)
                {
                    shiftHardware.AnalogButtons.Add(new reWASDConfigJSON_3_0.AnalogButtonElement
                        {
                            ButtonId = buttonId
                        }
                    );
                }
                else
                {
                    return null;
                }
            }

            return shiftHardware.AnalogButtons.Find(x => x.ButtonId == buttonId);
        }

        /// <summary>
        /// Follows the same read-only chain as GetTriggerHardware, ending at the analog button with
        /// buttonId. For example, isShift true with shiftNum 2 reads shift section 2 and returns
        /// null if that section or the button is missing.
        /// </summary>
        private reWASDConfigJSON_3_0.AnalogButtonElement GetAnalogButtonHardware(
            byte deviceIndex,
            ref reWASDConfigJSON_3_0.RewasdJson json,
            long buttonId,
            bool isShift,
            int shiftNum = 1)
        {
            if (json == null)
            {
                return null;
            }

            var jsonHardwareList = JsonGetDevicesHardwareList(ref json, false);

            if (jsonHardwareList != null)
            {
                var device = JsonGetDeviceHardware(deviceIndex, ref jsonHardwareList);
                if (device != null)
                {

                    if (isShift == false)
                    {
                        var hardwareShort = JsonGetDeviceHardwareDefault(ref device, false);
                        if (hardwareShort != null)
                        {
                            return JsonGetDeviceHardwareAnalogButton(ref hardwareShort, buttonId, false);
                        }
                    }
                    else
                    {
                        var hardwareShift = JsonGetDeviceHardwareShift(ref device, shiftNum, false);
                        if (hardwareShift != null)
                        {
                            return JsonGetDeviceHardwareAnalogButton(ref hardwareShift, buttonId, false);
                        }
                    }
                }
            }

            return null;
        }

        // Device.Default.Sticks[]
        // Device.Shifts[].Sticks[]

        private reWASDConfigJSON_3_0.StickElement GetStickHardware(
            byte deviceIndex,
            ref reWASDConfigJSON_3_0.RewasdJson json,
            reWASDConfigJSON_3_0.StickEnum stickName,
            bool isShift,
            int shiftNum = 1,
            bool createOnDemand = false)
        {
            if (json == null)
            {
                return null;
            }

            // Unlike the trigger and analog-button readers, this forwards its own createOnDemand
            // to each step that accepts one, so passing true lets stick entries be created along
            // the way. JsonGetDeviceHardware takes no flag, and a null device still ends in null.
            var jsonHardwareList = JsonGetDevicesHardwareList(ref json, createOnDemand);
            if (jsonHardwareList != null)
            {
                var device = JsonGetDeviceHardware(deviceIndex, ref jsonHardwareList);
                if (device != null)
                {
                    if (isShift == false)
                    {
                        var hardware = JsonGetDeviceHardwareDefault(ref device, createOnDemand);
                        if (hardware != null)
                        {
                            return JsonGetDeviceHardwareStick(ref hardware, stickName, createOnDemand);
                        }
                    }
                    else
                    {
                        var shiftHardware = JsonGetDeviceHardwareShift(ref device, shiftNum, createOnDemand);
                        if (shiftHardware != null)
                        {
                            return JsonGetDeviceHardwareStick(ref shiftHardware, stickName, createOnDemand);
                        }
                    }
                }
            }

            return null;
        }



        /// <summary>
        /// Finds a stick by StickEnum name in the default section's Sticks list, with the same
        /// creation rules as the trigger getters.
        /// </summary>
        private reWASDConfigJSON_3_0.StickElement JsonGetDeviceHardwareStick(
            ref reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware,
            reWASDConfigJSON_3_0.StickEnum name,
            bool createOnDemand = true)
        {
            if (defaultHardware == null && createOnDemand)
            {
                defaultHardware = new reWASDConfigJSON_3_0.HardwareDeviceDefault();
            }

            if (defaultHardware == null)
            {
                return null;
            }

            if (defaultHardware.Sticks == null && createOnDemand)
            {
                defaultHardware.Sticks = new List<reWASDConfigJSON_3_0.StickElement>();
            }

            if (defaultHardware.Sticks == null)
            {
                return null;
            }

            if (defaultHardware.Sticks.Exists(x => x.Name == name) == false)
            {
                if (createOnDemand)
                {
                    defaultHardware.Sticks.Add(new reWASDConfigJSON_3_0.StickElement
                        {
                            Name = name
                        }
                    );
                }
                else
                {
                    return null;
                }
            }

            return defaultHardware.Sticks.Find(x => x.Name == name);
        }

        /// <summary>
        /// Shift-section twin of the stick lookup above, with identical null and creation handling.
        /// </summary>
        private reWASDConfigJSON_3_0.StickElement JsonGetDeviceHardwareStick(
            ref reWASDConfigJSON_3_0.HardwareDeviceShift shiftHardware,
            reWASDConfigJSON_3_0.StickEnum name,
            bool createOnDemand = true)
        {
            if (shiftHardware == null && createOnDemand)
            {
                shiftHardware = new reWASDConfigJSON_3_0.HardwareDeviceShift();
            }

            if (shiftHardware == null)
            {
                return null;
            }

            if (shiftHardware.Sticks == null && createOnDemand)
            {
                shiftHardware.Sticks = new List<reWASDConfigJSON_3_0.StickElement>();
            }

            if (shiftHardware.Sticks == null)
            {
                return null;
            }

            if (shiftHardware.Sticks.Exists(x => x.Name == name) == false)
            {
                if (createOnDemand)
                {
                    shiftHardware.Sticks.Add(new reWASDConfigJSON_3_0.StickElement
                        {
                            Name = name
                        }
                    );
                }
                else
                {
                    return null;
                }
            }

            return shiftHardware.Sticks.Find(x => x.Name == name);
        }

        // Device.Default.Stick
        private reWASDConfigJSON_3_0.StickClass JsonGetDeviceHardwareStickClass(
            ref reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware,
            bool createOnDemand = true)
        {
            // Returns the default section's single Stick object rather than an element of the
            // Sticks list. An existing Stick is returned even when createOnDemand is false. A new
            // empty StickClass is set only when the flag is true.
            if (defaultHardware == null && createOnDemand)
            {
                defaultHardware = new reWASDConfigJSON_3_0.HardwareDeviceDefault();
            }

            if (defaultHardware == null)
            {
                return null;
            }

            if (defaultHardware.Stick != null)
            {
                return defaultHardware.Stick;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            defaultHardware.Stick = new reWASDConfigJSON_3_0.StickClass();

            return defaultHardware.Stick;
        }

        /// <summary>
        /// Shift-section twin of the single-Stick getter above.
        /// </summary>
        private reWASDConfigJSON_3_0.StickClass JsonGetDeviceHardwareStickClass(
            ref reWASDConfigJSON_3_0.HardwareDeviceShift shiftHardware,
            bool createOnDemand = true)
        {
            if (shiftHardware == null && createOnDemand)
            {
                shiftHardware = new reWASDConfigJSON_3_0.HardwareDeviceShift();
            }

            if (shiftHardware == null)
            {
                return null;
            }

            if (shiftHardware.Stick != null)
            {
                return shiftHardware.Stick;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            shiftHardware.Stick = new reWASDConfigJSON_3_0.StickClass();

            return shiftHardware.Stick;
        }

        // Device.Default.Sticks[].Sensitivity
        private reWASDConfigJSON_3_0.Sensitivity JsonGetDeviceHardwareStickSensivity(
            ref reWASDConfigJSON_3_0.StickElement stick,
            bool createOnDemand = true)
        {
            // A null stick always yields null, even with createOnDemand true, because there is no
            // parent to hold a new Sensitivity; the ref argument is never reassigned here.
            if (stick == null)
            {
                return null;
            }

            if (stick.Sensitivity != null)
            {
                return stick.Sensitivity;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            stick.Sensitivity = new reWASDConfigJSON_3_0.Sensitivity();

            return stick.Sensitivity;
        }


        // Device.Default.Triggers[].Zones[]
        // Device.Default.AnalogButtons[].Zones[]
        // Device.Default.Sticks[].Zones[]
        // Device.Default.Stick.Zones[]
        private List<reWASDConfigJSON_3_0.ZoneElement> JsonGetDeviceHardwareTriggerZoneList(
            ref reWASDConfigJSON_3_0.TriggerElement trigger,
            bool createOnDemand = true)
        {
            // Returns the trigger's Zones list. An empty list is created only when the trigger
            // exists and createOnDemand is true; a null trigger gives null in every case.
            if (trigger == null)
            {
                return null;
            }

            if (trigger.Zones != null)
            {
                return trigger.Zones;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            trigger.Zones = new List<reWASDConfigJSON_3_0.ZoneElement>();

            return trigger.Zones;
        }

        /// <summary>
        /// Same rule for an analog button's Zones list: existing list returned, new empty list only
        /// for a non-null button on demand.
        /// </summary>
        private List<reWASDConfigJSON_3_0.ZoneElement> JsonGetDeviceHardwareAnalogButtonZoneList(
            ref reWASDConfigJSON_3_0.AnalogButtonElement analogButton,
            bool createOnDemand = true)
        {
            if (analogButton == null)
            {
                return null;
            }

            if (analogButton.Zones != null)
            {
                return analogButton.Zones;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            analogButton.Zones = new List<reWASDConfigJSON_3_0.ZoneElement>();

            return analogButton.Zones;
        }

        /// <summary>
        /// Same rule for an element of the Sticks list.
        /// </summary>
        private List<reWASDConfigJSON_3_0.ZoneElement> JsonGetDeviceHardwareStickZoneList(
            ref reWASDConfigJSON_3_0.StickElement stick,
            bool createOnDemand = true)
        {
            if (stick == null)
            {
                return null;
            }

            if (stick.Zones != null)
            {
                return stick.Zones;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            stick.Zones = new List<reWASDConfigJSON_3_0.ZoneElement>();

            return stick.Zones;
        }

        /// <summary>
        /// Same rule for the single StickClass object, so both stick shapes can supply zone lists
        /// to JsonGetZone.
        /// </summary>
        private List<reWASDConfigJSON_3_0.ZoneElement> JsonGetDeviceHardwareStickZoneList(
            ref reWASDConfigJSON_3_0.StickClass stick,
            bool createOnDemand = true)
        {
            if (stick == null)
            {
                return null;
            }

            if (stick.Zones != null)
            {
                return stick.Zones;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            stick.Zones = new List<reWASDConfigJSON_3_0.ZoneElement>();

            return stick.Zones;
        }

        // Zones
        private reWASDConfigJSON_3_0.ZoneElement JsonGetZone(
            ref List<reWASDConfigJSON_3_0.ZoneElement> zones,
            reWASDConfigJSON_3_0.ZoneName name,
            bool createOnDemand = true)
        {
            // Finds the zone with the given ZoneName, creating it on demand. When the list itself
            // is null and createOnDemand is true, a fresh list is assigned to the caller's ref
            // variable and the new zone is added to it. With the flag false, a null list or a
            // missing name returns null.
            if (zones == null && createOnDemand)
            {
                zones = new List<reWASDConfigJSON_3_0.ZoneElement>();
            }

            if (zones == null)
            {
                return null;
            }

            if (zones.Exists(x => x.Name == name) == false)
            {
                if (createOnDemand)
                {
                    zones.Add(new reWASDConfigJSON_3_0.ZoneElement
                        {
                            Name = name
                        }
                    );
                }
                else
                {
                    return null;
                }
            }

            return zones.Find(x => x.Name == name);
        }

        // Devices.Virtual
        private reWASDConfigJSON_3_0.Virtual JsonGetDevicesVirtual(
            ref reWASDConfigJSON_3_0.RewasdJson json,
            bool createOnDemand = true)
        {
            // Returns json's Devices.Virtual section, getting Devices through JsonGetDevices with
            // the same flag. An existing Virtual is returned regardless of createOnDemand. A new
            // one is attached to devices only when the flag is true.
            if (json == null)
            {
                return null;
            }

            var devices = JsonGetDevices(ref json, createOnDemand);
            if (devices == null)
            {
                return null;
            }

            if (devices.Virtual != null)
            {
                return devices.Virtual;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            devices.Virtual = new reWASDConfigJSON_3_0.Virtual();
            return devices.Virtual;
        }

        // Devices.Virtual.Gamepads[]
        private List<reWASDConfigJSON_3_0.GamepadElement> JsonGetDevicesVirtualGamepad(
            ref reWASDConfigJSON_3_0.RewasdJson json,
            bool createOnDemand = true)
        {
            // Returns the virtual section's Gamepads list, creating an empty list on demand. The
            // list is returned whole; gamepads are not looked up by index here.
            if (json == null)
            {
                return null;
            }

            reWASDConfigJSON_3_0.Virtual virt = JsonGetDevicesVirtual(ref json, createOnDemand);
            if (virt == null)
            {
                // Virtual is required
                if (createOnDemand == false)
                {
                    return null;
                }

                virt = new reWASDConfigJSON_3_0.Virtual();
            }

            if (virt.Gamepads != null)
            {
                return virt.Gamepads;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            virt.Gamepads = new List<reWASDConfigJSON_3_0.GamepadElement>();

            return virt.Gamepads;
        }

        // Devices.Virtual.Gamepads[].Default.Sticks[]

        private reWASDConfigJSON_3_0.VirtualStick JsonGetDeviceDefaultVirtualStick(
            ref reWASDConfigJSON_3_0.GamepadElement gamepad,
            reWASDConfigJSON_3_0.LeftRightEnum name,
            bool createOnDemand = true)
        {
            // Walks gamepad.Default.Sticks to the VirtualStick with the given left/right name. A
            // null gamepad returns null even when creating. With createOnDemand true, the Default
            // section, its Sticks list and the stick are created and attached to gamepad. With it
            // false, the first missing link returns null.
            if (gamepad == null)
            {
                return null;
            }

            if (gamepad.Default == null && createOnDemand == false)
            {
                return null;
            }

            if (gamepad.Default == null)
            {
                gamepad.Default = new reWASDConfigJSON_3_0.GamepadDefault();
            }

            if (gamepad.Default.Sticks == null && createOnDemand == false)
            {
                return null;
            }

            if (gamepad.Default.Sticks == null)
            {
                gamepad.Default.Sticks = new List<reWASDConfigJSON_3_0.VirtualStick>();
            }

            // Existence is checked before the flag, so an existing stick comes back even with
            // createOnDemand false. A newly added stick is returned directly rather than searched
            // for again.
            if (gamepad.Default.Sticks.Exists(x => x.Name == name))
            {
                return gamepad.Default.Sticks.Find(x => x.Name == name);
            }

            if (createOnDemand == false)
            {
                return null;
            }

            var stick = new reWASDConfigJSON_3_0.VirtualStick
            {
                Name = name
            };

            gamepad.Default.Sticks.Add(stick);

            return stick;
        }

        // Devices.Virtual.Gamepads[].Shifts[].Sticks[]

        private reWASDConfigJSON_3_0.VirtualStick JsonGetDeviceShiftVirtualStick(
            ref reWASDConfigJSON_3_0.GamepadElement gamepad,
            int shiftIndex,
            reWASDConfigJSON_3_0.LeftRightEnum name,
            bool createOnDemand = true)
        {
            // Same walk as the default version, but through gamepad.Shifts, matching the shift by
            // ShiftId. For example, shiftIndex 2 with no shift 2 present adds a GamepadShift with
            // ShiftId 2 when createOnDemand is true, then adds the named stick to its Sticks list.
            if (gamepad == null)
            {
                return null;
            }

            if (gamepad.Shifts == null && createOnDemand == false)
            {
                return null;
            }

            if (gamepad.Shifts == null)
            {
                gamepad.Shifts = new List<reWASDConfigJSON_3_0.GamepadShift>();
            }

            if (gamepad.Shifts.Exists(x => x.ShiftId == shiftIndex) == false)
            {
                if (createOnDemand == false)
                {
                    return null;
                }

                gamepad.Shifts.Add(new reWASDConfigJSON_3_0.GamepadShift
                {
                    ShiftId = shiftIndex
                });
            }

            var shift = gamepad.Shifts.Find(x => x.ShiftId == shiftIndex);

            if (shift == null)
            {
                return null;
            }

            if (shift.Sticks == null && createOnDemand == false)
            {
                return null;
            }

            if (shift.Sticks == null)
            {
                shift.Sticks = new List<reWASDConfigJSON_3_0.VirtualStick>();
            }

            if (shift.Sticks.Exists(x => x.Name == name))
            {
                return shift.Sticks.Find(x => x.Name == name);
            }

            if (createOnDemand == false)
            {
                return null;
            }

            var stick = new reWASDConfigJSON_3_0.VirtualStick
            {
                Name = name
            };

            shift.Sticks.Add(stick);

            return stick;
        }

        // Devices.Virtual.Mouse
        private reWASDConfigJSON_3_0.VirtualMouse JsonGetDevicesVirtualMouse(
            ref reWASDConfigJSON_3_0.RewasdJson json,
            bool createOnDemand = true)
        {
            // Returns the Mouse section of Devices.Virtual, resolving Virtual with the same flag.
            // An empty VirtualMouse is created only on demand; an existing one is returned
            // whatever the flag.
            if (json == null)
            {
                return null;
            }

            reWASDConfigJSON_3_0.Virtual virt = JsonGetDevicesVirtual(ref json, createOnDemand);
            if (virt == null)
            {
                // Virtual is required
                if (createOnDemand == false)
                {
                    return null;
                }

                virt = new reWASDConfigJSON_3_0.Virtual();
            }

            if (virt.Mouse != null)
            {
                return virt.Mouse;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            virt.Mouse = new reWASDConfigJSON_3_0.VirtualMouse();
            return virt.Mouse;
        }

        // Devices.Virtual.Mouse.Config
        private reWASDConfigJSON_3_0.MouseConfig JsonGetDevicesVirtualMouseConfig(
            ref reWASDConfigJSON_3_0.RewasdJson json,
            bool createOnDemand = true)
        {
            // Returns Mouse.Config one level further down, with the same rule: an existing Config
            // is returned regardless of the flag, and a new MouseConfig is set only when
            // createOnDemand is true.
            if (json == null)
            {
                return null;
            }

            reWASDConfigJSON_3_0.VirtualMouse mouse = JsonGetDevicesVirtualMouse(ref json, createOnDemand);
            if (mouse == null)
            {
                // Mouse is required
                if (createOnDemand == false)
                {
                    return null;
                }

                mouse = new reWASDConfigJSON_3_0.VirtualMouse();
            }

            if (mouse.Config != null)
            {
                return mouse.Config;
            }

            if (createOnDemand == false)
            {
                return null;
            }

            mouse.Config = new reWASDConfigJSON_3_0.MouseConfig();
            return mouse.Config;
        }
        #endregion


        /// <summary>
        /// Accepts 0 through 255 inclusive, the byte range, so the -1 that
        /// CalculatePeripheralDeviceIndex returns for unsupported input is rejected.
        /// </summary>
        private bool IsValidPeripheralDeviceIndex(int peripheralDeviceIndex)
        {
            if (peripheralDeviceIndex < 0 || peripheralDeviceIndex > 255)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a device and input category to deviceIndex * 10 plus a category offset. Standard
        /// and system keyboard codes share offset 0, consumer keys use 1, and digital and analog
        /// mouse codes share 2. For example, deviceIndex 3 with KeyboardConsumer gives 3 * 10 + 2 -
        /// 1 = 31.
        /// </summary>
        private int CalculatePeripheralDeviceIndex(byte deviceIndex,
            KeyScanCodeCategory keyScanCodeCategory)
        {
            // 0 based, 255 max
            if (deviceIndex > 25)
            {
                // The largest accepted index, 25, gives at most 25 * 10 + 2 = 252, which stays
                // within the 0..255 range.
                return -1;
            }

            switch (keyScanCodeCategory)
            {
                case KeyScanCodeCategory.KeyboardStandart:
                    return deviceIndex * 10 + 1 - 1;

                case KeyScanCodeCategory.KeyboardSystem:
                    return deviceIndex * 10 + 1 - 1;

                case KeyScanCodeCategory.KeyboardConsumer:
                    return deviceIndex * 10 + 2 - 1;

                case KeyScanCodeCategory.MouseDigital:
                    return deviceIndex * 10 + 3 - 1;

                case KeyScanCodeCategory.MouseAnalog:
                    return deviceIndex * 10 + 3 - 1;
            }

            // Categories not listed in the switch also give -1.
            return -1;
        }

        #region Mask
        /// <summary>
        /// Appends one mask with Id maskCounter whose single Set entry names a peripheral key or
        /// mouse button, then records a MaskItemCondition under the same counter. Returns false for
        /// a null list, and true with nothing added when MaskMask.Equals finds a match. Returns
        /// false when a condition with the same KeyScanCode object and device index is already
        /// recorded, and true after recording a new one.
        /// </summary>
        private bool JsonAddPeripheralSingleButtonMask(
            ControllerFamily controllerFamily,
            byte deviceIndex,
            ref List<reWASDConfigJSON_3_0.Mask> jsonMaskList,
            uint maskCounter,
            KeyScanCodeV2 keyScanCode)
        {
            if (jsonMaskList == null)
            {
                return false;
            }

            // Create new mask item
            reWASDConfigJSON_3_0.MaskMask jsonMaskItem = new reWASDConfigJSON_3_0.MaskMask
            {
                Id = maskCounter
            };

            // If mask item exists - exit
            if (jsonMaskList.Exists(x => x.MaskMask.Equals(jsonMaskItem)))
            {
                return true;
            }

            // Fill the peripheral mask
            MaskItemCondition conditionItem = new MaskItemCondition(deviceIndex, keyScanCode, controllerFamily);

            int buttonId;

            // Get button index
            {
                // Mouse digital codes are rebased from their index: index 248 becomes 1 and index
                // 250 becomes 250 - 248 + 1 = 3. Keyboard and other codes keep the raw index.
                buttonId = KeyScanCodeV2.GetIndex(keyScanCode);
                if (keyScanCode.IsMouseDigital)
                {
                    buttonId = buttonId - 248;
                    buttonId++;
                }
            }

            // DeviceId is written one above deviceIndex, so device 0 appears as 1 in the JSON. The
            // scan code's Description is copied only when it is non-empty.
            reWASDConfigJSON_3_0.Set jsonSetItem = new reWASDConfigJSON_3_0.Set
            {
                DeviceId = deviceIndex + 1,
                ButtonId = buttonId
            };
            {
                var keyScanCodeDescription = keyScanCode.Description;
                if (!string.IsNullOrEmpty(keyScanCodeDescription))
                {
                    jsonSetItem.Description = keyScanCodeDescription;
                }
            }

            jsonMaskItem.Set = new List<reWASDConfigJSON_3_0.Set> { jsonSetItem };


            // The mask is appended before the condition check below, so it stays in the list even
            // when the method returns false.
            jsonMaskList.Add(jsonMaskItem);

            // Both KeyScanCode values are cast to object, so == compares references and only the
            // same instance matches, not an equal one. ControllerFamilyIndex must also equal
            // deviceIndex.
            if (_maskItemConditionDictionary.Values.Count(x =>
                (object)x.KeyScanCode == (object)conditionItem.KeyScanCode &&
                x.ControllerFamilyIndex == deviceIndex) > 0)
            {
                return false;
            }

            // Keyed by maskCounter, so the appended mask and its condition share the same Id.
            _maskItemConditionDictionary.Add(maskCounter, conditionItem);

            return true;
        }
        /// <summary>
        /// Gamepad counterpart of the peripheral method. The Set entry carries the button's numeric
        /// value as ButtonId and its description from XBUtils. The condition is built with
        /// ControllerFamily set to Gamepad. Return values follow the same rules: false for a null
        /// list, true for an existing equal mask, false for an already recorded button and device,
        /// true otherwise.
        /// </summary>
        private bool JsonAddGamepadSingleButtonMask(
            byte deviceIndex,
            ref List<reWASDConfigJSON_3_0.Mask> jsonMaskList,
            uint maskCounter,
            GamepadButton button)
        {
            if (jsonMaskList == null)
            {
                return false;
            }

            // Create new mask item
            reWASDConfigJSON_3_0.MaskMask jsonMaskItem = new reWASDConfigJSON_3_0.MaskMask
            {
                Id = maskCounter
            };

            // If mask item exists - exit
            if (jsonMaskList.Exists(x => x.MaskMask.Equals(jsonMaskItem)))
            {
                return true;
            }

            // Fill the gamepad mask
            MaskItemCondition conditionItem = new MaskItemCondition(deviceIndex, button)
            {
                ControllerFamily = ControllerFamily.Gamepad
            };


            reWASDConfigJSON_3_0.Set jsonSetItem = new reWASDConfigJSON_3_0.Set
            {
                DeviceId = deviceIndex + 1,
                ButtonId = (int)button
            };
            {
                var conditionItemDescription = XBUtils.GetGamepadButtonDescription(button);
                if (!string.IsNullOrEmpty(conditionItemDescription))
                {
                    jsonSetItem.Description = conditionItemDescription;
                }
            }
            jsonMaskItem.Set = new List<reWASDConfigJSON_3_0.Set> { jsonSetItem };


            jsonMaskList.Add(jsonMaskItem);

            // GamepadButton values are compared by value here, so any earlier condition for the
            // same button and device index blocks recording. The new mask entry was still appended
            // above.
            if (_maskItemConditionDictionary.Values.Count(x =>
                x.GamepadButton == conditionItem.GamepadButton &&
                x.ControllerFamilyIndex == deviceIndex) > 0)
            {
                return false;
            }

            // Registers the condition under maskCounter only after the duplicate check passed, so
            // the dictionary holds at most one condition per button and device index from this
            // path.
            _maskItemConditionDictionary.Add(maskCounter, conditionItem);

            return true;
        }
        #endregion

    }
    #endregion ConfigJSON_3_0
}
