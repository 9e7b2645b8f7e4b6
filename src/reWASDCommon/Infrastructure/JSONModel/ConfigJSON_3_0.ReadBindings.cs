/*
 * Turns a parsed 3.0 profile into the in-memory ConfigData: layers, shift modifiers, per-device
 * settings and bindings, masks and the radial menu. ReadBindingsFromFile loads the file. If the
 * load fails, it moves the broken file aside, writes a bundled default profile in its place,
 * reloads that, and then calls ReadBindingsInternal. ReadBindingsInternal first sizes the layer
 * list and collects shift-modifier assignments into one shared collection. It then walks gamepad
 * devices (with their grouped peripherals), keyboard groups and mouse groups, and passes that
 * collection to every binding reader and to ConvertShiftModifier, so the shift pass must finish
 * before the device loops. ReadStickZoneAndDirectionSingleActivator is a helper that turns one
 * JSON mapping into the Single activator of one button.
 */
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.RadialMenu.Utils;
using reWASDCommon.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Infrastructure.JSONModel
{
    /// <summary>
    /// JSON wrapper from 3.0 app version
    /// </summary>
    public partial class ConfigJSON_3_0
    {
        #region ReadMasksAndBindings

        /// <summary>
        /// Builds the Single activator for one button from one JSON mapping. ReadSingleActivator
        /// fills the macro, mapping, layer-jump, turbo, toggle and description outputs. A new
        /// activator replaces the old one only when there is a mapping or a valid macro. The
        /// description, if non-empty, is written to the Single entry either way. The reset flags
        /// let a caller drop turbo or toggle that the JSON asked for.
        /// </summary>
        private void ReadStickZoneAndDirectionSingleActivator(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, ref BaseXBBindingCollection bindings, reWASDConfigJSON_3_0.Mapping mapping, GamepadButton button,
            GamepadButtonDescription curButtonDescription, string mappingDescription, bool resetTurboFlag = false, bool resetToggleFlag = false)
        {
            // The locals start empty or false, so anything ReadSingleActivator leaves unset reads
            // as "nothing to bind".
            BaseRewasdMapping mapping_offset = null;
            MacroSequence macroBindingOffset = null;
            reWASDConfigJSON_3_0.JumpToLayer jumpToLayer = null;
            bool isTurbo = false;
            bool isToggle = false;

            // All outputs come back through ref parameters, including mappingDescription, which
            // may be replaced by the mapping's own text.
            ReadSingleActivator(ref rewasdJson, mapping, button, ref macroBindingOffset, ref mapping_offset, ref jumpToLayer, ref isTurbo, ref isToggle, ref mappingDescription);

            // Key fixing runs before IsMacroSequenceValid below, so validity is judged on the
            // fixed sequence.
            macroBindingOffset?.FixMacroSequenceKeys();

            // Applied after reading, so a caller's reset wins over whatever the JSON held.
            if (resetTurboFlag)
            {
                isTurbo = false;
            }

            if (resetToggleFlag)
            {
                isToggle = false;
            }

            // With no mapping and a null or invalid macro, the existing binding is left as it was;
            // only the description step at the end can still touch it.
            if (mapping_offset != null
                || (macroBindingOffset != null && macroBindingOffset.IsMacroSequenceValid()))
            {
                // The indexer result is a reference to the button's binding inside the collection,
                // so the changes below land in the collection.
                XBBinding bind = bindings[button];
                bind.ActivatorXBBindingDictionary[ActivatorType.Single] =
                    new ActivatorXBBinding(curButtonDescription.Button, ActivatorType.Single, macroBindingOffset, mapping_offset, mappingDescription);
                // Only a plain remap with an empty but non-null macro becomes HoldUntilRelease. If
                // the macro is null, ?.Any() yields null and null == false is false, so this step
                // is skipped.
                if (mapping_offset != null
                    && macroBindingOffset?.Any() == false)
                {
                    bind.ActivatorXBBindingDictionary[ActivatorType.Single]
                        .MacroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                }

                // Local and compiler flags are set to the same values, so both views agree right
                // after loading.
                bind.SingleActivator.SetIsTurboLocal(isTurbo);
                bind.SingleActivator.SetIsToggleLocal(isToggle);
                bind.SingleActivator.turboFlagForCompiler = isTurbo;
                bind.SingleActivator.toggleFlagForCompiler = isToggle;
                // Turbo or toggle forces a single run with no gap. For example, a macro stored
                // with RepeatCount 3 and RepeatInterval 50 ends up as 1 and 0 here.
                if ((isTurbo | isToggle) == true)
                {
                    if (isTurbo
                    && macroBindingOffset != null)
                    {
                        // The turbo delay comes only from the macro; a turbo remap with no macro
                        // keeps the activator's current TurboDelay.
                        bind.SingleActivator.TurboDelay = (uint)macroBindingOffset.TurboDelay;
                    }
                    bind.SingleActivator.MacroSequence.RepeatCount = 1;
                    bind.SingleActivator.MacroSequence.RepeatInterval = 0;
                }
            }

            // Runs whether or not a new activator was created above, so a description can be
            // attached to an existing Single entry.
            if (!string.IsNullOrEmpty(mappingDescription))
            {
                bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single].Description = mappingDescription;
            }
        }

        /// <summary>
        /// Fills configData from an already parsed profile and returns hasErrors, the OR of every
        /// helper reader's result. The early returns for a missing sub-config or collection return
        /// false and leave configData partly filled. With loadOnlyMetadata, settings, layers and
        /// shift modifiers are still read, but all binding and mask readers are skipped. fileName
        /// is used only for the shift backup copy.
        /// </summary>
        private bool ReadBindingsInternal(reWASDConfigJSON_3_0.RewasdJson rewasdJson, ConfigData configData, bool loadOnlyMetadata, JsonInfo jsonInfo = null, string fileName = "", bool readRadialMenuPreset = true)
        {
            // Stays false unless some reader returns true; each result is OR-ed in, so one failing
            // reader is enough to mark the whole read.
            bool hasErrors = false;

            // Starts from defaults. The shift pass below writes only the layers whose JSON
            // assignment passes every check; all other layers keep these defaults.
            ShiftModificatorDictionary shiftModificatorsCollection = CreateDefaultShiftModificatorsCollection();

            if (jsonInfo != null)
            {
                // The ?. guards make a null list count as empty, so the flag stays false rather
                // than throwing.
                if (rewasdJson.Masks?.Count > 0)
                {
                    jsonInfo.IsMaskExist = true;
                }

                if (rewasdJson.Mappings?.Count > 0)
                {
                    jsonInfo.IsMappingExist = true;
                }

                if (rewasdJson.UserCommands?.Count > 0)
                {
                    jsonInfo.IsUserCommandExist = true;
                }
            }


            bool isRadialMenu = false;
            int radialMenuShiftId = -1;

            // add default shift to shift collection
            if (rewasdJson.Shifts?.Count > 0)
            {
                // The radial menu is detected by shift type, not by id; only the first such
                // shift's id is kept below.
                isRadialMenu = rewasdJson.Shifts.Exists(x => x.ShiftShift != null && x.ShiftShift.Type == reWASDConfigJSON_3_0.ShiftTypeJson.RadialMenu);
                if (isRadialMenu)
                {
                    // The cast assumes the id fits in an int; it is later compared with > 0 before
                    // the radial menu is read.
                    radialMenuShiftId = (int)rewasdJson.Shifts.First(x => x.ShiftShift != null && x.ShiftShift.Type == reWASDConfigJSON_3_0.ShiftTypeJson.RadialMenu).ShiftShift.Id;
                }

                // Becomes the largest positive shift id plus one. For example, ids 2 and 5 give 5
                // and then 6. If no shift has a positive id, it stays 1 and becomes 2.
                int countShifts = 1;
                foreach (reWASDConfigJSON_3_0.Shift shift in rewasdJson.Shifts.Where(x => x.ShiftShift?.Id > 0))
                {
                    // Only larger ids raise the count, so the order of shifts in the JSON does not
                    // matter.
                    if (shift.ShiftShift.Id > 0 && countShifts < shift.ShiftShift.Id)
                    {
                        countShifts = (int)shift.ShiftShift.Id;
                    }
                }
                countShifts++;

                if (Constants.CreateRadialMenuShift)
                {
                    // When the profile has no radial shift, one extra layer is added. With a
                    // largest id of 3, that gives 5 layers instead of 4; with a radial shift it
                    // stays 4.
                    configData.SetLayersCount(isRadialMenu ? countShifts : countShifts + 1);
                    // force overlay shift type for radial (created only for back compatibility - from 6.5.39 shift type comes from prof)
                    foreach (SubConfigData subConfigData in configData)
                    {
                        if (subConfigData?.MainXBBindingCollection?.ShiftXBBindingCollections?.Count > 0)
                        {
                            // The last shift collection of each sub-config is the one forced to
                            // Overlay; this runs after SetLayersCount so it sees the final count.
                            int overlayShiftId = subConfigData.MainXBBindingCollection.ShiftXBBindingCollections.Count;
                            subConfigData.MainXBBindingCollection.ShiftXBBindingCollections[overlayShiftId - 1].ShiftType = ShiftType.Overlay;
                        }
                    }
                }
                else
                {
                    configData.SetLayersCount(countShifts);
                }
            }

            // Device settings, shift assignments and bindings are all read only when the devices
            // section exists; without it, only the layer count and the radial menu step apply.
            reWASDConfigJSON_3_0.Devices devicesGeneric = JsonGetDevices(ref rewasdJson, false);
            if (devicesGeneric != null)
            {
                //read devices settings
                ReadVirtualDeviceSettings(ref rewasdJson, configData);
                ReadLEDSettings(ref rewasdJson, configData);
                // Both lists may be null. A null device list behaves like an empty one, and a null
                // group list takes the "no groups" branch further down.
                List<reWASDConfigJSON_3_0.HardwareDevice> devices = JsonGetDevicesHardwareList(ref rewasdJson, false);
                List<reWASDConfigJSON_3_0.HardwareGroup> groups = JsonGetGroupsHardwareList(ref rewasdJson, false);
                if (devices?.Count > 0)
                {
                    //read shift extended description + read shift assignment to buttons and modifiers
                    List<reWASDConfigJSON_3_0.Shift> jsonShifts = JsonGetShiftList(ref rewasdJson, true);
                    if (jsonShifts?.Count > 0)
                    {
                        //read extended shifts description

                        foreach (reWASDConfigJSON_3_0.Shift jsonShift in
                            jsonShifts.Where(x => x.ShiftShift != null && x.ShiftShift.Id > 0 && x.ShiftShift.Id <= 19))
                        {
                            // The filter admits only shift ids 1 to 19, so shifts outside that
                            // range get neither a description nor a modifier.
                            reWASDConfigJSON_3_0.ShiftShift itemShift = jsonShift.ShiftShift;
                            int layer = (int)itemShift.Id;

                            // Descriptions go only to the layers of the first gamepad sub-config.
                            // When that gamepad or layer is missing, the text is dropped.
                            if (!string.IsNullOrEmpty(itemShift.Description))
                            {
                                ShiftXBBindingCollection shiftCollection = configData.FindSubConfigGamepad(0, true)?
                                    .MainXBBindingCollection?
                                    .GetShiftXBBindingCollections(layer);
                                if (shiftCollection != null)
                                {
                                    shiftCollection.Description = itemShift.Description;
                                }
                            }

                            //read shifts assignment (WE HAVE ONLY ONE SHIFT BUTTON E.G. ALL SHIFT BUTTONS ARE COMMON!)
                            if (itemShift.Set?.Count == 1) //we have one additional modifier
                            {
                                // A shift is read only when its Set has exactly one entry; empty
                                // sets and multi-button combinations leave that layer's modifier
                                // unset.
                                long deviceId = itemShift.Set[0].DeviceId;
                                reWASDConfigJSON_3_0.HardwareDevice itemDevice = devices.Find(b => b.Id == deviceId);
                                if (itemDevice != null)
                                {
                                    // The device is recognised by comparing its name text with the
                                    // enum name, so a device name of any other form matches none
                                    // of the three branches.
                                    if (itemDevice.Name.ToString() == reWASDConfigJSON_3_0.DeviceNameVariants.gamepad.ToString())
                                    {
                                        GamepadButtonDescription gamepadButtonDescriptions = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, item => item.Button == (GamepadButton)itemShift.Set[0].ButtonId);
                                        // The JSON button id is cast straight to GamepadButton and
                                        // looked up in the description table; only buttons that
                                        // pass IsShiftModifierable are stored.
                                        if (gamepadButtonDescriptions.Button.IsShiftModifierable())
                                        {
                                            shiftModificatorsCollection[layer].GamepadButton = gamepadButtonDescriptions.Button;
                                            if (itemShift.Type == reWASDConfigJSON_3_0.ShiftTypeJson.Toggle)
                                            {
                                                shiftModificatorsCollection[layer].IsToggle = true;
                                            }
                                        }
                                    }

                                    // The bounds check keeps the table index inside
                                    // SCAN_CODE_TABLE; a larger key id leaves the layer without a
                                    // keyboard modifier.
                                    if (itemDevice.Name.ToString() == reWASDConfigJSON_3_0.DeviceNameVariants.keyboard.ToString()
                                        && itemShift.Set[0].ButtonId <= KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1)
                                    {
                                        KeyScanCodeV2 keyModifierFromShift = KeyScanCodeV2.SCAN_CODE_TABLE[itemShift.Set[0].ButtonId];
                                        if (keyModifierFromShift.IsShiftModifierable())
                                        {
                                            shiftModificatorsCollection[layer].KeyScanCode = keyModifierFromShift;
                                            if (itemShift.Type == reWASDConfigJSON_3_0.ShiftTypeJson.Toggle)
                                            {
                                                shiftModificatorsCollection[layer].IsToggle = true;
                                            }
                                        }
                                    }

                                    if (itemDevice.Name.ToString() == reWASDConfigJSON_3_0.DeviceNameVariants.mouse.ToString())
                                    {
                                        // Mouse button ids are mapped into the scan-code table at
                                        // an offset of 247. For example, ButtonId 1 gives index
                                        // 248 and ButtonId 3 gives 250, as long as the index stays
                                        // within the table.
                                        long validMouseModifierId = (int)(itemShift.Set[0].ButtonId + 248 - 1);
                                        if (validMouseModifierId <= KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1)
                                        {
                                            KeyScanCodeV2 mouseModifier = KeyScanCodeV2.SCAN_CODE_TABLE[(int)validMouseModifierId];
                                            if (mouseModifier.IsShiftModifierable())
                                            {
                                                shiftModificatorsCollection[layer].KeyScanCode = mouseModifier;
                                                if (itemShift.Type == reWASDConfigJSON_3_0.ShiftTypeJson.Toggle)
                                                {
                                                    shiftModificatorsCollection[layer].IsToggle = true;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }

                    // The backup is written next to the profile with ".bak" appended, for example
                    // "Game.rewasd" becomes "Game.rewasd.bak".
                    string bakFile = fileName + ".bak";
                    //WARNING: copy .rewasd to .bak if any shift modifier is set in config
                    if (!string.IsNullOrEmpty(fileName) && fileName != "LizardMode.rewasd" && fileName != "SteamDeckLizardMode.rewasd"
                        && fileName != "Default.rewasd"
                        && shiftModificatorsCollection.Any(x => x.Value?.IsSet == true))
                    {
                        // A copy is made only when a file name was given, the name is not one of
                        // the three listed profiles, and at least one layer got a modifier above.
                        // Any I/O error is only traced and never stops the read.
                        try
                        {
                            if (System.IO.File.Exists(bakFile))
                            {
                                // File.Copy without the overwrite flag throws when the target
                                // exists, so any old backup is removed first.
                                System.IO.File.Delete(bakFile);
                            }

                            System.IO.File.Copy(fileName, bakFile);
                            // Clears attributes carried over from the source, such as read-only,
                            // so the backup can be deleted on the next read.
                            System.IO.File.SetAttributes(bakFile, System.IO.FileAttributes.Normal);
                        }
                        catch (Exception ex)
                        {
                            if (Tracer.IsTextFileTraceEnabled)
                                Tracer.TraceException(ex);
                        }
                    }

                    // Counts sub-configs in the order gamepads are met; it is independent of the
                    // JSON device ids, which may have gaps.
                    byte gamepadIndex = 0;

                    //read gamepad + mapping
                    foreach (reWASDConfigJSON_3_0.HardwareDevice itemDevice in devices.Where(x => x.Name?.ToString() == reWASDConfigJSON_3_0.DeviceNameVariants.gamepad.ToString() && x.Id > 0))
                    {
                        // Device ids in the JSON are 1-based: Id - 1 is the slot passed to the
                        // readers, while gamepadIndex picks the sub-config.
                        SubConfigData subConfigDataGamepad = configData.FindSubConfigGamepad(gamepadIndex, true);
                        if (subConfigDataGamepad == null)
                        {
                            // Ends the whole read with false; sub-configs filled before this point
                            // stay filled.
                            Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Gamepad wrapper is NULL.");
                            return false; //error happened
                        }

                        MainXBBindingCollection gamepad = subConfigDataGamepad.MainXBBindingCollection;

                        if (gamepad == null)
                        {
                            Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Gamepad collection return NULL bindings.");
                            return false; //error happened
                        }

                        //read gamepad settings
                        ReadSettings((byte)(itemDevice.Id - 1), ref rewasdJson, gamepad);

                        if (!loadOnlyMetadata)
                        {
                            // Receives the shared shift modifiers, so these must be fully
                            // collected before this call.
                            bool result2 = ReadGamepadBindingsFromFile(ref rewasdJson, (byte)(itemDevice.Id - 1), gamepad, shiftModificatorsCollection);
                            hasErrors |= result2;
                        }

                        // Conversion runs once per gamepad, after its bindings are read, and
                        // applies to the gamepad family only.
                        ConvertShiftModifier(shiftModificatorsCollection, subConfigDataGamepad.MainXBBindingCollection,
                            ControllerFamily.Gamepad);

                        // Incremented before the peripherals are read, since those write into this
                        // gamepad's collection and do not use the index.
                        gamepadIndex++;
                        //read peripherals for gamepad
                        if (groups != null && itemDevice.GroupId != null
                            && itemDevice.GroupId > 0
                            && groups.Exists(x => x.Name == reWASDConfigJSON_3_0.GroupNameVariants.gamepad.ToString() && x.Id == itemDevice.GroupId))
                        {
                            // A keyboard counts as this gamepad's peripheral only if it is of
                            // Multimedia type and shares the gamepad's group, which must be a
                            // gamepad group with a positive id.
                            if (devices.Exists(x => x.Name.ToString() == reWASDConfigJSON_3_0.DeviceNameVariants.keyboard.ToString()
                                    && x.Type == reWASDConfigJSON_3_0.HardwareDeviceType.Multimedia
                                    && x.GroupId == itemDevice.GroupId))
                            {
                                reWASDConfigJSON_3_0.HardwareDevice keyboardDevice = devices.Find(x => x.Name.ToString() == reWASDConfigJSON_3_0.DeviceNameVariants.keyboard.ToString()
                                    && x.Type == reWASDConfigJSON_3_0.HardwareDeviceType.Multimedia
                                    && x.GroupId == itemDevice.GroupId);

                                //read peripheral keyboard settings/bindings
                                if (!loadOnlyMetadata)
                                {
                                    // The group id and device slot are cast to byte; the false
                                    // flag marks the device as a keyboard.
                                    bool result2 = ReadPeripheralBindingsFromFile(ref rewasdJson, (byte)(itemDevice.GroupId), (byte)(keyboardDevice.Id - 1), false, gamepad, shiftModificatorsCollection);
                                    hasErrors |= result2;
                                }

                                // Keyboard modifiers are converted into the gamepad's own
                                // collection, because that is where the peripheral bindings were
                                // written.
                                ConvertShiftModifier(shiftModificatorsCollection, subConfigDataGamepad.MainXBBindingCollection,
                                    ControllerFamily.Keyboard);
                            }

                            // A mouse needs only the same group; Find takes the first match when
                            // several qualify.
                            if (devices.Exists(x => x.Name.ToString() == reWASDConfigJSON_3_0.DeviceNameVariants.mouse.ToString()
                                && x.GroupId == itemDevice.GroupId))
                            {
                                reWASDConfigJSON_3_0.HardwareDevice mouseDevice = devices.Find(x => x.Name.ToString() == reWASDConfigJSON_3_0.DeviceNameVariants.mouse.ToString()
                                    && x.GroupId == itemDevice.GroupId);

                                //read peripheral mouse settings/bindings
                                if (!loadOnlyMetadata)
                                {
                                    // The true flag marks the device as a mouse; its bindings go
                                    // into the gamepad's collection as well.
                                    bool result2 = ReadPeripheralBindingsFromFile(ref rewasdJson, (byte)(itemDevice.GroupId), (byte)(mouseDevice.Id - 1), true, gamepad, shiftModificatorsCollection);
                                    hasErrors |= result2;
                                }
                            }
                        }
                    }

                    if (groups != null)
                    {
                        // read keyboard + mapping
                        byte keyboardIndex = 0;
                        // Each keyboard group with a positive id maps to one keyboard sub-config,
                        // in the order the groups appear.
                        foreach (reWASDConfigJSON_3_0.HardwareGroup jsonKeyboardGroupsHardware in groups
                            .Where(x => x.Name == reWASDConfigJSON_3_0.GroupNameVariants.keyboard.ToString() && x.Id > 0))
                        {
                            List<reWASDConfigJSON_3_0.HardwareDevice> keyboardDevices = devices
                                .Where(b => b.GroupId == jsonKeyboardGroupsHardware.Id).ToList();

                            // Groups with no devices are skipped and do not consume a keyboard
                            // index.
                            if (keyboardDevices.Count > 0)
                            {
                                SubConfigData subConfigDataKeyboard = configData.FindSubConfigKeyboard(keyboardIndex, true);
                                if (subConfigDataKeyboard == null)
                                {
                                    Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Keyboard wrapper is NULL.");
                                    return false; //error happened
                                }

                                MainXBBindingCollection keyboard = subConfigDataKeyboard.MainXBBindingCollection;

                                if (keyboard == null)
                                {
                                    Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Keyboard collection return NULL bindings.");
                                    return false; //error happened
                                }

                                // Every device in the group is read into the same collection, one
                                // after another, each with its own 1-based slot converted to
                                // 0-based.
                                foreach (reWASDConfigJSON_3_0.HardwareDevice itemDevice in keyboardDevices)
                                {
                                    ReadSettings((byte)(itemDevice.Id - 1), ref rewasdJson, keyboard);

                                    if (!loadOnlyMetadata)
                                    {
                                        bool result2 = ReadPeripheralBindingsFromFile(ref rewasdJson, (byte)(jsonKeyboardGroupsHardware.Id), (byte)(itemDevice.Id - 1), false, keyboard, shiftModificatorsCollection);
                                        hasErrors |= result2;
                                    }
                                }
                                // Conversion for a keyboard group runs once, after all of its
                                // devices are read.
                                keyboardIndex++;
                                ConvertShiftModifier(shiftModificatorsCollection, subConfigDataKeyboard.MainXBBindingCollection,
                                    ControllerFamily.Keyboard);
                            }
                        }

                        //support of keyboard independent mode. we have only 1 device always
                        if (keyboardIndex == 0)
                        {
                            // When no keyboard group had devices, keyboard sub-config 0 (looked up
                            // with false) takes the gamepad's virtual settings, if both exist.
                            SubConfigData gamepad0 = configData.FindSubConfigGamepad(0, false);
                            if (gamepad0?.MainXBBindingCollection != null)
                            {
                                SubConfigData keyboard0 = configData.FindSubConfigKeyboard(0, false);
                                if (keyboard0?.MainXBBindingCollection != null)
                                {
                                    XBUtils.CopyVirtualSettings(gamepad0.MainXBBindingCollection, keyboard0.MainXBBindingCollection);
                                }
                            }
                        }

                        // read mouse + mapping
                        byte mouseIndex = 0;
                        // Same pattern as the keyboard groups, counted with its own mouseIndex.
                        foreach (reWASDConfigJSON_3_0.HardwareGroup jsonMouseGroupsHardware in groups
                            .Where(x => x.Name == reWASDConfigJSON_3_0.GroupNameVariants.mouse.ToString() && x.Id > 0))
                        {
                            List<reWASDConfigJSON_3_0.HardwareDevice> mouseDevices = devices
                                .Where(b => b.GroupId == jsonMouseGroupsHardware.Id).ToList();

                            // Empty mouse groups are skipped and leave mouseIndex unchanged.
                            if (mouseDevices.Count > 0)
                            {
                                SubConfigData subConfigDataMouse = configData.FindSubConfigMouse(mouseIndex, true);
                                if (subConfigDataMouse == null)
                                {
                                    Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Mouse wrapper is NULL.");
                                    return false; //error happened
                                }

                                MainXBBindingCollection mouse = subConfigDataMouse.MainXBBindingCollection;

                                if (mouse == null)
                                {
                                    Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error. Mouse collection return NULL bindings.");
                                    return false; //error happened
                                }

                                foreach (reWASDConfigJSON_3_0.HardwareDevice itemDevice in mouseDevices)
                                {
                                    // Each mouse device gets its settings read into the shared
                                    // mouse collection of its group.
                                    ReadSettings((byte)(itemDevice.Id - 1), ref rewasdJson, mouse);

                                    if (!loadOnlyMetadata)
                                    {
                                        bool result2 = ReadPeripheralBindingsFromFile(ref rewasdJson, (byte)(jsonMouseGroupsHardware.Id), (byte)(itemDevice.Id - 1), true, mouse, shiftModificatorsCollection);
                                        hasErrors |= result2;
                                    }
                                }

                                mouseIndex++;
                                // Runs once per mouse group, after all devices in the group are
                                // read.
                                ConvertShiftModifier(shiftModificatorsCollection, subConfigDataMouse.MainXBBindingCollection,
                                    ControllerFamily.Mouse);
                            }
                        }

                        //support of mouse independent mode. we have only 1 device always
                        if (mouseIndex == 0)
                        {
                            // When no mouse group had devices, mouse sub-config 0 takes the
                            // gamepad's virtual settings, if both exist.
                            SubConfigData gamepad0 = configData.FindSubConfigGamepad(0, false);
                            if (gamepad0?.MainXBBindingCollection != null)
                            {
                                SubConfigData mouse0 = configData.FindSubConfigMouse(0, false);
                                if (mouse0?.MainXBBindingCollection != null)
                                {
                                    XBUtils.CopyVirtualSettings(gamepad0.MainXBBindingCollection, mouse0.MainXBBindingCollection);
                                }
                            }
                        }
                    }
                    else
                    {
                        //no groups: copy virtual settings to keyboard and mouse
                        SubConfigData gamepad0 = configData.FindSubConfigGamepad(0, false);
                        // Without a group list, keyboard 0 and mouse 0 both get the gamepad's
                        // virtual settings; nothing is read for them from the JSON.
                        if (gamepad0?.MainXBBindingCollection != null)
                        {
                            SubConfigData keyboard0 = configData.FindSubConfigKeyboard(0, false);
                            if (keyboard0?.MainXBBindingCollection != null)
                            {
                                XBUtils.CopyVirtualSettings(gamepad0.MainXBBindingCollection, keyboard0.MainXBBindingCollection);
                            }

                            SubConfigData mouse0 = configData.FindSubConfigMouse(0, false);
                            if (mouse0?.MainXBBindingCollection != null)
                            {
                                XBUtils.CopyVirtualSettings(gamepad0.MainXBBindingCollection, mouse0.MainXBBindingCollection);
                            }
                        }
                    }

                    if (!loadOnlyMetadata)
                    {
                        // Masks are read once for the whole configData, after every device loop,
                        // and only when bindings are being loaded.
                        bool result2 = ReadMasksBindingsFromFile(ref rewasdJson, configData);
                        hasErrors |= result2;
                    }
                }
                else // no hardware devices
                {
                    // With a devices section but no hardware entries, only the profile-wide
                    // settings are read, into the first gamepad's collection.
                    MainXBBindingCollection gamepad0 = configData.FindSubConfigGamepad(0, true)?.MainXBBindingCollection;
                    if (gamepad0 != null)
                    {
                        ReadConfigSettings(ref rewasdJson, gamepad0);
                    }
                }
            }

            // read radial menu settings
            if (isRadialMenu && radialMenuShiftId > 0 && rewasdJson.RadialMenuSectors != null && rewasdJson.RadialMenuCircles != null)
            {
                // The radial menu is read only when a radial shift with a positive id exists and
                // both the sectors and circles lists are present; its result is OR-ed into
                // hasErrors.
                bool result2 = ReadRadialMenu(ref rewasdJson, configData, radialMenuShiftId);
                hasErrors |= result2;
            }
            else if (Constants.CreateRadialMenuShift && readRadialMenuPreset && !isRadialMenu)
            {
                // Otherwise, if the feature is on, the caller allows it, and the profile has no
                // radial shift, the preset's bindings are copied into configData; configData is
                // passed by ref.
                RadialMenuPresetHelper.CopyPresetBindingsToUserConfig(ref configData);
            }

            // True means at least one reader reported an error; the null-collection exits above
            // return false instead.
            return hasErrors;
        }

        /// <summary>
        /// Entry point for reading a profile file. A corrupt file is renamed with a
        /// "_corrupted.bak" suffix and replaced on disk by a default profile before the read
        /// continues. Bindings are always loaded here, since loadOnlyMetadata is passed as false.
        /// </summary>
        public bool ReadBindingsFromFile(string fileName, ConfigData configData, JsonInfo jsonInfo = null, bool readRadialMenuPreset = true)
        {
            // Set only when the default profile written after a failed load is read back
            // successfully.
            bool isDefaultCfgLoadedFromString = false;

            // Recovery runs only when the load fails and either an exception was returned or no
            // object was produced.
            if (!LoadFromFile(fileName, out reWASDConfigJSON_3_0.RewasdJson rewasdJson, out Exception exception))
            {
                //Release 1.3.418 exception handler for broken config
                if (exception != null || rewasdJson == null)
                {
                    // Both conditions are traced separately, since either or both may hold.
                    if (rewasdJson == null)
                    {
                        Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error: rewasdJson is NULL");
                    }

                    if (exception != null)
                    {
                        Tracer.TraceException(exception);
                        // Matching one of these message fragments only adds a second trace line
                        // with the message; the recovery that follows runs the same either way.
                        if (exception.Message.StartsWith("After parsing a value an unexpected character was encountered") ||
                            exception.Message.StartsWith("Unexpected character encountered while parsing") ||
                            exception.Message.StartsWith("Invalid property identifier character") ||
                            exception.Message.StartsWith("Additional text encountered after finished reading JSON content") ||
                            exception.Message.StartsWith("Invalid character after parsing property name") ||
                            exception.Message.StartsWith("Invalid JavaScript property identifier character") ||
                            exception.Message.StartsWith("Cannot deserialize") ||
                            exception.Message.StartsWith("Error converting value") ||
                            exception.Message.StartsWith("Unexpected end when deserializing object") ||
                            exception.Message.StartsWith("JsonToken EndArray is not valid") ||
                            exception.Message.StartsWith("Error parsing") ||
                            exception.Message.StartsWith("Unterminated string") ||
                            exception.Message.Contains("is not a valid") ||
                            exception.Message.Contains("is not valid"))
                        {
                            Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: Error: " + exception.Message);
                        }
                    }

                    // Uses a different suffix from the shift backup in ReadBindingsInternal, so
                    // the two backups never overwrite each other.
                    string bakFile = fileName + "_corrupted.bak";


                    if (System.IO.File.Exists(bakFile))
                    {
                        // The old copy is deleted first, because File.Move throws when the target
                        // exists.
                        System.IO.File.Delete(bakFile);
                    }

                    // After the move the profile path is empty, so it can be written with fresh
                    // default contents.
                    System.IO.File.Move(fileName, bakFile);
                    System.IO.File.SetAttributes(bakFile, System.IO.FileAttributes.Normal);
                    Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: revert JSON config to default.");

                    //restore profile with default contents - and try to read it from string
                    if (!string.IsNullOrEmpty(RadialMenuPresetHelper.PresetsFolderPath) && fileName.StartsWith(RadialMenuPresetHelper.PresetsFolderPath)
                        && fileName.EndsWith("DefaultRadialMenu.rewasd"))
                    {
                        // default radial menu preset
                        System.IO.File.WriteAllText(fileName, UtilsCommon.GetDefaultConfig(@"reWASDCommon.Profiles.DefaultRadialMenu.rewasd"));
                    }
                    else
                    {
                        // Profiles under the preset folder named "DefaultRadialMenu.rewasd" get
                        // the radial default; every other path gets the general default resource.
                        System.IO.File.WriteAllText(fileName, UtilsCommon.GetDefaultConfig(@"reWASDCommon.Profiles.Default.rewasd"));
                    }

                    // The profile is reloaded from the path just written, and counts as recovered
                    // only when the load succeeds and reports no exception.
                    if (LoadFromFile(fileName, out rewasdJson, out Exception defaultCfgException) && defaultCfgException == null)
                    {
                        Tracer.TraceWrite("reWASDconfigWrapper_3.0_read: default config loaded");
                        isDefaultCfgLoadedFromString = true;
                    }

                    // If the default could not be loaded either, the original parse exception is
                    // rethrown, not the second one.
                    if (!isDefaultCfgLoadedFromString && exception != null)
                    {
                        throw exception;
                    }
                }
            }

            // Runs after both a normal load and a recovered one; in the recovered case the bundled
            // default is what gets read.
            return ReadBindingsInternal(rewasdJson, configData, false, jsonInfo, fileName, readRadialMenuPreset);
        }
        #endregion
    }
}
