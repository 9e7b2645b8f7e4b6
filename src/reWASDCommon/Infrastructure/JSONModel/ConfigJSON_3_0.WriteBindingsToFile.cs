/*
 * Builds a schema 3.0 JSON document from a ConfigData and saves it to a file, returning false at
 * most structural failures. It first gets or creates the root, shift, mask, config and device
 * sections and copies metadata from the sub-configs. It then writes shift definitions, then device
 * sections in a fixed order: gamepads (each with an optional sub-keyboard and sub-mouse),
 * keyboards, then mice, each family followed by its mask devices, and finally masks. Device slots
 * and group ids come from running byte counters, so each family's starting slot depends on the
 * counts left by the families before it. A post-processing pass attaches trigger sets to shifts
 * and prunes unused shifts, empty sections, empty groups and idle gamepads before the JSON is
 * serialized and saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.RadialMenu.Utils;
using reWASDCommon.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Returns true only when SaveToFile succeeds. exception is set to null before the first
        /// false return, so every earlier failure reports null and only SaveToFile can fill it.
        /// Failures while writing virtual device settings, LED settings or the radial menu are
        /// traced, and the save still goes on.
        /// </summary>
        public bool WriteBindingsToFile(string fileName, ConfigData configData, out Exception exception)
        {
            // hardwareGamepadIndex is the running device slot handed to each writer. It advances
            // for every gamepad, sub-keyboard, sub-mouse, keyboard and mouse, and it is reset to a
            // cumulative count before keyboards and again before mice. hardwareGamepadIncludeIndex
            // is the zero-based group index, and each group is written with Id equal to it plus
            // one.
            byte hardwareGamepadIndex = 0;
            byte hardwareGamepadIncludeIndex = 0;
            // Passed by ref to every writer below, so a value changed by one call carries into all
            // later calls.
            uint joystickScale = 1;
            // Per-family counts used to work out where later families start. hardwareGamepadCount,
            // and the keyboard and mouse counts derived later, are also passed by ref to
            // WriteMaskDevices, which can change them.
            byte hardwareGamepadCount = 0;
            byte hardwareGamepadGroupCount = 0;
            byte hardwareSubKeyboardCount = 0;
            byte hardwareSubMouseCount = 0;

            // Only keys above zero are used as shift ids in this method. Both shift loops filter
            // out key zero.
            ShiftModificatorDictionary shiftModificatorDictionary = CreateDefaultShiftModificatorsCollection();
            #region RadialMenu

            bool isPreconfiguredConfig = false;
            try
            {
                // configData is passed by ref, so this call can swap in the instance used for the
                // rest of the write. If it throws, the config counts as not preconfigured, and
                // that later turns the radial menu shift flag on.
                isPreconfiguredConfig = RadialMenuPresetHelper.IsPresetBindingsEqualToUserConfig(ref configData);
            }
            catch (Exception exc)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: IsPresetBindingsEqualToUserConfig return exception",
                    false);
                Tracer.TraceException(exc, nameof(WriteBindingsToFile));
            }

            // The flag is true when the constant allows it and the overlay menu is non-default or
            // a jump-to-radial-menu exists. Otherwise it falls back to true for any config that
            // does not equal its preset. It ends up false only for a preset-equal config whose
            // first expression is false. The writers below get the flag, and
            // FilterShiftXBBindingCollections gets its negation.
            bool createRadialMenuShift = Constants.CreateRadialMenuShift &&
                                         ((configData.OverlayMenu?.IsNonDefalut() ?? false) ||
                                          configData.IsJumpToRadialMenuExist());
            if (createRadialMenuShift == false)
            {
                createRadialMenuShift = !isPreconfiguredConfig;
            }
            #endregion

            exception = null;

            #region Json & Json Shifts & Json Masks

            // This getter and the section getters after it abort with false when they return null.
            // Nothing has been saved at that point, because the file is written only at the very
            // end.
            reWASDConfigJSON_3_0.RewasdJson configJson = JsonGet(true);
            if (configJson == null)
            {
                Tracer.TraceWrite(
                    "reWASDconfigWrapperJSON_3.0_write: json object is NULL (error, skip saving config file)",
                    false);
                return false;
            }

            List<reWASDConfigJSON_3_0.Shift> configJsonShiftList = JsonGetShiftList(ref configJson, true);
            if (configJsonShiftList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing shifts failed",
                    false);
                return false;
            }

            List<reWASDConfigJSON_3_0.Mask> configJsonMaskList = JsonGetMaskList(ref configJson, true);
            if (configJsonMaskList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing masks failed",
                    false);
                return false;
            }

            // These values overwrite whatever the root object held, so every file written here
            // carries the same schema and app version.
            configJson.SchemaVersion = 3.0;
            configJson.AppVersion = "7.0.0";
            #endregion

            #region Json Config
            reWASDConfigJSON_3_0.RewasdJsonConfig config = JsonGetConfig(ref configJson, true);
            if (config == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json config is NULL (error, skip saving config file)",
                    false);
                return false;
            }

            // Each of the four metadata fields comes from the first sub-config whose main
            // collection has a non-empty value for it. The loops are independent, so AppName and
            // Author can come from different sub-configs. Null sub-configs fall out through the
            // null-conditional chain. If no sub-config has a value, the field keeps what config
            // already held.
            foreach (SubConfigData item in configData)
            {
                if (!string.IsNullOrEmpty(item?.MainXBBindingCollection?.AppName))
                {
                    config.AppName = item.MainXBBindingCollection.AppName;
                    break;
                }
            }

            foreach (SubConfigData item in configData)
            {
                if (!string.IsNullOrEmpty(item?.MainXBBindingCollection?.Comment))
                {
                    config.Comment = item.MainXBBindingCollection.Comment;
                    break;
                }
            }

            foreach (SubConfigData item in configData)
            {
                if (!string.IsNullOrEmpty(item?.MainXBBindingCollection?.Author))
                {
                    config.Author = item.MainXBBindingCollection.Author;
                    break;
                }
            }

            foreach (SubConfigData item in configData)
            {
                if (!string.IsNullOrEmpty(item?.MainXBBindingCollection?.Description))
                {
                    config.Description = item.MainXBBindingCollection.Description;
                    break;
                }
            }

            foreach (SubConfigData item in configData)
            {
                if (item != null && item.MainXBBindingCollection?.ProcessNames?.Count > 0)
                {
                    // The process names list is fetched only inside the match, so a null list
                    // aborts the save only when some sub-config actually has process names. Only
                    // the first such sub-config contributes, and its empty names are skipped.
                    List<string> configProcessNames = JsonGetConfigProcessNames(ref config, true);
                    if (configProcessNames == null)
                    {
                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json process names is NULL (error, skip saving config file)",
                            false);
                        return false;
                    }

                    foreach (string name in item.MainXBBindingCollection.ProcessNames)
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            configProcessNames.Add(name);
                        }
                    }
                    break;
                }
            }

            config.MinTimeUnit = 1;

            #endregion

            #region Json Hardware & Json Devices
            reWASDConfigJSON_3_0.Devices configJsonDevices = JsonGetDevices(ref configJson, true);
            if (configJsonDevices == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json devices is NULL (error, skip saving config file)",
                    false);
                return false;
            }

            List<reWASDConfigJSON_3_0.HardwareGroup> configJsonDevicesHardwareGroupsList = JsonGetGroupsHardwareList(ref configJson, true);
            if (configJsonDevicesHardwareGroupsList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json peripheral groups hardware is NULL (error, skip saving config file)",
                    false);
                return false;
            }

            List<reWASDConfigJSON_3_0.HardwareDevice> configJsonDevicesHardwareList =
                JsonGetDevicesHardwareList(ref configJson, true);
            if (configJsonDevicesHardwareList == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json hardware is NULL (error, skip saving config file)",
                    false);
                return false;
            }
            // Emptied so that every device entry comes from the writers called in this method. The
            // name lookups and the gamepad pruning in post-processing rely on that.
            configJsonDevicesHardwareList.Clear();

            #endregion

            #region GeneralShifts

            // One Shift entry is appended for each positive key, in the order the dictionary
            // yields them. The type starts as Toggle or Default from the modificator. It can then
            // become RadialMenu, based on the first sub-config that holds a collection for that
            // shift.
            foreach (KeyValuePair<int, ShiftModificator> shiftModificator in shiftModificatorDictionary.Where(x => x.Key > 0))
            {
                reWASDConfigJSON_3_0.ShiftTypeJson jsonShiftType = reWASDConfigJSON_3_0.ShiftTypeJson.Default;
                if (shiftModificator.Value.IsToggle)
                {
                    jsonShiftType = reWASDConfigJSON_3_0.ShiftTypeJson.Toggle;
                }

                reWASDConfigJSON_3_0.ShiftShift shiftShift = new reWASDConfigJSON_3_0.ShiftShift()
                {
                    Id = shiftModificator.Key,
                    Type = jsonShiftType
                };

                // The break at the end limits this to the first sub-config whose main collection
                // has a collection for this shift. Later sub-configs never change the type or
                // description of that shift.
                foreach (SubConfigData bindingsCollection in configData.Where(bindingsCollection =>
                             bindingsCollection.MainXBBindingCollection?.IsExistShiftXBBindingCollections(
                                 shiftModificator.Key) ?? false))
                {
                    if (bindingsCollection.MainXBBindingCollection?.GetShiftXBBindingCollections(
                            shiftModificator.Key).IsRadialMenuShift ?? false)
                    {
                        shiftShift.Type = reWASDConfigJSON_3_0.ShiftTypeJson.RadialMenu;
                    }

                    if (!string.IsNullOrEmpty(bindingsCollection.MainXBBindingCollection
                            ?.GetShiftXBBindingCollections(shiftModificator.Key).Description))
                    {
                        // The default text is built from the final type, which may already be
                        // RadialMenu, and from the shift id. A custom description is stored only
                        // when it differs from that default, so a description equal to the
                        // generated one is left out of the file.
                        string defaultShiftDescription = UtilsCommon.GetDefaultShiftDescription(
                            ConvertShiftType(shiftShift.Type), shiftModificator.Key);
                        string mainShiftDescription = bindingsCollection?.MainXBBindingCollection
                            ?.GetShiftXBBindingCollections(shiftModificator.Key).Description;
                        if (defaultShiftDescription != mainShiftDescription)
                        {
                            shiftShift.Description = mainShiftDescription;
                        }
                    }

                    break;
                }

                configJsonShiftList.Add(shiftShift);
            }

            #endregion

            // Virtual device settings and LED settings are best effort. A false result or an
            // exception is traced, and the write continues with the device sections.
            try
            {
                if (!WriteVirtualDeviceSettings(configData))
                {
                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing virtual gamepad settings failed",
                        false);
                }
            }
            catch (Exception exc)
            {
                Tracer.TraceException(exc, nameof(WriteBindingsToFile));
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing virtual gamepad settings failed",
                    false);
            }

            try
            {
                if (!WriteLedSettings(configData))
                {
                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing LED settings failed",
                        false);
                }
            }
            catch (Exception exc)
            {
                Tracer.TraceException(exc, nameof(WriteBindingsToFile));
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing LED settings failed",
                    false);
            }

            // Cleared before any device or mask writer runs, so it starts empty for this write.
            _maskItemConditionDictionary.Clear();

            #region Write config
            // Write gamepads
            foreach (SubConfigData item in configData.GetSubConfigGamepadList())
            {
                // Null sub-configs, and those without a main collection, are skipped without using
                // a device slot or a group.
                if (item?.MainXBBindingCollection != null)
                {
                    // The gamepad gets an extra keyboard device when its main collection, or any
                    // shift collection kept by the filter, has keyboard consumer bindings.
                    bool isGamepadControllerBindingsKeyboardConsumerPresent = item.MainXBBindingCollection.IsControllerBindingsKeyboardConsumerPresent || item.MainXBBindingCollection
                        .FilterShiftXBBindingCollections(!createRadialMenuShift).Any(x => x.IsControllerBindingsKeyboardConsumerPresent);
                    // Stays true when any mouse direction or scroll binding, in the main
                    // collection or a filtered shift collection, is unmapped or has a virtual
                    // mapping, or when the main mouse directional group is unmapped. Otherwise it
                    // becomes true only if some filtered shift collection has an unmapped
                    // directional group. Example: no mouse bindings, a mapped main group and no
                    // shift collections give false.
                    bool isGamepadControllerMouseDirectionGroupsUnmapped = true;
                    if (!item.MainXBBindingCollection.Any(x =>
                            (x.GamepadButton.IsMouseDirection() || x.GamepadButton.IsMouseScroll()) &&
                            (x.IsAnyActivatorVirtualMappingPresent || x.IsUnmapped)))
                    {
                        if (item.MainXBBindingCollection.FilterShiftXBBindingCollections(!createRadialMenuShift).Count <= 0 || !item.MainXBBindingCollection.FilterShiftXBBindingCollections(!createRadialMenuShift).Any(col =>
                                col.Any(binding =>
                                    (binding.GamepadButton.IsMouseDirection() || binding.GamepadButton.IsMouseScroll()) &&
                                    (binding.IsAnyActivatorVirtualMappingPresent || binding.IsUnmapped))))
                        {
                            if (!item.MainXBBindingCollection.MouseDirectionalGroup.IsUnmapped)
                            {
                                isGamepadControllerMouseDirectionGroupsUnmapped =
                                    item.MainXBBindingCollection.FilterShiftXBBindingCollections(!createRadialMenuShift)
                                        .Count > 0 &&
                                    item.MainXBBindingCollection
                                        .FilterShiftXBBindingCollections(!createRadialMenuShift).Any(col =>
                                            col.MouseDirectionalGroup.IsUnmapped);
                            }
                        }
                    }

                    // When either flag is set, the gamepad opens a new group and its sub-devices
                    // are written. Otherwise the gamepad writer gets -1 in place of a group index,
                    // and no group entry is created.
                    bool isGamepadSupportWrite = isGamepadControllerBindingsKeyboardConsumerPresent |
                                                 isGamepadControllerMouseDirectionGroupsUnmapped;

                    if (!WriteGamepadBindingsToFile(hardwareGamepadIndex, ref joystickScale,
                            item.MainXBBindingCollection, shiftModificatorDictionary, createRadialMenuShift,
                            isGamepadSupportWrite ? hardwareGamepadIncludeIndex : -1))
                    {
                        Tracer.TraceWrite(
                            "reWASDconfigWrapperJSON_3.0_write: write gamepad failed",
                            false);
                        return false;
                    }

                    // The slot advances before the sub-devices are written, so a sub-keyboard
                    // takes the slot right after its gamepad and a sub-mouse the next free one.
                    // Example: a first gamepad with both sub-devices uses slots 0, 1 and 2, and
                    // the next gamepad starts at slot 3.
                    hardwareGamepadIndex++;
                    hardwareGamepadCount++;


                    if (isGamepadSupportWrite)
                    {
                        // The same include index goes to the gamepad writer and to both sub-device
                        // writers. The group Id is that index plus one, so the first group is Id
                        // 1.
                        var jsonHardwareGroup = new reWASDConfigJSON_3_0.HardwareGroup()
                        {
                            Id = hardwareGamepadIncludeIndex + 1,
                            Name = "gamepad"
                        };

                        configJsonDevicesHardwareGroupsList.Add(jsonHardwareGroup);

                        // Both sub-devices are written from the gamepad's own bindings collection.
                        // They use fixed Keyboard and Mouse families rather than a family taken
                        // from the sub-config.
                        if (isGamepadControllerBindingsKeyboardConsumerPresent)
                        {
                            if (!WritePeripheralBindingsToFile(hardwareGamepadIncludeIndex,
                                    hardwareGamepadIndex, isMouse: false, ref joystickScale,
                                    ControllerFamily.Keyboard,
                                    item.MainXBBindingCollection, shiftModificatorDictionary, createRadialMenuShift))
                            {
                                Tracer.TraceWrite(
                                    "reWASDconfigWrapperJSON_3.0_write: write keyboard (gamepad subconfig) failed",
                                    false);
                                return false;
                            }

                            hardwareGamepadIndex++;
                            hardwareSubKeyboardCount++;
                        }

                        if (isGamepadControllerMouseDirectionGroupsUnmapped)
                        {
                            if (!WritePeripheralBindingsToFile(hardwareGamepadIncludeIndex,
                                    hardwareGamepadIndex, isMouse: true, ref joystickScale,
                                    ControllerFamily.Mouse,
                                    item.MainXBBindingCollection, shiftModificatorDictionary, createRadialMenuShift))
                            {
                                Tracer.TraceWrite(
                                    "reWASDconfigWrapperJSON_3.0_write: write mouse (gamepad subconfig) failed",
                                    false);
                                return false;
                            }

                            hardwareGamepadIndex++;
                            hardwareSubMouseCount++;
                        }

                        // Advances only for gamepads that opened a group, so gamepads without
                        // sub-devices use no group ids.
                        hardwareGamepadIncludeIndex++;
                        hardwareGamepadGroupCount++;
                    }
                }
            }

            // Write gamepad mask devices
            if (!WriteMaskDevices(configData, 0, 0, ControllerFamily.Gamepad, ref hardwareGamepadCount))
            {
                Tracer.TraceWrite(
                    "reWASDconfigWrapperJSON_3.0_write: write gamepad mask devices failed",
                    false);
                return false;
            }

            // Uses whatever WriteMaskDevices left in hardwareGamepadCount through its ref
            // argument. Keyboards then start right after all gamepads, sub-devices and gamepad
            // mask devices. Example: 2 gamepads, 1 sub-keyboard and no sub-mice, with the count
            // raised by one, put the first keyboard at slot 4.
            byte HardwareGamepadAndSubGamepadCount =
                (byte)(hardwareGamepadCount + hardwareSubKeyboardCount + hardwareSubMouseCount);
            hardwareGamepadIndex = HardwareGamepadAndSubGamepadCount;
            // Write keyboards
            foreach (SubConfigData item in configData.GetSubConfigKeyboardList())
            {
                // Every keyboard sub-config gets its own group and one slot. The sub-config's own
                // ControllerFamily is passed to the writer.
                if (item?.MainXBBindingCollection != null)
                {
                    var jsonHardwareGroup = new reWASDConfigJSON_3_0.HardwareGroup()
                    {
                        Id = hardwareGamepadIncludeIndex + 1,
                        Name = "keyboard"
                    };
                    configJsonDevicesHardwareGroupsList.Add(jsonHardwareGroup);
                    if (!WritePeripheralBindingsToFile(hardwareGamepadIncludeIndex, hardwareGamepadIndex,
                            isMouse: false, ref joystickScale, item.ControllerFamily, item.MainXBBindingCollection,
                            shiftModificatorDictionary, createRadialMenuShift))
                    {
                        Tracer.TraceWrite(
                            "reWASDconfigWrapperJSON_3.0_write: write keyboard failed",
                            false);
                        return false;
                    }

                    hardwareGamepadIncludeIndex++;
                    hardwareGamepadIndex++;
                }
            }

            // The number of keyboards written, measured by how far the slot moved. Example: a
            // start of 4 and an end of 6 gives 2. WriteMaskDevices then gets the keyboard starting
            // slot and can change this count by ref.
            byte hardwareKeyboardCount =
                (byte)(hardwareGamepadIndex - HardwareGamepadAndSubGamepadCount);

            // Write keyboard mask devices
            if (!WriteMaskDevices(configData, 0, HardwareGamepadAndSubGamepadCount, ControllerFamily.Keyboard,
                    ref hardwareKeyboardCount))
            {
                Tracer.TraceWrite(
                    "reWASDconfigWrapperJSON_3.0_write: write keyboard mask devices failed",
                    false);
                return false;
            }

            // The group index is recomputed instead of carried on: keyboard count, including any
            // mask devices, plus the gamepad groups. Example: 2 gamepad groups and a keyboard
            // count of 3 give 5, so the first mouse group gets Id 6.
            hardwareGamepadIncludeIndex = (byte)(hardwareKeyboardCount + hardwareGamepadGroupCount);
            byte HardwareGamepadAndSubGamepadAndKeyboardCount =
                (byte)(hardwareGamepadCount + hardwareSubKeyboardCount + hardwareSubMouseCount + hardwareKeyboardCount);
            // Mice start right after all gamepads, sub-devices and keyboards, counting the mask
            // devices folded into the counts above.
            hardwareGamepadIndex = HardwareGamepadAndSubGamepadAndKeyboardCount;

            // Write mice
            foreach (SubConfigData item in configData.GetSubConfigMouseList())
            {
                // Same pattern as the keyboard loop, with isMouse set: one group and one slot for
                // each mouse sub-config that has a main collection.
                if (item?.MainXBBindingCollection != null)
                {
                    var jsonHardwareGroup = new reWASDConfigJSON_3_0.HardwareGroup()
                    {
                        Id = hardwareGamepadIncludeIndex + 1,
                        Name = "mouse"
                    };
                    configJsonDevicesHardwareGroupsList.Add(jsonHardwareGroup);
                    if (!WritePeripheralBindingsToFile(hardwareGamepadIncludeIndex, hardwareGamepadIndex,
                            isMouse: true, ref joystickScale, item.ControllerFamily, item.MainXBBindingCollection,
                            shiftModificatorDictionary, createRadialMenuShift))
                    {
                        Tracer.TraceWrite(
                            "reWASDconfigWrapperJSON_3.0_write: write mouse failed",
                            false);
                        return false;
                    }

                    hardwareGamepadIncludeIndex++;
                    hardwareGamepadIndex++;
                }
            }

            // Derived the same way as the keyboard count. Unlike the two earlier mask calls, this
            // one passes hardwareKeyboardCount as its second argument instead of 0.
            byte hardwareMouseCount =
                (byte)(hardwareGamepadIndex - HardwareGamepadAndSubGamepadAndKeyboardCount);

            // Write mouse mask devices
            if (!WriteMaskDevices(configData, hardwareKeyboardCount, HardwareGamepadAndSubGamepadAndKeyboardCount,
                    ControllerFamily.Mouse, ref hardwareMouseCount))
            {
                Tracer.TraceWrite(
                    "reWASDconfigWrapperJSON_3.0_write: write mouse mask devices failed",
                    false);
                return false;
            }

            // Masks are written only after every device section exists. They receive the keyboard
            // and mouse starting slots computed above.
            if (!WriteMasks(ref configJsonMaskList, configData, ref joystickScale, HardwareGamepadAndSubGamepadCount,
                    HardwareGamepadAndSubGamepadAndKeyboardCount))
            {
                Tracer.TraceWrite(
                    "reWASDconfigWrapperJSON_3.0_write: write masks failed",
                    false);
                return false;
            }

            WriteMasksBinding(configData, shiftModificatorDictionary );

            #endregion

            #region PostProcessing

            // Runs only when at least one device entry exists. For each kind it takes the Id of
            // the first matching entry with a positive Id: gamepad, standard keyboard, multimedia
            // keyboard and mouse. An Id of 0 means none was found, and shifts aimed at that kind
            // then get no trigger set.
            if (configJsonDevicesHardwareList.Count > 0)
            {
                long hardwareGamepadId = 0;
                if (configJsonDevicesHardwareList.Exists(x => x.Name.ToString() == "gamepad" && x.Id > 0))
                {
                    hardwareGamepadId = configJsonDevicesHardwareList.Find(x => x.Name.ToString() == "gamepad" && x.Id > 0).Id;
                }
                
                long hardwareKeyboardId = 0;
                if (configJsonDevicesHardwareList.Exists(x => x.Name.ToString() == "keyboard" && x.Type == reWASDConfigJSON_3_0.HardwareDeviceType.Standard && x.Id > 0))
                {
                    hardwareKeyboardId = configJsonDevicesHardwareList.Find(x =>
                            x.Name.ToString() == "keyboard" && x.Type == reWASDConfigJSON_3_0.HardwareDeviceType.Standard && x.Id > 0)
                        .Id;
                }
                
                long hardwareMultimediaId = 0;
                if (configJsonDevicesHardwareList.Exists(x => x.Name.ToString() == "keyboard" && x.Type == reWASDConfigJSON_3_0.HardwareDeviceType.Multimedia && x.Id > 0))
                {
                    hardwareMultimediaId = configJsonDevicesHardwareList.Find(x =>
                            x.Name.ToString() == "keyboard" && x.Type == reWASDConfigJSON_3_0.HardwareDeviceType.Multimedia && x.Id > 0)
                        .Id;
                }
                
                long hardwareMouseId = 0;
                if (configJsonDevicesHardwareList.Exists(x => x.Name.ToString() == "mouse" && x.Id > 0))
                {
                    hardwareMouseId = configJsonDevicesHardwareList.Find(x => x.Name.ToString() == "mouse" && x.Id > 0).Id;
                }

                List<ShiftModificator> shiftModificatorInserted = new List<ShiftModificator>();
                // A shift whose gamepad button or scan code matches one already handled hits
                // continue before the Add at the end. It gets no Set and is not recorded. A Set
                // replaces any earlier list on the entry, and a Toggle modificator forces Toggle
                // even over a RadialMenu type set earlier.
                foreach (KeyValuePair<int, ShiftModificator> shiftModificator in shiftModificatorDictionary.Where(x =>
                             x.Key > 0))
                {
                    // Shifts 1..19 were added in order at list indexes 0..18, so shift key k sits
                    // at index k - 1. Keys past the list count get no trigger set.
                    if (shiftModificator.Key <= configJsonShiftList.Count)
                    {
                        // Gamepad-button shifts point at the first gamepad. Mouse-button
                        // modificators are excluded here and reach a device only through the
                        // scan-code branch.
                        if (shiftModificator.Value.IsGamepad && !shiftModificator.Value.IsMouseButton)
                        {
                            if (hardwareGamepadId > 0)
                            {
                                if (shiftModificatorInserted.Exists(x =>
                                        x.IsGamepad && x.GamepadButton == shiftModificator.Value.GamepadButton))
                                {
                                    continue;
                                }

                                reWASDConfigJSON_3_0.Set shiftSet = new reWASDConfigJSON_3_0.Set()
                                {
                                    DeviceId = hardwareGamepadId,
                                    ButtonId = shiftModificator.Value.GetButtonId()
                                };
                                string gamepadButtonDescription =
                                    XBUtils.GetGamepadButtonDescription(shiftModificator.Value.GamepadButton);
                                if (!string.IsNullOrEmpty(gamepadButtonDescription))
                                {
                                    shiftSet.Description = gamepadButtonDescription;
                                }

                                configJsonShiftList[shiftModificator.Key - 1].ShiftShift.Set =
                                    new List<reWASDConfigJSON_3_0.Set>() { shiftSet };
                                if (shiftModificator.Value.IsToggle)
                                {
                                    configJsonShiftList[shiftModificator.Key - 1].ShiftShift.Type =
                                        reWASDConfigJSON_3_0.ShiftTypeJson.Toggle;
                                }
                            }
                        }

                        // The scan-code category decides the target device: the standard keyboard,
                        // the multimedia keyboard or the mouse. The three checks are separate ifs,
                        // so a key matching more than one category gets a new Set each time, and
                        // the last one stays.
                        if (shiftModificator.Value.IsKeyScanCode)
                        {
                            if (shiftModificatorInserted.Exists(x =>
                                    x.IsKeyScanCode && x.KeyScanCode == shiftModificator.Value.KeyScanCode))
                            {
                                continue;
                            }

                            if (shiftModificator.Value.KeyScanCode.IsCategoryKeyboardStandartOrSystem)
                            {
                                if (hardwareKeyboardId > 0)
                                {
                                    reWASDConfigJSON_3_0.Set shiftSet = new reWASDConfigJSON_3_0.Set()
                                    {
                                        DeviceId = hardwareKeyboardId,
                                        ButtonId = shiftModificator.Value.GetButtonId()
                                    };
                                    string desc = shiftModificator.Value.KeyScanCode.Description;
                                    if (!string.IsNullOrEmpty(desc))
                                    {
                                        shiftSet.Description = desc;
                                    }

                                    configJsonShiftList[shiftModificator.Key - 1].ShiftShift.Set =
                                        new List<reWASDConfigJSON_3_0.Set>() { shiftSet };
                                    if (shiftModificator.Value.IsToggle)
                                    {
                                        configJsonShiftList[shiftModificator.Key - 1].ShiftShift.Type =
                                            reWASDConfigJSON_3_0.ShiftTypeJson.Toggle;
                                    }
                                }
                            }

                            if (shiftModificator.Value.KeyScanCode.IsCategoryKeyboardConsumer)
                            {
                                if (hardwareMultimediaId > 0)
                                {
                                    reWASDConfigJSON_3_0.Set shiftSet = new reWASDConfigJSON_3_0.Set()
                                    {
                                        DeviceId = hardwareMultimediaId,
                                        ButtonId = shiftModificator.Value.GetButtonId()
                                    };
                                    string desc = shiftModificator.Value.KeyScanCode.Description;
                                    if (!string.IsNullOrEmpty(desc))
                                    {
                                        shiftSet.Description = desc;
                                    }

                                    configJsonShiftList[shiftModificator.Key - 1].ShiftShift.Set =
                                        new List<reWASDConfigJSON_3_0.Set>() { shiftSet };
                                    if (shiftModificator.Value.IsToggle)
                                    {
                                        configJsonShiftList[shiftModificator.Key - 1].ShiftShift.Type =
                                            reWASDConfigJSON_3_0.ShiftTypeJson.Toggle;
                                    }
                                }
                            }

                            if (shiftModificator.Value.KeyScanCode.IsCategoryMouseDigital)
                            {
                                if (hardwareMouseId > 0)
                                {
                                    long buttonId = shiftModificator.Value.GetButtonId();

                                    // Rebases the id so that 248 becomes 1 and 250 becomes 3. The
                                    // int cast is applied before the value goes back into the
                                    // long.
                                    buttonId = (int)(buttonId - 248 + 1);
                                    reWASDConfigJSON_3_0.Set shiftSet = new reWASDConfigJSON_3_0.Set()
                                    {
                                        DeviceId = hardwareMouseId, 
                                        ButtonId = buttonId
                                    };
                                    string desc = shiftModificator.Value.KeyScanCode.Description;
                                    if (!string.IsNullOrEmpty(desc))
                                    {
                                        shiftSet.Description = desc;
                                    }

                                    configJsonShiftList[shiftModificator.Key - 1].ShiftShift.Set =
                                        new List<reWASDConfigJSON_3_0.Set>() { shiftSet };
                                    if (shiftModificator.Value.IsToggle)
                                    {
                                        configJsonShiftList[shiftModificator.Key - 1].ShiftShift.Type =
                                            reWASDConfigJSON_3_0.ShiftTypeJson.Toggle;
                                    }
                                }
                            }
                        }

                        // Recorded only after processing, so duplicate checks compare only against
                        // keys handled earlier.
                        shiftModificatorInserted.Add(shiftModificator.Value);
                    }
                }

                shiftModificatorInserted.Clear();
            }
            #endregion

            #region RadialMenu
            // Narrower than createRadialMenuShift: it needs both the constant and a non-default
            // overlay menu. A jump-to-radial-menu alone, or a config that differs from its preset,
            // does not write the menu. A failure is traced and does not change the return value.
            if (Constants.CreateRadialMenuShift && (configData.OverlayMenu?.IsNonDefalut() ?? false))
            {
                if (!WriteRadialMenu(configData, ref joystickScale))
                {
                    Tracer.TraceWrite(
                        "reWASDconfigWrapperJSON_3.0_write: write RadialMenu failed",
                        false);
                }
            }
            #endregion

            // Holds the total device count, including mouse mask devices.
            byte HardwareGamepadAndSubGamepadAndKeyboardAndMouseCount =
                (byte)(HardwareGamepadAndSubGamepadAndKeyboardCount + hardwareMouseCount);
            // Distinct positive shift ids are gathered into a separate list first. Entries can
            // then be removed from configJsonShiftList during the next loop without modifying a
            // collection that is being enumerated.
            var luaCmdListFile = new List<int>();
            foreach (reWASDConfigJSON_3_0.Shift shift in configJsonShiftList.Where(x => x.ShiftShift?.Id > 0))
            {
                if (!luaCmdListFile.Exists(x => x == (int)shift.ShiftShift.Id))
                {
                    luaCmdListFile.Add((int)shift.ShiftShift.Id);
                }
            }

            foreach (int item in luaCmdListFile)
            {
                int shiftIndex = item;
                reWASDConfigJSON_3_0.Shift jsonShift = configJsonShiftList.Find(x => x.ShiftShift.Id == shiftIndex);
                // Shifts with unheritable masks are always kept. Any other shift counts as used
                // when it has a description, a mapping conditioned on it, or a section on any
                // device, or when it is a RadialMenu shift with a non-default overlay menu. An
                // unused shift is removed only if it also has no trigger Set.
                if (!(jsonShift.ShiftShift?.UnheritableMasks?.Count > 0))
                {
                    bool hasLuaContent = !string.IsNullOrEmpty(jsonShift.ShiftShift?.Description);
                    List<reWASDConfigJSON_3_0.Mapping> configJsonMappingList = JsonGetMappingList(ref configJson, false);
                    if (configJsonMappingList?.Exists(x =>
                            x.Condition?.ShiftId == shiftIndex) ?? false)
                    {
                        hasLuaContent = true;
                    }

                    // A shift counts as used when any device up to the total device count has its
                    // own section for it.
                    for (int gamepadIndex = 0;
                         gamepadIndex < HardwareGamepadAndSubGamepadAndKeyboardAndMouseCount;
                         gamepadIndex++)
                    {
                        reWASDConfigJSON_3_0.HardwareDevice hardwareGamepadItem =
                            JsonGetDeviceHardware(gamepadIndex, ref configJsonDevicesHardwareList);
                        if (hardwareGamepadItem != null &&
                            JsonGetDeviceHardwareShift(ref hardwareGamepadItem, shiftIndex, false) != null)
                        {
                            hasLuaContent = true;
                        }
                    }

                    if (jsonShift.ShiftShift?.Type == reWASDConfigJSON_3_0.ShiftTypeJson.RadialMenu)
                    {
                        if (configData.OverlayMenu?.IsNonDefalut() ?? false)
                        {
                            hasLuaContent = true;
                        }
                    }

                    if (!hasLuaContent)
                    {
                        if (jsonShift.ShiftShift?.Set == null)
                        {
                            configJsonShiftList.Remove(jsonShift);
                        }
                    }
                }
            }

            // Empty collections are replaced with null. Masks, Mappings and UserCommands are
            // tested on the root object, while Shifts is tested through the local list obtained at
            // the start.
            if (configJsonShiftList.Count == 0)
            {
                configJson.Shifts = null;
            }

            if (configJson.Masks != null && configJson.Masks.Count == 0)
            {
                configJson.Masks = null;
            }

            if (configJson.Mappings != null && configJson.Mappings.Count == 0)
            {
                configJson.Mappings = null;
            }

            if (configJson.UserCommands != null && configJson.UserCommands.Count == 0)
            {
                configJson.UserCommands = null;
            }

            // A group is removed when no hardware device has its Id as GroupId, or when there are
            // no devices at all. Ids are collected first and removed afterwards, so the list is
            // not modified while it is enumerated. Example: groups 1, 2 and 3 with devices only in
            // groups 1 and 3 leave groups 1 and 3.
            if (configJsonDevicesHardwareGroupsList.Count > 0)
            {
                List<long> removeGroupItems = new List<long>();
                foreach (reWASDConfigJSON_3_0.HardwareGroup hardwareGroup in configJsonDevicesHardwareGroupsList)
                {
                    long groupItemId = hardwareGroup.Id;
                    if (configJsonDevicesHardwareList.Count > 0)
                    {
                        if (!configJsonDevicesHardwareList.Exists(x => x.GroupId == groupItemId))
                        {
                            removeGroupItems.Add(groupItemId);
                        }
                    }
                    else
                    {
                        removeGroupItems.Add(groupItemId);
                    }
                }

                if (removeGroupItems.Count > 0)
                {
                    foreach (long removeGroupItem in removeGroupItems)
                    {
                        if (configJsonDevicesHardwareGroupsList.Exists(x => x.Id == removeGroupItem))
                        {
                            configJsonDevicesHardwareGroupsList.Remove(
                                configJsonDevicesHardwareGroupsList.Find(x => x.Id == removeGroupItem));
                        }
                    }
                }
            }

            if (configJsonDevicesHardwareGroupsList.Count == 0)
            {
                configJsonDevices.Groups = null;
            }

            List<reWASDConfigJSON_3_0.Mapping> jsonMappings = JsonGetMappingList(ref configJson, false);
            // ToList takes a copy, so entries can be removed inside the loop. A gamepad entry is
            // dropped only when no mask Set, shift Set or mapping hardware condition uses its Id,
            // and it has no Default, Keyboard or Mouse section, ConvertToVirtual is null or false,
            // GroupId is null, and no shift trigger has an AdaptiveDescription other than empty or
            // "None".
            foreach (reWASDConfigJSON_3_0.HardwareDevice jsonHardwareGamepad in configJsonDevicesHardwareList.Where(x => x.Name.ToString() == "gamepad").ToList())
            {
                if (!(configJsonMaskList != null && configJsonMaskList.Any(ml => ml.MaskMask.Set != null && ml.MaskMask.Set.Exists(mms => mms.DeviceId == jsonHardwareGamepad.Id))))
                {
                    if (!(configJson.Shifts != null && configJson.Shifts.Any(sh => sh.ShiftShift.Set != null && sh.ShiftShift.Set.Exists(sss => sss.DeviceId == jsonHardwareGamepad.Id))))
                    {
                        if (!(jsonMappings != null && jsonMappings.Any(ml => ml.Condition.Hardware != null && ml.Condition.Hardware.DeviceId == jsonHardwareGamepad.Id)))
                        {
                            if (jsonHardwareGamepad.Default == null &&
                                jsonHardwareGamepad.Keyboard == null && jsonHardwareGamepad.Mouse == null)
                            {
                                if (jsonHardwareGamepad.ConvertToVirtual == null ||
                                    jsonHardwareGamepad.ConvertToVirtual != null &&
                                    jsonHardwareGamepad.ConvertToVirtual == false)
                                {
                                    if (jsonHardwareGamepad.GroupId == null)
                                    {
                                        if (!(jsonHardwareGamepad.Shifts != null &&
                                              jsonHardwareGamepad.Shifts.Any(hardwareDeviceShift =>
                                                  hardwareDeviceShift.Triggers != null &&
                                                  hardwareDeviceShift.Triggers.Any(
                                                      hardwareDeviceShiftTrigger =>
                                                          hardwareDeviceShiftTrigger.AdaptiveDescription != null &&
                                                          !string.IsNullOrEmpty(
                                                              hardwareDeviceShiftTrigger.AdaptiveDescription) &&
                                                          hardwareDeviceShiftTrigger.AdaptiveDescription != "None"))))
                                        {
                                            configJsonDevicesHardwareList.Remove(jsonHardwareGamepad);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Serialization happens only after all pruning. If the save fails, its exception is
            // traced when present, and false is returned either way.
            string jsonResult = reWASDConfigJSON_3_0.Serialize.ToJson(configJson);
            if (SaveToFile(fileName, jsonResult, out exception))
            {
                return true;
            }

            if (exception != null)
            {
                Tracer.TraceException(exception, nameof(WriteBindingsToFile));
            }

            return false;
        }
    }
}
