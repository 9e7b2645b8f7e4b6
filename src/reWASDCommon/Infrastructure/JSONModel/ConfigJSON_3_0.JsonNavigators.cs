/*
 * Builds and reads parts of the ConfigJSON_3_0 object tree. The navigator getters walk from the
 * cached root _reWASDconfigJson down to config, LED, devices, groups, shifts, masks, mappings and
 * user commands, and create missing nodes only when asked. The read helpers turn stored values
 * back into binding settings. The writers fill a gamepad, its shift layers and a peripheral mouse
 * from binding collections. WriteGamepadBindingsToFile creates the root with JsonGet(true), and
 * the JsonGet(false) calls in WriteGamepadMappedButton, WriteBasePeripheralBindingCollection and
 * WritePeripheralHardware find a root only after such a call. Device, group and mask ids written
 * here are 1-based.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        #region Json navigators

        // Each getter returns the part asked for. A missing part is created and attached when
        // createOnDemand is set, otherwise it gives null; a null owner always gives null.

        private reWASDConfigJSON_3_0.RewasdJson JsonCreate()
        {
            return new reWASDConfigJSON_3_0.RewasdJson();
        }

        /// <summary>
        /// The root the writers fill: the cached one, or a new one when createOnDemand is set.
        /// </summary>
        private reWASDConfigJSON_3_0.RewasdJson JsonGet(bool createOnDemand = false)
        {
            // Without createOnDemand a missing root stays null, so a read never allocates one.
            if (createOnDemand)
            {
                // ??= keeps an existing root, so repeated writer calls add to the same tree
                // instead of replacing it.
                _reWASDconfigJson ??= JsonCreate();
            }

            return _reWASDconfigJson;
        }

        /// <summary>
        /// Unlike the LED getters, this creates by default. The ref parameter only passes the
        /// caller's local and is never reassigned.
        /// </summary>
        private reWASDConfigJSON_3_0.RewasdJsonConfig JsonGetConfig(ref reWASDConfigJSON_3_0.RewasdJson json, bool createOnDemand = true)
        {
            if (json != null && createOnDemand)
            {
                json.Config ??= new reWASDConfigJSON_3_0.RewasdJsonConfig();
            }

            return json?.Config;
        }

        /// <summary>
        /// Returns the live list, so adding a name to it changes the config directly.
        /// </summary>
        private List<string> JsonGetConfigProcessNames(ref reWASDConfigJSON_3_0.RewasdJsonConfig config, bool createOnDemand = true)
        {
            if (config != null && createOnDemand)
            {
                config.ProcessNames ??= new List<string>();
            }

            return config?.ProcessNames;
        }

        /// <summary>
        /// writeChanges is passed on to JsonGetConfig, so a read (false) creates neither Config nor
        /// Led, while a write creates both.
        /// </summary>
        private reWASDConfigJSON_3_0.LedClass JsonGetConfigLedClass(ref reWASDConfigJSON_3_0.RewasdJson json, bool writeChanges = false)
        {
            reWASDConfigJSON_3_0.RewasdJsonConfig config = JsonGetConfig(ref json, writeChanges);
            if (config != null && writeChanges)
            {
                config.Led ??= new reWASDConfigJSON_3_0.LedClass();
            }

            return config?.Led;
        }

        private reWASDConfigJSON_3_0.LedDefaultClass JsonGetConfigLedDefaultClass(ref reWASDConfigJSON_3_0.LedClass led, bool writeChanges = false)
        {
            if (led != null && writeChanges)
            {
                led.Default ??= new reWASDConfigJSON_3_0.LedDefaultClass();
            }

            return led?.Default;
        }

        /// <summary>
        /// The returned list is the one stored in led, so shift entries added by the caller become
        /// part of the tree.
        /// </summary>
        private List<reWASDConfigJSON_3_0.LedShiftElement> JsonGetConfigLedShiftElementList(ref reWASDConfigJSON_3_0.LedClass led, bool writeChanges = false)
        {
            if (led != null && writeChanges)
            {
                led.Shifts ??= new List<reWASDConfigJSON_3_0.LedShiftElement>();
            }

            return led?.Shifts;
        }

        private reWASDConfigJSON_3_0.Devices JsonGetDevices(ref reWASDConfigJSON_3_0.RewasdJson json, bool createOnDemand = true)
        {
            if (json != null && createOnDemand)
            {
                json.Devices ??= new reWASDConfigJSON_3_0.Devices();
            }

            return json?.Devices;
        }

        /// <summary>
        /// With createOnDemand false, a root without Devices gives null instead of an empty list.
        /// </summary>
        private List<reWASDConfigJSON_3_0.HardwareDevice> JsonGetDevicesHardwareList(ref reWASDConfigJSON_3_0.RewasdJson json, bool createOnDemand = true)
        {
            reWASDConfigJSON_3_0.Devices devices = JsonGetDevices(ref json, createOnDemand);
            if (devices != null && createOnDemand)
            {
                devices.Hardware ??= new List<reWASDConfigJSON_3_0.HardwareDevice>();
            }

            return devices?.Hardware;
        }

        private List<reWASDConfigJSON_3_0.HardwareGroup> JsonGetGroupsHardwareList(ref reWASDConfigJSON_3_0.RewasdJson json, bool createOnDemand = true)
        {
            reWASDConfigJSON_3_0.Devices devices = JsonGetDevices(ref json, createOnDemand);
            if (devices != null && createOnDemand)
            {
                devices.Groups ??= new List<reWASDConfigJSON_3_0.HardwareGroup>();
            }

            return devices?.Groups;
        }

        /// <summary>
        /// Group ids are 1-based: group index 0 is id 1, as WriteBindingsToFile numbers them. A
        /// missing group is added with the given name.
        /// </summary>
        private reWASDConfigJSON_3_0.HardwareGroup JsonGetGroup(ref reWASDConfigJSON_3_0.RewasdJson json, byte groupIndex, string name)
        {
            // The true argument means Devices and Groups are created whenever json is not null, so
            // null comes back only for a null root.
            List<reWASDConfigJSON_3_0.HardwareGroup> groups = JsonGetGroupsHardwareList(ref json, true);
            if (groups == null)
            {
                return null;
            }

            // Example: groupIndex 2 looks for Id 3. The name is used only when a group is added,
            // so an existing group keeps its old name.
            reWASDConfigJSON_3_0.HardwareGroup group = groups.Find(x => x.Id == groupIndex + 1);
            if (group == null)
            {
                group = new reWASDConfigJSON_3_0.HardwareGroup { Id = groupIndex + 1, Name = name };
                groups.Add(group);
            }

            return group;
        }

        /// <summary>
        /// Device ids are 1-based: the device at index 0 has id 1.
        /// </summary>
        private reWASDConfigJSON_3_0.HardwareDevice JsonGetDeviceHardware(int deviceIndex, ref List<reWASDConfigJSON_3_0.HardwareDevice> devices)
        {
            // Matches on Id alone and ignores Name. A null list gives null, and with duplicate ids
            // Find returns the earliest entry.
            return devices?.Find(x => x.Id == deviceIndex + 1);
        }

        private reWASDConfigJSON_3_0.HardwareDeviceDefault JsonGetDeviceHardwareDefault(ref reWASDConfigJSON_3_0.HardwareDevice device, bool createOnDemand = true)
        {
            if (device != null && createOnDemand)
            {
                device.Default ??= new reWASDConfigJSON_3_0.HardwareDeviceDefault();
            }

            return device?.Default;
        }

        /// <summary>
        /// The device's section for shift layer shiftNum, found by its ShiftId.
        /// </summary>
        private reWASDConfigJSON_3_0.HardwareDeviceShift JsonGetDeviceHardwareShift(ref reWASDConfigJSON_3_0.HardwareDevice device, int shiftNum, bool createOnDemand = true)
        {
            // A null device gives null even when createOnDemand is set.
            if (device == null)
            {
                return null;
            }

            if (createOnDemand)
            {
                device.Shifts ??= new List<reWASDConfigJSON_3_0.HardwareDeviceShift>();
            }

            // Without createOnDemand, a missing Shifts list gives null here instead of throwing.
            reWASDConfigJSON_3_0.HardwareDeviceShift shift = device.Shifts?.Find(x => x.ShiftId == shiftNum);
            if (shift == null && createOnDemand)
            {
                // Example: shiftNum 2 on a device that has only shift 1 appends an entry with
                // ShiftId 2.
                shift = new reWASDConfigJSON_3_0.HardwareDeviceShift { ShiftId = shiftNum };
                device.Shifts.Add(shift);
            }

            return shift;
        }

        private List<reWASDConfigJSON_3_0.Shift> JsonGetShiftList(ref reWASDConfigJSON_3_0.RewasdJson json, bool createOnDemand = true)
        {
            if (json != null && createOnDemand)
            {
                json.Shifts ??= new List<reWASDConfigJSON_3_0.Shift>();
            }

            return json?.Shifts;
        }

        private List<reWASDConfigJSON_3_0.Mask> JsonGetMaskList(ref reWASDConfigJSON_3_0.RewasdJson json, bool createOnDemand = true)
        {
            if (json != null && createOnDemand)
            {
                json.Masks ??= new List<reWASDConfigJSON_3_0.Mask>();
            }

            return json?.Masks;
        }

        /// <summary>
        /// Mappings written for every device share this one root-level list.
        /// </summary>
        private List<reWASDConfigJSON_3_0.Mapping> JsonGetMappingList(ref reWASDConfigJSON_3_0.RewasdJson json, bool createOnDemand = true)
        {
            if (json != null && createOnDemand)
            {
                json.Mappings ??= new List<reWASDConfigJSON_3_0.Mapping>();
            }

            return json?.Mappings;
        }

        private List<reWASDConfigJSON_3_0.UserCommandElement> JsonGetUserCommandsList(ref reWASDConfigJSON_3_0.RewasdJson json, bool createOnDemand = true)
        {
            if (json != null && createOnDemand)
            {
                json.UserCommands ??= new List<reWASDConfigJSON_3_0.UserCommandElement>();
            }

            return json?.UserCommands;
        }

        /// <summary>
        /// The gamepad at deviceIndex has id deviceIndex + 1; with groupIndex 0 or more it belongs
        /// to group groupIndex + 1.
        /// </summary>
        private reWASDConfigJSON_3_0.HardwareDevice GetGamepadHardware(ref reWASDConfigJSON_3_0.RewasdJson json, byte deviceIndex, bool createOnDemand = true, int groupIndex = -1)
        {
            // Find needs both the id and the gamepad name because ids can collide. With
            // deviceIndex 0, the gamepad (0 + 1) and the standard keyboard (0 * 10 + 1) both have
            // id 1.
            List<reWASDConfigJSON_3_0.HardwareDevice> devices = JsonGetDevicesHardwareList(ref json, createOnDemand);
            reWASDConfigJSON_3_0.HardwareDevice device = devices?.Find(x => x.Id == deviceIndex + 1 && x.Name == reWASDConfigJSON_3_0.DeviceNameVariants.gamepad);
            if (device == null && devices != null && createOnDemand)
            {
                device = new reWASDConfigJSON_3_0.HardwareDevice { Id = deviceIndex + 1, Name = reWASDConfigJSON_3_0.DeviceNameVariants.gamepad };
                devices.Add(device);
            }

            // GroupId is set on every creating call that has a group, existing devices included,
            // so the last group passed wins. groupIndex -1 leaves GroupId as it is.
            if (device != null && createOnDemand && groupIndex >= 0)
            {
                device.GroupId = groupIndex + 1;
            }

            return device;
        }

        /// <summary>
        /// deviceId is the device's own id (device index * 10 plus 1 for the standard keyboard, 2
        /// for the multimedia keyboard, 3 for the mouse); a new device joins group groupIndex + 1.
        /// </summary>
        private reWASDConfigJSON_3_0.HardwareDevice GetPeripheralHardware(ref reWASDConfigJSON_3_0.RewasdJson json, byte groupIndex, byte deviceId, string name,
            reWASDConfigJSON_3_0.HardwareDeviceType? type = null, bool createOnDemand = true)
        {
            List<reWASDConfigJSON_3_0.HardwareDevice> devices = JsonGetDevicesHardwareList(ref json, createOnDemand);
            // Matches on id only. An existing device keeps its name, type and group, and the
            // arguments are used only for a new one.
            reWASDConfigJSON_3_0.HardwareDevice device = devices?.Find(x => x.Id == deviceId);
            if (device == null && devices != null && createOnDemand)
            {
                // Enum.Parse is case-sensitive here: it throws ArgumentException when name is not
                // a DeviceNameVariants member name, and ArgumentNullException when name is null.
                device = new reWASDConfigJSON_3_0.HardwareDevice
                {
                    Id = deviceId,
                    Name = (reWASDConfigJSON_3_0.DeviceNameVariants)Enum.Parse(typeof(reWASDConfigJSON_3_0.DeviceNameVariants), name),
                    Type = type,
                    GroupId = groupIndex + 1
                };
                devices.Add(device);
            }

            return device;
        }

        /// <summary>
        /// Read-only, like GetTriggerHardware: the touchpad with id pad (1 or 2) of the gamepad's
        /// default or shift section.
        /// </summary>
        private reWASDConfigJSON_3_0.TouchpadElement GetTouchpadHardware(byte deviceIndex, ref reWASDConfigJSON_3_0.RewasdJson json, int pad, bool isShift, int shiftNum = 1)
        {
            // Every lookup passes false, so reading never adds devices, shifts or default sections
            // to the tree.
            List<reWASDConfigJSON_3_0.HardwareDevice> devices = JsonGetDevicesHardwareList(ref json, false);
            reWASDConfigJSON_3_0.HardwareDevice device = JsonGetDeviceHardware(deviceIndex, ref devices);
            // shiftNum is used only in the shift branch; the default section ignores it.
            List<reWASDConfigJSON_3_0.TouchpadElement> touchpads = isShift
                ? JsonGetDeviceHardwareShift(ref device, shiftNum, false)?.Touchpads
                : JsonGetDeviceHardwareDefault(ref device, false)?.Touchpads;
            return touchpads?.Find(x => x.Id == pad);
        }

        #endregion

        #region Read helpers

        /// <summary>
        /// The writer stores pauses and durations in milliseconds and marks that with MinTimeUnit 1;
        /// a file without it counts in tens of milliseconds.
        /// </summary>
        private bool IsConvertPauseUnitsToMs(ref reWASDConfigJSON_3_0.RewasdJson json)
        {
            // Example: MinTimeUnit 1 gives false (no conversion). A null json, a missing Config or
            // a null MinTimeUnit give true, because null != 1 holds.
            return json?.Config?.MinTimeUnit != 1;
        }

        /// <summary>
        /// The mode's name in the form the readers compare: hold_until_release, onetime, repeat,
        /// toggle, turbo; no mode gives "".
        /// </summary>
        private string ConvertModeToString(reWASDConfigJSON_3_0.Mode? mode)
        {
            switch (mode)
            {
                case reWASDConfigJSON_3_0.Mode.HoldUntilRelease:
                    return "hold_until_release";
                case reWASDConfigJSON_3_0.Mode.Onetime:
                    return "onetime";
                case reWASDConfigJSON_3_0.Mode.Repeat:
                    return "repeat";
                case reWASDConfigJSON_3_0.Mode.Toggle:
                    return "toggle";
                case reWASDConfigJSON_3_0.Mode.Turbo:
                    return "turbo";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reverses ConvertMacroSequenceType: hold-until-release gives that type, every other mode
        /// a one-time sequence. Times is the repeat count, pause the repeat interval (the turbo
        /// delay for turbo), delay the delay between keys; absent values leave the outputs as they
        /// are. Values stay in the file's units.
        /// </summary>
        private MacroSequenceType ConvertToMacroSequenceType(reWASDConfigJSON_3_0.Mode? mode, long? times, long? pause, long? delay,
            ref bool isTurbo, ref bool isToggle, ref int repeatCount, ref int repeatInterval, ref int delayBetweenKeys)
        {
            string modeName = ConvertModeToString(mode);
            isTurbo = IsTurboMacroSequenceType(modeName);
            isToggle = IsToggleMacroSequenceType(modeName);

            // A null times makes times > 1 false, so a missing or single repeat keeps the caller's
            // repeatCount. Example: repeat mode with times 3 sets it to 3.
            if (IsRepeatMacroSequenceType(modeName) && times > 1)
            {
                repeatCount = (int)times.Value;
            }

            // A null pause makes pause >= 0 false, so only a stored value overwrites. A stored 0
            // is taken as a real interval.
            if (pause >= 0)
            {
                repeatInterval = (int)pause.Value;
            }

            if (delay >= 0)
            {
                delayBetweenKeys = (int)delay.Value;
            }

            return mode == reWASDConfigJSON_3_0.Mode.HoldUntilRelease ? MacroSequenceType.HoldUntilRelease : MacroSequenceType.Onetime;
        }

        /// <summary>
        /// Reverses FillStickDeflection. Ids 1 and 2 alone are points 0 = 1 and 2 = 3; with id 3,
        /// ids 1 to 4 are points 0 to 3, and a missing id 4 repeats id 3. An axis without points
        /// keeps the default curve of the stick's kind.
        /// </summary>
        private JALRALIA_GAMEPAD_STICK_DEFLECTION GetStickDeflection(reWASDConfigJSON_3_0.Curves curves, Stick stick)
        {
            // The kind's defaults go in first, so any axis that ReadCurvePoints skips keeps them.
            // Every Stick value other than gyro and the two trackpads takes the plain stick curve.
            JALRALIA_GAMEPAD_STICK_DEFLECTION deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            switch (stick)
            {
                case Stick.Gyro:
                    XBUtils.SetGyroCurveDeflectionDefault(ref deflection);
                    break;
                case Stick.TrackPad1:
                case Stick.TrackPad2:
                    XBUtils.SetPhysicalTrackPadCurveDeflectionDefault(ref deflection);
                    break;
                default:
                    XBUtils.SetStickCurveDeflectionDefault(ref deflection);
                    break;
            }

            // Each axis is read on its own, so a file with points on only one axis changes just
            // that axis.
            ReadCurvePoints(curves?.Points?.Horizontal, deflection.HorizontalPoint);
            ReadCurvePoints(curves?.Points?.Vertical, deflection.VerticalPoint);
            return deflection;
        }

        private static void ReadCurvePoints(List<reWASDConfigJSON_3_0.AnalogButtonId> ids, JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] points)
        {
            // Ids 1 and 2 are both required. With either one missing, the array keeps the default
            // curve.
            if (ids == null || !ids.Exists(x => x.Id == 1) || !ids.Exists(x => x.Id == 2))
            {
                return;
            }

            bool isFourPoints = ids.Exists(x => x.Id == 3);
            long lastId = ids.Exists(x => x.Id == 4) ? 4 : 3;
            for (int i = 0; i < 4; i++)
            {
                long id = isFourPoints ? Math.Min(i + 1, lastId) : (i < 2 ? 1 : 2);
                // Find cannot return null here, because every id it asks for was checked with
                // Exists above.
                reWASDConfigJSON_3_0.AnalogButtonId point = ids.Find(x => x.Id == id);
                // A null Travel or Value writes 0 instead of keeping the default for that point.
                points[i].TravelDistance = (ushort)(point.Travel ?? 0);
                points[i].NewValue = (ushort)(point.Value ?? 0);
            }
        }

        /// <summary>
        /// Reverses WriteBaseAdaptiveTriggerSettings: the preset is the one whose description was
        /// stored, and each stored value is taken over.
        /// </summary>
        private void ReadBaseAdaptiveTriggerSettings(reWASDConfigJSON_3_0.TriggerElement triggerElement, AdaptiveTriggerSettings adaptiveTriggerSettings, bool isShift)
        {
            if (triggerElement == null || adaptiveTriggerSettings == null)
            {
                return;
            }

            // An empty description keeps the current Preset and Name; only the numeric values
            // below are replaced.
            if (!string.IsNullOrEmpty(triggerElement.AdaptiveDescription))
            {
                // The loop does not stop at a match, so if two presets share a description the
                // last in enum order wins. With no match, Preset stays as it was.
                foreach (AdaptiveTriggerPreset preset in Enum.GetValues(typeof(AdaptiveTriggerPreset)))
                {
                    if (preset.GetDescription() == triggerElement.AdaptiveDescription)
                    {
                        adaptiveTriggerSettings.Preset = preset;
                    }
                }

                // Name takes the stored text even when no preset matched.
                adaptiveTriggerSettings.Name = triggerElement.AdaptiveDescription;
            }

            // Every numeric value is overwritten, so an absent one becomes 0 instead of keeping
            // the previous setting.
            adaptiveTriggerSettings.Mode = (byte)(triggerElement.AdaptiveMode ?? 0);
            adaptiveTriggerSettings.StartResistance = (byte)(triggerElement.AdaptiveStartResistance ?? 0);
            adaptiveTriggerSettings.EndResistance = (byte)(triggerElement.AdaptiveEndResistance ?? 0);
            adaptiveTriggerSettings.Force = (byte)(triggerElement.AdaptiveForce ?? 0);
            adaptiveTriggerSettings.Strength = (byte)(triggerElement.AdaptiveStrength ?? 0);
            adaptiveTriggerSettings.Frequency = (byte)(triggerElement.AdaptiveFrequency ?? 0);
        }

        /// <summary>
        /// A stick axis mapping of this gamepad as PrepareStickAxisUnmapMapping (no target stick)
        /// or PrepareStickAxisRemapMapping writes it.
        /// </summary>
        private bool IsStickAxisMapping(reWASDConfigJSON_3_0.Mapping mapping, byte deviceIndex, reWASDConfigJSON_3_0.StickEnum stick, reWASDConfigJSON_3_0.Axis axis,
            reWASDConfigJSON_3_0.StickEnum? targetStick = null, bool inverted = false)
        {
            // The ?. chain makes a missing condition fail the first test, so the later unguarded
            // accesses run only when Hardware exists. deviceIndex 0 matches DeviceId 1.
            if (mapping.Condition?.Hardware?.DeviceId != deviceIndex + 1 || mapping.Condition.Hardware.Stick != stick || mapping.Condition.Hardware.Axis != axis)
            {
                return false;
            }

            // With no target stick, only an unmap counts; any other mapping on the same axis is
            // rejected.
            if (targetStick == null)
            {
                return mapping.Hardware?.Unmap == true;
            }

            // A null Inverted counts as false, so a non-inverted remap matches whether the flag is
            // absent or stored as false.
            return mapping.Hardware?.Stick == targetStick && mapping.Hardware.Axis == axis && (mapping.Hardware.Inverted == true) == inverted;
        }

        /// <summary>
        /// The user command's entry in the user command list: found by its command id, or added
        /// with the next free id when createOnDemand is set; 0 when there is none.
        /// </summary>
        private long GetUserCommandId(ref reWASDConfigJSON_3_0.RewasdJson json, BaseRewasdUserCommand userCommand, bool createOnDemand)
        {
            List<reWASDConfigJSON_3_0.UserCommandElement> userCommands = JsonGetUserCommandsList(ref json, createOnDemand);
            if (userCommands == null || userCommand == null)
            {
                return 0;
            }

            // Entries are keyed by Type, which holds the command's CommandId, not by Id. A later
            // call for the same command returns the first entry's Id.
            reWASDConfigJSON_3_0.UserCommandElement element = userCommands.Find(x => x.Type == userCommand.CommandId);
            if (element == null && createOnDemand)
            {
                // Example: existing ids 1, 2 and 5 give the new entry id 6. Gaps are not reused,
                // and an empty list starts at 1.
                element = new reWASDConfigJSON_3_0.UserCommandElement
                {
                    Id = userCommands.Count > 0 ? userCommands.Max(x => x.Id) + 1 : 1,
                    Type = userCommand.CommandId
                };
                userCommands.Add(element);
            }

            // 0 stands for no entry: a null list, a null command, or a lookup without
            // createOnDemand that found nothing.
            return element?.Id ?? 0;
        }

        #endregion

        #region Write gamepad and peripheral

        /// <summary>
        /// A binding whose activators carry something to write: a mapping, a rumble or a
        /// description.
        /// </summary>
        private bool IsMappedButtonToWrite(XBBinding binding)
        {
            return binding.IsAnyActivatorVirtualMappingPresent || IsZeroRumbleExist(binding) || binding.IsAnyActivatorDescriptionPresent;
        }

        /// <summary>
        /// Writes one gamepad and its layers: the device (in group groupIndex + 1 when groupIndex
        /// is 0 or more), a single-button mask and the mappings of each button that carries
        /// something, the hardware remaps, and the device settings the readers take back.
        /// maskCounter is shared with the caller and goes up by one for each mask added. The mouse
        /// stick and scroll are written with the gamepad's peripheral mouse.
        /// </summary>
        private bool WriteGamepadBindingsToFile(byte deviceIndex, ref uint maskCounter, MainXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators,
            bool writeRadialMenuShift, int groupIndex)
        {
            // Creates the root if needed, which lets the JsonGet(false) calls in
            // WriteGamepadMappedButton find it later.
            reWASDConfigJSON_3_0.RewasdJson json = JsonGet(true);
            if (json == null || bindings == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json gamepad object or binding is NULL (error, skip saving config file)", false);
                return false;
            }

            // With true, this creates the device entry if needed and sets its GroupId when
            // groupIndex is 0 or more.
            reWASDConfigJSON_3_0.HardwareDevice device = GetGamepadHardware(ref json, deviceIndex, true, groupIndex);
            List<reWASDConfigJSON_3_0.Mask> maskList = JsonGetMaskList(ref json, true);
            if (device == null || maskList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json gamepad device or masks are NULL (error, skip saving config file)", false);
                return false;
            }

            // This only sets the flag. A device not bound to a gamepad keeps whatever
            // ConvertToVirtual value it already had.
            if (bindings.SubConfigData?.ConfigData?.IsBoundToGamepad == true)
            {
                device.ConvertToVirtual = true;
            }

            // The main layer first, then the shift layers the radial-menu filter keeps. A button
            // gets one mask for all layers.
            List<BaseXBBindingCollection> layers = new List<BaseXBBindingCollection> { bindings };
            layers.AddRange(bindings.FilterShiftXBBindingCollections(!writeRadialMenuShift));
            foreach (BaseXBBindingCollection layer in layers)
            {
                foreach (XBBinding binding in layer.ToList())
                {
                    // A non-zero GetSingleButtonMaskCounter result skips the button, so a button
                    // used on several layers gets the mask from its first layer only.
                    if (binding.GamepadButton.IsMouseStick() || binding.GamepadButton.IsMouseScroll() || !IsMappedButtonToWrite(binding)
                        || GetSingleButtonMaskCounter(deviceIndex, binding.GamepadButton) != 0)
                    {
                        continue;
                    }

                    // The mask id is the current maskCounter, which rises only after a successful
                    // add. A failed add ends the whole write and leaves the partly filled tree in
                    // place.
                    if (!JsonAddGamepadSingleButtonMask(deviceIndex, ref maskList, maskCounter, binding.GamepadButton))
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing gamepad mask failed", false);
                        return false;
                    }

                    maskCounter++;
                }
            }

            // This second pass runs after the masks of all layers were added. The main layer
            // passes shiftNum 1 together with isShift false.
            foreach (BaseXBBindingCollection layer in layers)
            {
                bool isShift = layer.IsShiftCollection;
                // The cast relies on IsShiftCollection being true only for a
                // ShiftXBBindingCollection; any other type would throw InvalidCastException.
                int shiftNum = isShift ? ((ShiftXBBindingCollection)layer).ShiftModificatorNum : 1;
                foreach (XBBinding binding in layer.ToList())
                {
                    if (binding.GamepadButton.IsMouseStick() || binding.GamepadButton.IsMouseScroll() || !IsMappedButtonToWrite(binding))
                    {
                        continue;
                    }

                    WriteGamepadMappedButton(deviceIndex, binding, isShift, shiftNum);
                    WriteGamepadMappedButtonActivators(deviceIndex, binding, isShift, shiftNum);
                }

                // Hardware remaps and both touchpads are written per layer, after that layer's
                // button mappings.
                WriteHardware(deviceIndex, layer);
                WriteTouchpadHardware(ref device, layer.Touchpad1DirectionalGroup, 1, isShift, shiftNum);
                WriteTouchpadHardware(ref device, layer.Touchpad2DirectionalGroup, 2, isShift, shiftNum);
            }

            // Each settings block is written only when it is not at its defaults. Because &&
            // short-circuits, a block at its defaults is never written and cannot fail the save.
            if ((!IsVibrationSettingsDefaults(bindings) && !WriteVibrationSettings(deviceIndex, bindings))
                || (!IsGyroSettingsDefault(bindings) && !WriteGyroSettings(deviceIndex, bindings)))
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing gamepad vibration or gyro settings failed", false);
                return false;
            }

            // The trigger, analog-button and stick-zone writes below read only the main collection
            // and go into the device's default section, not a shift section.
            WriteAdaptiveTriggerSettings(bindings, ref device);
            WriteStickDeflectionsAndSensitivity(bindings, ref device);
            WriteTriggerHardware(ref device, reWASDConfigJSON_3_0.LeftRightEnum.Left, bindings.LeftTrigger, IsLeftTriggerZonesChanged(bindings), bindings.IsHardwareDeadzoneLeftTrigger);
            WriteTriggerHardware(ref device, reWASDConfigJSON_3_0.LeftRightEnum.Right, bindings.RightTrigger, IsRightTriggerZonesChanged(bindings), bindings.IsHardwareDeadzoneRightTrigger);

            // The ids GetAnalogButtonsZones reads.
            var analogButtons = new (ZoneValues Zones, long ButtonId)[]
            {
                (bindings.LeftBumper, 5L), (bindings.RightBumper, 6L), (bindings.DS3CrossAnalog, 1L), (bindings.DS3CircleAnalog, 2L),
                (bindings.DS3SquareAnalog, 3L), (bindings.DS3TriangleAnalog, 4L), (bindings.DS3DPADUpAnalog, 33L), (bindings.DS3DPADDownAnalog, 34L),
                (bindings.DS3DPADLeftAnalog, 35L), (bindings.DS3DPADRightAnalog, 36L), (bindings.SteamDeckTrackpad1Pressure, 242L), (bindings.SteamDeckTrackpad2Pressure, 243L)
            };
            // Example: a changed LeftBumper writes its low, medium and high zones under analog
            // button id 5 of the default section; unchanged buttons add nothing.
            foreach (var analogButton in analogButtons.Where(x => IsAnalogButtonZonesChanged(x.Zones)))
            {
                reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware = JsonGetDeviceHardwareDefault(ref device, true);
                reWASDConfigJSON_3_0.AnalogButtonElement analogButtonElement = JsonGetDeviceHardwareAnalogButton(ref defaultHardware, analogButton.ButtonId, true);
                List<reWASDConfigJSON_3_0.ZoneElement> zones = JsonGetDeviceHardwareAnalogButtonZoneList(ref analogButtonElement, true);
                WriteZones(ref zones, analogButton.Zones.Low, analogButton.Zones.Med, analogButton.Zones.High);
            }

            WriteStickZones(ref device, bindings.LeftStickDirectionalGroup, reWASDConfigJSON_3_0.StickEnum.Left);
            WriteStickZones(ref device, bindings.RightStickDirectionalGroup, reWASDConfigJSON_3_0.StickEnum.Right);
            WriteStickZones(ref device, bindings.GyroTiltDirectionalGroup, reWASDConfigJSON_3_0.StickEnum.Gyro);
            // In native mode the additional stick gets only the NativeMode flag, and its zones are
            // not written even if they changed.
            if (bindings.AdditionalStickDirectionalGroup.IsNativeMode)
            {
                reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware = JsonGetDeviceHardwareDefault(ref device, true);
                JsonGetDeviceHardwareStick(ref defaultHardware, reWASDConfigJSON_3_0.StickEnum.Additional, true).NativeMode = true;
            }
            else
            {
                WriteStickZones(ref device, bindings.AdditionalStickDirectionalGroup, reWASDConfigJSON_3_0.StickEnum.Additional);
            }

            return true;
        }

        /// <summary>
        /// Finds or adds the button's single-button mask on deviceIndex (complexMask: uses
        /// complexMaskCounter) and writes the single activator's mapping under it.
        /// </summary>
        private void WriteGamepadMappedButton(byte deviceIndex, XBBinding binding, bool isShift, int shiftNum = 1, bool complexMask = false, uint complexMaskCounter = 0)
        {
            // Complex-mask callers supply the mask id themselves; otherwise the button's existing
            // single-button mask is looked up.
            uint maskCounter = complexMask ? complexMaskCounter : GetSingleButtonMaskCounter(deviceIndex, binding.GamepadButton);
            if (!complexMask && maskCounter == 0)
            {
                // JsonGet(false) does not create a root, so without an earlier writer call there
                // is nothing to add the mask to and the binding is skipped.
                reWASDConfigJSON_3_0.RewasdJson json = JsonGet(false);
                if (json == null)
                {
                    return;
                }

                // A new mask id is one past the current condition count, as in
                // WriteGamepadMappedButtonActivators.
                maskCounter = (uint)(_maskItemConditionDictionary.Count + 1);
                List<reWASDConfigJSON_3_0.Mask> masks = JsonGetMaskList(ref json, true);
                // If adding the new mask fails, nothing is written for this binding.
                if (!JsonAddGamepadSingleButtonMask(deviceIndex, ref masks, maskCounter, binding.GamepadButton))
                {
                    return;
                }
            }

            // A counter of 0 means no mask. Only a complex call can still pass 0 to this point,
            // because the single-button path has just assigned Count + 1.
            if (maskCounter == 0)
            {
                return;
            }

            WriteMappedButtonInternal(maskCounter, binding, isShift, shiftNum);
        }

        /// <summary>
        /// Writes the mappings of one peripheral layer the way WritePeripheralBindingsToFile made
        /// its masks: each key on the device of its category, with an unmap as a hardware mapping,
        /// and on a mouse the mouse stick and scroll like gamepad buttons on the mouse-analog
        /// device.
        /// </summary>
        private bool WriteBasePeripheralBindingCollection(ControllerFamily controllerFamily, byte groupIndex, byte deviceIndex, bool isMouse,
            BaseXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators)
        {
            // A null root makes JsonGetMappingList return null, and the method returns false.
            reWASDConfigJSON_3_0.RewasdJson json = JsonGet(false);
            List<reWASDConfigJSON_3_0.Mapping> mappings = JsonGetMappingList(ref json, true);
            if (mappings == null || bindings == null)
            {
                return false;
            }

            bool isShift = bindings.IsShiftCollection;
            int shiftNum = isShift ? ((ShiftXBBindingCollection)bindings).ShiftModificatorNum : 1;
            foreach (var controllerBinding in bindings.ControllerBindings.ToList())
            {
                var xbBinding = controllerBinding.XBBinding;
                // Only keys in the keyboard or mouse-button category that have a mapping or a
                // description are written here. The mouse stick and scroll come after this loop,
                // from the XBBinding list.
                if (!xbBinding.KeyScanCode.IsCategoryAllKeyboardTypesOrMouseDigital
                    || !(IsPeripheralMappingExist(controllerBinding) || xbBinding.IsAnyActivatorDescriptionPresent))
                {
                    continue;
                }

                // The key's category picks the target device index; the DeviceId written is that
                // index + 1. An invalid index skips the key without error.
                int deviceNewIndex = CalculatePeripheralDeviceIndex(deviceIndex, xbBinding.KeyScanCode.KeyScanCodeCategory);
                if (!IsValidPeripheralDeviceIndex(deviceNewIndex))
                {
                    continue;
                }

                WritePeripheralMappedButton(controllerFamily, (byte)deviceNewIndex, controllerBinding, isShift, shiftNum);
                WritePeripheralMappedButtonActivators(controllerFamily, (byte)deviceNewIndex, controllerBinding, isShift, shiftNum);
                if (IsPeripheralHWMappingExist(controllerBinding))
                {
                    // The button id is the one the key's mask uses.
                    long buttonId = XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.GetIndex(xbBinding.KeyScanCode);
                    // Mouse buttons are renumbered from 1: a mouse button whose index is 250 gets
                    // ButtonId 250 - 248 + 1 = 3, and keyboard keys keep their index. An empty
                    // description is stored as null.
                    mappings.Add(new reWASDConfigJSON_3_0.Mapping
                    {
                        Condition = new reWASDConfigJSON_3_0.Condition
                        {
                            ShiftId = isShift ? shiftNum : null,
                            Hardware = new reWASDConfigJSON_3_0.ConditionHardware
                            {
                                DeviceId = deviceNewIndex + 1,
                                ButtonId = xbBinding.KeyScanCode.IsMouseDigital ? buttonId - 248 + 1 : buttonId,
                                Description = string.IsNullOrEmpty(xbBinding.KeyScanCode.Description) ? null : xbBinding.KeyScanCode.Description
                            }
                        },
                        Hardware = new reWASDConfigJSON_3_0.MappingHardware { Unmap = true }
                    });
                }
            }

            // The mouse stick and scroll that WriteGamepadBindingsToFile skips are written here,
            // on the mouse-analog device.
            if (isMouse)
            {
                int mouseAnalogIndex = CalculatePeripheralDeviceIndex(deviceIndex, KeyScanCodeCategory.MouseAnalog);
                foreach (XBBinding xbBinding in bindings.ToList())
                {
                    // mouseAnalogIndex is the same for every binding, so an invalid one skips them
                    // all.
                    if ((!xbBinding.GamepadButton.IsMouseStick() && !xbBinding.GamepadButton.IsMouseScroll()) || !IsValidPeripheralDeviceIndex(mouseAnalogIndex))
                    {
                        continue;
                    }

                    if (IsMappedButtonToWrite(xbBinding))
                    {
                        WriteGamepadMappedButton((byte)mouseAnalogIndex, xbBinding, isShift, shiftNum);
                        WriteGamepadMappedButtonActivators((byte)mouseAnalogIndex, xbBinding, isShift, shiftNum);
                    }

                    // The hardware entry is written even when IsMappedButtonToWrite is false for
                    // the binding.
                    if (IsHWMappingExist(xbBinding))
                    {
                        WriteGamepadButtonHardware((byte)mouseAnalogIndex, xbBinding, isShift, shiftNum);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the mouse stick settings of one layer into the device's mouse (id
        /// deviceIndex * 10 + 3), and on the main layer the scroll steps: what
        /// ReadMouseStickSettings, GetStickClassZones and the scroll reader take back. Without
        /// that mouse nothing is written.
        /// </summary>
        private bool WritePeripheralHardware(byte deviceIndex, BaseXBBindingCollection bindings)
        {
            reWASDConfigJSON_3_0.RewasdJson json = JsonGet(false);
            if (json == null || bindings == null)
            {
                return false;
            }

            // Example: deviceIndex 1 looks for the mouse with id 13. A device with the mouse name
            // but another id is not used.
            reWASDConfigJSON_3_0.HardwareDevice device = JsonGetDevicesHardwareList(ref json, false)
                ?.Find(x => x.Id == deviceIndex * 10 + 3 && x.Name == reWASDConfigJSON_3_0.DeviceNameVariants.mouse);
            // A device without that mouse is not treated as an error: nothing is written and true
            // is returned.
            if (device == null)
            {
                return true;
            }

            bool isShift = bindings.IsShiftCollection;
            BaseDirectionalAnalogGroup mouseGroup = bindings.MouseDirectionalGroup;
            // Any non-default value causes the whole stick class to be written. ScaleFactorY
            // counts as changed only when it differs from ScaleFactorX.
            if (mouseGroup.SpringMode || mouseGroup.NoiseFilter != 0 || mouseGroup.ReturnTime != 0 || mouseGroup.Smoothing != 0 || mouseGroup.ScaleFactorX != 0
                || mouseGroup.ScaleFactorY != mouseGroup.ScaleFactorX || mouseGroup.IsZoneChangesPresent() || !mouseGroup.IsSensitivityDefault())
            {
                reWASDConfigJSON_3_0.StickClass stick;
                if (isShift)
                {
                    reWASDConfigJSON_3_0.HardwareDeviceShift shiftHardware = JsonGetDeviceHardwareShift(ref device, ((ShiftXBBindingCollection)bindings).ShiftModificatorNum, true);
                    stick = JsonGetDeviceHardwareStickClass(ref shiftHardware, true);
                }
                else
                {
                    reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware = JsonGetDeviceHardwareDefault(ref device, true);
                    stick = JsonGetDeviceHardwareStickClass(ref defaultHardware, true);
                }

                // Each value is stored only inside its accepted range and is null otherwise:
                // NoiseFilter 1 to 20, Smoothing 1 to 9, ScaleFactorX 1 to 5000. For example,
                // Smoothing 12 is dropped.
                stick.SpringMode = mouseGroup.SpringMode ? true : null;
                stick.NoiseFilter = mouseGroup.NoiseFilter > 0 && mouseGroup.NoiseFilter <= 20 ? mouseGroup.NoiseFilter : null;
                stick.ReturnTime = mouseGroup.ReturnTime != 0 ? mouseGroup.ReturnTime : null;
                stick.Smoothing = mouseGroup.Smoothing > 0 && mouseGroup.Smoothing <= 9 ? mouseGroup.Smoothing : null;
                stick.ScaleFactorX = mouseGroup.ScaleFactorX > 0 && mouseGroup.ScaleFactorX <= 5000 ? mouseGroup.ScaleFactorX : null;
                // A ScaleFactorY equal to X is left null, so an equal Y is not stored twice.
                stick.ScaleFactorY = mouseGroup.ScaleFactorY > 0 && mouseGroup.ScaleFactorY <= 5000 && mouseGroup.ScaleFactorY != mouseGroup.ScaleFactorX ? mouseGroup.ScaleFactorY : null;
                if (!mouseGroup.IsSensitivityDefault())
                {
                    // A fresh Curves replaces any curve the stick class already had.
                    stick.Curves = new reWASDConfigJSON_3_0.Curves();
                    FillStickDeflection(stick.Curves, mouseGroup.Sensitivity, mouseGroup);
                }

                if (mouseGroup.IsZoneChangesPresent())
                {
                    List<reWASDConfigJSON_3_0.ZoneElement> zones = JsonGetDeviceHardwareStickZoneList(ref stick, true);
                    WriteZones(ref zones, mouseGroup.XLow, mouseGroup.XMed, mouseGroup.XHigh, mouseGroup.IsEllipticZoning, mouseGroup.YLow, mouseGroup.YMed, mouseGroup.YHigh);
                }
            }

            // Scroll steps are written for the main layer only; shift layers never write them.
            if (!isShift)
            {
                int scrollUpDelta = bindings.FirstOrDefault(x => x.GamepadButton == GamepadButton.BTN_MOUSE_SCROLL_UP)?.MouseScrollDelta ?? 0;
                int scrollDownDelta = bindings.FirstOrDefault(x => x.GamepadButton == GamepadButton.BTN_MOUSE_SCROLL_DOWN)?.MouseScrollDelta ?? 0;
                // Example: up 3 and down 0 writes ScrollUpDelta 3 and leaves ScrollDownDelta null.
                // When both values are outside 1 to 10, no Scrolls is written. A written Scrolls
                // replaces any earlier one.
                if ((scrollUpDelta > 0 && scrollUpDelta <= 10) || (scrollDownDelta > 0 && scrollDownDelta <= 10))
                {
                    JsonGetDeviceHardwareDefault(ref device, true).Scrolls = new reWASDConfigJSON_3_0.Scrolls
                    {
                        ScrollUpDelta = scrollUpDelta > 0 && scrollUpDelta <= 10 ? scrollUpDelta : null,
                        ScrollDownDelta = scrollDownDelta > 0 && scrollDownDelta <= 10 ? scrollDownDelta : null
                    };
                }
            }

            return true;
        }

        /// <summary>
        /// Changed trigger zones go in as zones plus HighZoneMax, the hardware dead zone as
        /// AffectHardware: what ReadGamepadBindingsFromFile and GetTriggerZones take back.
        /// </summary>
        private void WriteTriggerHardware(ref reWASDConfigJSON_3_0.HardwareDevice device, reWASDConfigJSON_3_0.LeftRightEnum name, ZoneValues zoneValues, bool isZonesChanged, bool isHardwareDeadzone)
        {
            if (!isZonesChanged && !isHardwareDeadzone)
            {
                return;
            }

            reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware = JsonGetDeviceHardwareDefault(ref device, true);
            reWASDConfigJSON_3_0.TriggerElement trigger = JsonGetDeviceHardwareTrigger(ref defaultHardware, name, true);
            if (isZonesChanged)
            {
                List<reWASDConfigJSON_3_0.ZoneElement> zones = JsonGetDeviceHardwareTriggerZoneList(ref trigger, true);
                WriteZones(ref zones, zoneValues.Low, zoneValues.Med, zoneValues.High);
                // HighZoneMax takes RightDeadZone only inside 1 to 32767; 0, or 32768 and above,
                // leaves any earlier value.
                if (zoneValues.RightDeadZone > 0 && zoneValues.RightDeadZone < 32768)
                {
                    trigger.HighZoneMax = zoneValues.RightDeadZone;
                }
            }

            if (isHardwareDeadzone)
            {
                // The flag is only ever set here, never cleared.
                trigger.AffectHardware = true;
            }
        }

        /// <summary>
        /// Changed stick zones, as GetAnalogGroupZones reads them; Y only for elliptic zones.
        /// </summary>
        private void WriteStickZones(ref reWASDConfigJSON_3_0.HardwareDevice device, BaseDirectionalAnalogGroup group, reWASDConfigJSON_3_0.StickEnum name)
        {
            if (!group.IsZoneChangesPresent())
            {
                return;
            }

            reWASDConfigJSON_3_0.HardwareDeviceDefault defaultHardware = JsonGetDeviceHardwareDefault(ref device, true);
            reWASDConfigJSON_3_0.StickElement stick = JsonGetDeviceHardwareStick(ref defaultHardware, name, true);
            List<reWASDConfigJSON_3_0.ZoneElement> zones = JsonGetDeviceHardwareStickZoneList(ref stick, true);
            WriteZones(ref zones, group.XLow, group.XMed, group.XHigh, group.IsEllipticZoning, group.YLow, group.YMed, group.YHigh);
        }

        private void WriteZones(ref List<reWASDConfigJSON_3_0.ZoneElement> zones, long low, long med, long high, bool writeY = false, long lowY = 0, long medY = 0, long highY = 0)
        {
            // Low, Med and High are written in that order, each to the zone JsonGetZone returns
            // with createOnDemand true.
            var values = new[] { (reWASDConfigJSON_3_0.ZoneName.Low, low, lowY), (reWASDConfigJSON_3_0.ZoneName.Med, med, medY), (reWASDConfigJSON_3_0.ZoneName.High, high, highY) };
            foreach (var (zoneName, x, y) in values)
            {
                reWASDConfigJSON_3_0.ZoneElement zone = JsonGetZone(ref zones, zoneName, true);
                zone.X = x;
                // Without writeY, Y is set to null even if the zone had one, so a non-elliptic
                // write clears it.
                zone.Y = writeY ? y : null;
            }
        }

        /// <summary>
        /// The touchpad pad (1 or 2) of one layer, as ReadBaseTrackPad reads it: its mode and the
        /// settings of that mode, its sensitivity and rotation. An untouched touchpad is not
        /// written.
        /// </summary>
        private void WriteTouchpadHardware(ref reWASDConfigJSON_3_0.HardwareDevice device, BaseTouchpadDirectionalGroup group, long pad, bool isShift, int shiftNum)
        {
            // Nothing is written when neither mode is on and both sensitivity and rotation are at
            // their defaults.
            if (!group.TouchpadAnalogMode && !group.TouchpadDigitalMode && IsStickSensitivityDefault(group) && IsStickRotationDefault(group))
            {
                return;
            }

            List<reWASDConfigJSON_3_0.TouchpadElement> touchpads;
            if (isShift)
            {
                reWASDConfigJSON_3_0.HardwareDeviceShift shiftHardware = JsonGetDeviceHardwareShift(ref device, shiftNum, true);
                touchpads = shiftHardware.Touchpads ??= new List<reWASDConfigJSON_3_0.TouchpadElement>();
            }
            else
            {
                touchpads = JsonGetDeviceHardwareDefault(ref device, true).Touchpads ??= new List<reWASDConfigJSON_3_0.TouchpadElement>();
            }

            // A new element is appended on each call, and GetTouchpadHardware's Find returns the
            // first element with a given Id.
            var touchpad = new reWASDConfigJSON_3_0.TouchpadElement { Id = pad };
            touchpads.Add(touchpad);

            // Analog mode takes priority when both flags are set; the digital branch runs only
            // without analog mode.
            if (group.TouchpadAnalogMode)
            {
                touchpad.Mode = reWASDConfigJSON_3_0.TouchpadMode.Analog;
                touchpad.SpringMode = group.SpringMode ? true : null;
                // ScaleFactorX is stored only within 1 to 200. ScaleFactorY has no lower bound and
                // is stored when it is at most 200 and differs from X.
                touchpad.ScaleFactorX = group.ScaleFactorX > 0 && group.ScaleFactorX <= 200 ? group.ScaleFactorX : null;
                touchpad.ScaleFactorY = group.ScaleFactorY <= 200 && group.ScaleFactorY != group.ScaleFactorX ? group.ScaleFactorY : null;
                if (group.Sensitivity != null && !group.IsSensitivityDefault())
                {
                    touchpad.Curves = new reWASDConfigJSON_3_0.Curves();
                    FillStickDeflection(touchpad.Curves, group.Sensitivity, group);
                }

                // The mouse block is built in full, then attached only if at least one value
                // differs from its default, so an all-default block is not written.
                var mouse = new reWASDConfigJSON_3_0.MouseClass();
                if (!group.IsUseGlobalMouseSensitivity)
                {
                    // With the global mouse sensitivity in use, both sensitivities stay null;
                    // otherwise each is stored only when it differs from the global value.
                    mouse.Sensitivity = group.MouseSensitivity != group.GlobalMouseSensitivity ? group.MouseSensitivity : null;
                    mouse.SensitivityY = group.MouseSensitivityY != group.GlobalMouseSensitivity ? group.MouseSensitivityY : null;
                }

                mouse.Smoothing = group.MouseSmoothing != group.DefaultMouseSmoothing ? group.MouseSmoothing : null;
                if (!group.IsFlickStickDefault())
                {
                    // Example: flick sensitivity 500, duration 100 and threshold 20000 are the
                    // defaults and stay null, while a threshold of 15000 on its own is stored.
                    mouse.FlickSensitivity = group.FlickStickSensitivity != 500 ? group.FlickStickSensitivity : null;
                    mouse.FlickDuration = group.FlickStickDuration != 100 ? group.FlickStickDuration : null;
                    mouse.FlickThreshold = group.FlickStickThreshold != 20000 ? group.FlickStickThreshold : null;
                    mouse.FlickSmoothing = !group.IsMouseFlickSmoothingDefault() ? group.MouseFlickSmoothing : null;
                }

                touchpad.Mouse = mouse.Sensitivity != null || mouse.SensitivityY != null || mouse.Smoothing != null || mouse.FlickSensitivity != null
                                 || mouse.FlickDuration != null || mouse.FlickThreshold != null || mouse.FlickSmoothing != null ? mouse : null;
                // For a touchpad only the low zone is written, and only when it differs from the
                // group's default.
                if (group.XLow != group.DefaultXLow)
                {
                    touchpad.Zones = new List<reWASDConfigJSON_3_0.ZoneElement> { new reWASDConfigJSON_3_0.ZoneElement { Name = reWASDConfigJSON_3_0.ZoneName.Low, X = group.XLow } };
                }

                touchpad.TrackballFriction = group.IsTrackballFriction ? group.TrackballFriction : null;
            }
            else if (group.TouchpadDigitalMode)
            {
                touchpad.Mode = reWASDConfigJSON_3_0.TouchpadMode.Digital;
                // ZoneClickRequired is stored as it is, without the null-when-default rule the
                // other values follow.
                touchpad.ZoneClickRequired = group.TouchpadZoneClickRequired;
                touchpad.DiagonalZones = group.IsDiagonalDirections ? true : null;
                // In digital mode the low zone goes to Deadzone instead of Zones.
                touchpad.Deadzone = group.XLow != group.DefaultXLow ? group.XLow : null;
            }

            // Sensitivity and rotation are written for either mode, and also when neither mode is
            // set, in which case the element has no Mode.
            if (!IsStickSensitivityDefault(group))
            {
                touchpad.Sensitivity = new reWASDConfigJSON_3_0.Sensitivity { X = group.XSensitivity, Y = group.YSensitivity };
            }

            touchpad.Rotation = IsStickRotationDefault(group) ? null : group.Rotation;
        }

        #endregion
    }
}
