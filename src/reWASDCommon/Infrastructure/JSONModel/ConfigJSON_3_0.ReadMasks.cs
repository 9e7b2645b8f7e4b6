/*
 * Reads multi-input masks from a 3.0 JSON config into mask binding collections, one for the base
 * layer and one for each shift layer. ReadMasksBindingsFromFile loads the mask and mapping lists
 * and splits the mappings by ShiftId. It then calls ReadBaseMasksBindingCollection once per layer,
 * passing the same mask list each time. That method turns each mask's device/button set into mask
 * conditions. It then fills the mask's single and other activator bindings from mappings whose
 * condition names the mask's Id. ReadOverlayMapping runs the same single-activator steps on a
 * binding it is given.
 */
using System;
using System.Linq;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Builds one MaskItem per qualifying mask and adds it to maskItemCollection only if at
        /// least one mapping in mappingList references that mask. Returns true if any activator
        /// binding it fills reports IsVirtualMappingPresent. Returns false on the early exits,
        /// which also skip the duplicate validation at the end. mappingList is expected to hold
        /// only the mappings of the layer that owns maskItemCollection.
        /// </summary>
        private bool ReadBaseMasksBindingCollection(XBEliteWPF.Infrastructure.KeyBindingsModel.Mask.MaskItemCollection maskItemCollection, ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, ref System.Collections.Generic.List<reWASDConfigJSON_3_0.Mask> maskList, ref System.Collections.Generic.List<reWASDConfigJSON_3_0.Mapping> mappingList)
        {
            // Decides whether the durations, intervals and delays read below are scaled by ten
            // before they are stored.
            bool resultConvertPauseMs = IsConvertPauseUnitsToMs(ref rewasdJson);

            // Offset subtracted from mouse group Ids so the first mouse group gets controller
            // index 0.
            byte startIndexMouse = 0;

            System.Collections.Generic.List<reWASDConfigJSON_3_0.HardwareGroup>? hardwareGroupList = JsonGetGroupsHardwareList(ref rewasdJson, true);

            if (hardwareGroupList != null)
            {
                if ((byte)hardwareGroupList.Count(x => x.Name == "mouse") > 0)
                {
                    startIndexMouse = (byte)hardwareGroupList.Where(x => x.Name == "mouse").Min(id => id.Id);

                    if (startIndexMouse > 0)
                    {
                        startIndexMouse--;
                    }
                }
            }

            // The device list is needed to resolve each set entry's DeviceId to a device name.
            // Without it no condition can be built, so the read stops with a trace.
            System.Collections.Generic.List<reWASDConfigJSON_3_0.HardwareDevice>? hardwareDeviceList = JsonGetDevicesHardwareList(ref rewasdJson, true);

            if (hardwareDeviceList == null)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_read: json hardware is NULL (error, skip saving config file)", false);
                return false;
            }

            // Only masks whose set has more than one entry are treated as masks here. If none
            // exists, nothing is added and the method returns false.
            if (maskList.Count <= 0)
            {
                return false;
            }
            if (!maskList.Exists(x => x.MaskMask.Set?.Count > 1))
            {
                return false;
            }

            bool aPresetWithMouseGamepadIntersectionExists = false;

            foreach (reWASDConfigJSON_3_0.Mask mask in maskList.Where(x => x.MaskMask.Set?.Count > 1))
            {
                // Holds the Single-activator mapping for this mask. It stays null when no mapping
                // in this layer's list refers to the mask.
                reWASDConfigJSON_3_0.Mapping? maskMapping = null;
                reWASDConfigJSON_3_0.MaskMask? complexMask = mask.MaskMask;
                if (complexMask != null && complexMask.Id > 0)
                {
                    if (mappingList.Count > 0)
                    {
                        // Find returns the first matching mapping, so a second Single mapping for
                        // the same mask Id is ignored.
                        maskMapping = mappingList.Find(x => x.Condition?.Mask?.Id == complexMask.Id && x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Single);
                    }

                    // The item is built in full before it is added, so a mask that ends up with
                    // fewer than two conditions or no mappings never reaches the collection.
                    XBEliteWPF.Infrastructure.KeyBindingsModel.Mask.MaskItem maskItemMain = new(maskItemCollection);

                    // Index of the next free condition slot. It advances only when a set entry
                    // produces a condition, so skipped entries leave no gaps.
                    int maskConditionCounter = 0;

                    foreach (reWASDConfigJSON_3_0.Set maskItemSet in complexMask.Set)
                    {
                        // Set entries whose DeviceId matches no hardware device are skipped
                        // without a condition.
                        reWASDConfigJSON_3_0.HardwareDevice? device = hardwareDeviceList.Find(x => x.Id == maskItemSet.DeviceId);
                        if (device != null)
                        {
                            string? deviceName = device.Name.ToString();
                            if (maskItemSet.DeviceId > 0)
                            {
                                // Gamepad entries with button Id 0, 2000, 248 or 2001 add no
                                // condition. The controller index is DeviceId minus one, so device
                                // 1 becomes index 0.
                                if (deviceName == "gamepad" && maskItemSet.ButtonId != 0 && maskItemSet.ButtonId != 2000 && maskItemSet.ButtonId != 248 && maskItemSet.ButtonId != 2001)
                                {
                                    maskItemMain.MaskConditions[maskConditionCounter].GamepadButton = (reWASDCommon.Infrastructure.Enums.GamepadButton)maskItemSet.ButtonId;
                                    maskItemMain.MaskConditions[maskConditionCounter].ControllerFamily = reWASDCommon.Infrastructure.Enums.ControllerFamily.Gamepad;
                                    maskItemMain.MaskConditions[maskConditionCounter].ControllerFamilyIndex = (byte)(maskItemSet.DeviceId - 1);
                                    ++maskConditionCounter;
                                }

                                if (deviceName == "keyboard" || deviceName == "mouse")
                                {
                                    if (hardwareGroupList != null)
                                    {
                                        // The group is looked up by the device's GroupId and must
                                        // itself be named keyboard or mouse.
                                        reWASDConfigJSON_3_0.HardwareGroup? hardwareGroup = hardwareGroupList.Find(x => {
                                            return x.Id == device.GroupId && (x.Name == "keyboard" || x.Name == "mouse");
                                        });
                                        if (hardwareGroup != null)
                                        {
                                            // Keyboard button Ids index the scan code table
                                            // directly. Mouse button Ids are shifted, so mouse
                                            // button 1 becomes index 1 + 248 - 1 = 248.
                                            long buttonId = maskItemSet.ButtonId;
                                            if (deviceName == "mouse")
                                            {
                                                buttonId = (int)(buttonId + 248 - 1);
                                            }
                                            // Ids past the end of the scan code table produce no
                                            // condition and do not advance the counter.
                                            if (buttonId <= XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.SCAN_CODE_TABLE.Length - 1)
                                            {
                                                if (hardwareGroup.Name == "keyboard" || hardwareGroup.Name == "mouse")
                                                {
                                                    if (hardwareGroup.Name == "keyboard" && hardwareGroup.Id > 0)
                                                    {
                                                        maskItemMain.MaskConditions[maskConditionCounter].ControllerFamily = reWASDCommon.Infrastructure.Enums.ControllerFamily.Keyboard;
                                                        // Keyboard controller index is group Id minus one,
                                                        // so group 1 becomes index 0.
                                                        maskItemMain.MaskConditions[maskConditionCounter].ControllerFamilyIndex = (byte)(hardwareGroup.Id - 1);
                                                    }
                                                    if (hardwareGroup.Name == "mouse" && hardwareGroup.Id > 0)
                                                    {
                                                        maskItemMain.MaskConditions[maskConditionCounter].ControllerFamily = reWASDCommon.Infrastructure.Enums.ControllerFamily.Mouse;
                                                        // Mouse index is relative to the lowest mouse group
                                                        // Id computed above. With an offset of 2, group 4
                                                        // gives 4 - 2 - 1 = 1.
                                                        maskItemMain.MaskConditions[maskConditionCounter].ControllerFamilyIndex = (byte)(hardwareGroup.Id - startIndexMouse - 1);
                                                    }
                                                    maskItemMain.MaskConditions[maskConditionCounter].KeyScanCode = XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.SCAN_CODE_TABLE[buttonId];
                                                    ++maskConditionCounter;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A mask needs at least two resolved conditions. Otherwise it is dropped even
                    // if mappings reference it.
                    if (maskConditionCounter > 1)
                    {
                        bool layerActivatorsPresent = false;

                        if (maskMapping != null)
                        {
                            XBEliteWPF.Infrastructure.reWASDMapping.BaseRewasdMapping? baseRewasdMapping = null;
                            reWASDConfigJSON_3_0.JumpToLayer? jumpToLayer = null;
                            bool turboFlag = false;
                            bool toggleFlag = false;
                            string description = "";

                            // The HoldUntilRelease type is set on the existing macro sequence
                            // before its content is read into it below.
                            switch (maskMapping.Condition?.Mask?.Activator?.Mode)
                            {
                                case reWASDConfigJSON_3_0.Mode.HoldUntilRelease:
                                    if (maskItemMain.XBBinding.SingleActivator.MacroSequence != null)
                                    {
                                        maskItemMain.XBBinding.SingleActivator.MacroSequence.MacroSequenceType = reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease;
                                    }
                                    break;
                            }

                            if (maskMapping.Macros?.Count > 0)
                            {
                                // Rumble is read here only when the first macro has a Rumble entry
                                // that is not marked as a macro.
                                bool rumbleActivatorFlag = maskMapping.Macros[0].Rumble?.Macro == true ? true : false;

                                if (maskMapping.Macros[0].Rumble != null && !rumbleActivatorFlag)
                                {
                                    // Starts true so that a rumble entry is applied unless
                                    // ReadGamepadRumble clears this flag.
                                    bool convertedRumbleLocal = true;
                                    uint rumbleDurationMain = 0;
                                    byte rumbleLeftMotorS = 0;
                                    byte rumbleLeftTriggerS = 0;
                                    byte rumbleRightMotorS = 0;
                                    byte rumbleRightTriggerS = 0;

                                    ReadGamepadRumble(maskMapping.Macros[0].Rumble, ref convertedRumbleLocal, ref rumbleDurationMain,
                                        ref rumbleLeftMotorS, ref rumbleRightMotorS, ref rumbleLeftTriggerS, ref rumbleRightTriggerS);

                                    if (convertedRumbleLocal)
                                    {
                                        // Each channel's local flag is true only for speeds from 1
                                        // to 100. For example, 50 sets the flag while 0 or 150
                                        // leaves it false. A non-zero speed is stored below either
                                        // way.
                                        maskItemMain.XBBinding.SingleActivator.SetIsRumbleLocal(rumbleLeftMotorS > 0 && !(rumbleLeftMotorS > 100),
                                            rumbleRightMotorS > 0 && !(rumbleRightMotorS > 100), rumbleLeftTriggerS > 0 && !(rumbleLeftTriggerS > 100),
                                            rumbleRightTriggerS > 0 && !(rumbleRightTriggerS > 100));

                                        // Example: a stored duration of 25 becomes 250 when the
                                        // pause units are converted to milliseconds, and stays 25
                                        // otherwise.
                                        maskItemMain.XBBinding.SingleActivator.RumbleDuration = resultConvertPauseMs ? rumbleDurationMain * 10 : rumbleDurationMain;

                                        if (rumbleLeftMotorS > 0)
                                        {
                                            maskItemMain.XBBinding.SingleActivator.RumbleLeftMotorSpeed = rumbleLeftMotorS;
                                        }
                                        if (rumbleRightMotorS > 0)
                                        {
                                            maskItemMain.XBBinding.SingleActivator.RumbleRightMotorSpeed = rumbleRightMotorS;
                                        }
                                        if (rumbleLeftTriggerS > 0)
                                        {
                                            maskItemMain.XBBinding.SingleActivator.RumbleLeftTriggerSpeed = rumbleLeftTriggerS;
                                        }
                                        if (rumbleRightTriggerS > 0)
                                        {
                                            maskItemMain.XBBinding.SingleActivator.RumbleRightTriggerSpeed = rumbleRightTriggerS;
                                        }
                                    }
                                }
                            }

                            // Fills the single activator's macro sequence and returns, through
                            // ref, a direct mapping, a layer jump, turbo and toggle flags, and a
                            // description.
                            ReadSingleActivatorContent(ref rewasdJson, maskMapping, maskItemMain.XBBinding.SingleActivator.MacroSequence,
                            ref baseRewasdMapping, ref jumpToLayer, ref turboFlag, ref toggleFlag, ref description);

                            // Keys are fixed before the validity check, so the check runs on the
                            // adjusted sequence.
                            maskItemMain.XBBinding.SingleActivator.MacroSequence?.FixMacroSequenceKeys();
                            // Turbo and toggle are applied only when there is a direct mapping or
                            // a valid macro. A direct mapping with an empty macro becomes the
                            // MappedKey with HoldUntilRelease type.
                            if (baseRewasdMapping != null || (maskItemMain.XBBinding.SingleActivator.MacroSequence != null && maskItemMain.XBBinding.SingleActivator.MacroSequence.IsMacroSequenceValid()))
                            {
                                if (baseRewasdMapping != null && maskItemMain.XBBinding.SingleActivator.MacroSequence?.Count == 0)
                                {
                                    maskItemMain.XBBinding.SingleActivator.MappedKey = baseRewasdMapping;
                                    maskItemMain.XBBinding.SingleActivator.MacroSequence.MacroSequenceType = reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease;

                                }
                                maskItemMain.XBBinding.SingleActivator.SetIsTurboLocal(turboFlag);
                                maskItemMain.XBBinding.SingleActivator.SetIsToggleLocal(toggleFlag);

                                // The flags are written both through the setters and into the raw
                                // fields, so each holds the values read here.
                                maskItemMain.XBBinding.SingleActivator.turboFlagForCompiler = turboFlag;
                                maskItemMain.XBBinding.SingleActivator.toggleFlagForCompiler = toggleFlag;

                                // With turbo or toggle on, the macro runs once with no interval.
                                // Turbo also copies the macro sequence's turbo delay onto the
                                // activator.
                                if (maskItemMain.XBBinding.SingleActivator.MacroSequence != null && (turboFlag | toggleFlag))
                                {
                                    if (turboFlag)
                                    {
                                        maskItemMain.XBBinding.SingleActivator.TurboDelay = (uint)maskItemMain.XBBinding.SingleActivator.MacroSequence.TurboDelay;
                                    }

                                    maskItemMain.XBBinding.SingleActivator.MacroSequence.RepeatCount = 1;
                                    maskItemMain.XBBinding.SingleActivator.MacroSequence.RepeatInterval = 0;
                                }
                            }

                            if (!string.IsNullOrEmpty(description))
                            {
                                maskItemMain.XBBinding.SingleActivator.Description = description;
                            }

                            // Layer jumps are applied only for layers 0 to 19. A delay is applied
                            // only when it is positive, and postponing only when such a delay is
                            // set.
                            if (jumpToLayer != null && jumpToLayer.Layer >= 0 && jumpToLayer.Layer <= 19)
                            {
                                maskItemMain.XBBinding.SingleActivator.JumpToShift = (int)jumpToLayer.Layer;

                                if (jumpToLayer.Delay != null && jumpToLayer.Delay > 0)
                                {
                                    maskItemMain.XBBinding.SingleActivator.DelayBerforeJump = (int)jumpToLayer.Delay.Value;
                                    maskItemMain.XBBinding.SingleActivator.IsDelayBerforeJumpChecked = true;

                                    if (jumpToLayer.Postpone != null && jumpToLayer.Postpone == true)
                                    {
                                        maskItemMain.XBBinding.SingleActivator.IsPostponeMapping = true;
                                    }
                                }
                            }

                            if (maskItemMain.XBBinding.SingleActivator.IsVirtualMappingPresent)
                            {
                                aPresetWithMouseGamepadIntersectionExists = true;
                            }

                            // Set even when the mapping produced no valid content, so a mask with
                            // only a Single mapping is still added.
                            layerActivatorsPresent = true;
                        }

                        foreach (reWASDCommon.Infrastructure.Enums.ActivatorType activatorType in Enum.GetValues(typeof(reWASDCommon.Infrastructure.Enums.ActivatorType)))
                        {
                            XBEliteWPF.Infrastructure.reWASDMapping.BaseRewasdMapping? baseRewasdMapping = null;
                            reWASDConfigJSON_3_0.JumpToLayer? jumpToLayer = null;
                            bool turboFlag = false;
                            bool toggleFlag = false;
                            string description = "";

                            // Looked up per type, like the Single mapping. The first mapping with
                            // this mask Id and activator type wins.
                            reWASDConfigJSON_3_0.Mapping? activatorMapping = null;

                            if (mappingList.Count > 0)
                            {
                                switch (activatorType)
                                {
                                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Long:
                                        activatorMapping = mappingList.Find(x => x.Condition?.Mask?.Id == complexMask.Id && x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Long);
                                        break;

                                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Double:
                                        activatorMapping = mappingList.Find(x => x.Condition?.Mask?.Id == complexMask.Id && x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Double);
                                        break;

                                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Triple:
                                        activatorMapping = mappingList.Find(x => x.Condition?.Mask?.Id == complexMask.Id && x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Triple);
                                        break;

                                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Start:
                                        activatorMapping = mappingList.Find(x => x.Condition?.Mask?.Id == complexMask.Id && x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Start);
                                        break;

                                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Release:
                                        activatorMapping = mappingList.Find(x => x.Condition?.Mask?.Id == complexMask.Id && x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Release);
                                        break;
                                }
                            }

                            if (activatorMapping != null && activatorType != reWASDCommon.Infrastructure.Enums.ActivatorType.Single)
                            {
                                // Creates the binding slot for this activator type before any of
                                // its fields are written.
                                if (maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType] == null)
                                {
                                    maskItemMain.XBBinding.ActivatorXBBindingDictionary.FillEmpty(activatorType);
                                }

                                switch (activatorMapping.Condition?.Mask?.Activator?.Mode)
                                {
                                    case reWASDConfigJSON_3_0.Mode.HoldUntilRelease:
                                        if (maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence != null)
                                        {
                                            maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence.MacroSequenceType = reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease;
                                        }
                                        break;
                                }

                                // Defaults of one repeat, no interval and no turbo delay. They are
                                // passed by ref so the conversion can replace them from the
                                // activator's mode, times, pause and delay.
                                int activatorSetRepeatCount = 1;
                                int activatorSetRepeatInterval = 0;
                                int activatorSetTurboDelay = 0;

                                ConvertToMacroSequenceType(activatorMapping.Condition?.Mask?.Activator?.Mode, activatorMapping.Condition?.Mask?.Activator?.Params?.times,
                                    activatorMapping.Condition?.Mask?.Activator?.Params?.pause, activatorMapping.Condition?.Mask?.Activator?.Params?.delay,
                                    ref turboFlag, ref toggleFlag, ref activatorSetRepeatCount, ref activatorSetRepeatInterval, ref activatorSetTurboDelay);

                                // Example: a converted interval of 5 becomes 50 when pause units
                                // are scaled to milliseconds.
                                if (resultConvertPauseMs)
                                {
                                    activatorSetRepeatInterval *= 10;
                                    activatorSetTurboDelay *= 10;
                                }

                                if (maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence != null)
                                {
                                    maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatCount = activatorSetRepeatCount;
                                    maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatInterval = activatorSetRepeatInterval;
                                }

                                // The turbo and toggle flags set by the conversion are passed on
                                // by ref, so this call receives them and can change them further.
                                ReadOtherActivatorsContent(ref rewasdJson, activatorType, activatorMapping, maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence,
                                ref baseRewasdMapping, ref jumpToLayer, ref turboFlag, ref toggleFlag, ref description);

                                maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence?.FixMacroSequenceKeys();
                                // Same acceptance rule as for the single activator: a direct
                                // mapping or a valid macro after key fixing.
                                if (baseRewasdMapping != null || (maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence != null && maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence.IsMacroSequenceValid()))
                                {
                                    if (baseRewasdMapping != null && maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence?.Count == 0)
                                    {
                                        maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MappedKey = baseRewasdMapping;
                                        maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence.MacroSequenceType = reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease;
                                    }
                                    maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].SetIsTurboLocal(turboFlag);
                                    maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].SetIsToggleLocal(toggleFlag);

                                    maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].turboFlagForCompiler = turboFlag;
                                    maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].toggleFlagForCompiler = toggleFlag;

                                    if (maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence != null && (turboFlag | toggleFlag))
                                    {
                                        if (turboFlag)
                                        {
                                            maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].TurboDelay = (uint)maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence.TurboDelay;
                                        }

                                        maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatCount = 1;
                                        maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatInterval = 0;
                                    }
                                }
                                if (!string.IsNullOrEmpty(description))
                                {
                                    maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].Description = description;
                                }

                                // Same 0 to 19 layer range and delay/postpone rules as the single
                                // activator.
                                if (jumpToLayer != null && jumpToLayer.Layer >= 0 && jumpToLayer.Layer <= 19)
                                {
                                    maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].JumpToShift = (int)jumpToLayer.Layer;

                                    if (jumpToLayer.Delay != null && jumpToLayer.Delay > 0)
                                    {
                                        maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].DelayBerforeJump = (int)jumpToLayer.Delay.Value;
                                        maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].IsDelayBerforeJumpChecked = true;

                                        if (jumpToLayer.Postpone != null && jumpToLayer.Postpone == true)
                                        {
                                            maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].IsPostponeMapping = true;
                                        }
                                    }
                                }

                                if (maskItemMain.XBBinding.ActivatorXBBindingDictionary[activatorType].IsVirtualMappingPresent)
                                {
                                    aPresetWithMouseGamepadIntersectionExists = true;
                                }

                                layerActivatorsPresent = true;
                            }
                        }

                        // Conditions are validated before the item joins the collection.
                        if (layerActivatorsPresent)
                        {
                            maskItemMain.ValidateInternalConditions();
                            maskItemCollection.Add(maskItemMain);
                        }
                    }
                }
            }

            // Runs once over the whole collection after all masks of this layer are processed,
            // whether or not any were added.
            maskItemCollection.ValidateIsDuplicateToAnotherForChildren();

            return aPresetWithMouseGamepadIntersectionExists;
        }

        /// <summary>
        /// Fills the base layer's mask collection from mappings with no ShiftId, then each shift
        /// collection from its own mappings. Returns true if any layer reported a virtual mapping.
        /// A missing mask or mapping list is traced and returns false before any collection is
        /// touched.
        /// </summary>
        private bool ReadMasksBindingsFromFile(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, XBEliteWPF.Infrastructure.KeyBindingsModel.ConfigData configData)
        {
            bool aPresetWithMouseGamepadIntersectionExists = false;

            System.Collections.Generic.List<reWASDConfigJSON_3_0.Mask>? maskList = JsonGetMaskList(ref rewasdJson, true);
            if (maskList == null)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_read: reading masks failed", false);
                return false;
            }

            System.Collections.Generic.List<reWASDConfigJSON_3_0.Mapping>? mappingList = JsonGetMappingList(ref rewasdJson, true);
            if (mappingList == null)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_read: reading mappings failed", false);
                return false;
            }

            // Mappings without a ShiftId belong to the base layer, which is stored in the first
            // AdditionalData entry.
            System.Collections.Generic.List<reWASDConfigJSON_3_0.Mapping> newMappingList = mappingList.FindAll(x => x.Condition.ShiftId == null);

            // The full mask list is passed each time. A mask lands in a layer's collection only
            // when that layer's mappings reference its Id.
            if (ReadBaseMasksBindingCollection(configData.AdditionalData[0].MaskBindingCollection, ref rewasdJson, ref maskList, ref newMappingList))
            {
                aPresetWithMouseGamepadIntersectionExists = true;
            }

            if (rewasdJson.Shifts?.Count > 0)
            {
                // Only shifts with Ids 1 to 19 are read, so shift 0 and higher Ids are ignored.
                foreach (reWASDConfigJSON_3_0.Shift shift in rewasdJson.Shifts.Where(x => x.ShiftShift != null && x.ShiftShift.Id > 0 && x.ShiftShift.Id <= 19))
                {
                    int shiftId = (int)shift.ShiftShift.Id;

                    System.Collections.Generic.List<reWASDConfigJSON_3_0.Mapping> mappingForShiftList = mappingList.FindAll(x => x.Condition.ShiftId == shiftId);

                    // Shifts with no mappings are skipped, so their mask collections are not
                    // validated or changed.
                    if (mappingForShiftList.Count > 0)
                    {
                        if (ReadBaseMasksBindingCollection(configData.GetShiftMaskBindingCollection(shiftId), ref rewasdJson, ref maskList, ref mappingForShiftList))
                        {
                            aPresetWithMouseGamepadIntersectionExists = true;
                        }
                    }
                }
            }

            // True if the base layer or any shift layer produced an activator with a virtual
            // mapping present.
            return aPresetWithMouseGamepadIntersectionExists;
        }

        /// <summary>
        /// Applies one Single-activator mapping to the given binding's single activator, using the
        /// same rumble, content, turbo, toggle and description steps as the mask reader. It does
        /// not read layer jumps and returns nothing. A null binding or mapping makes it a no-op.
        /// </summary>
        private void ReadOverlayMapping(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, XBEliteWPF.Infrastructure.KeyBindingsModel.XB.XBBinding? binding, reWASDConfigJSON_3_0.Mapping? singleActivator)
        {
            if (binding == null || singleActivator == null)
            {
                return;
            }

            // Determines whether the rumble duration below is scaled by ten.
            bool resultConvertPauseMs = IsConvertPauseUnitsToMs(ref rewasdJson);

            XBEliteWPF.Infrastructure.reWASDMapping.BaseRewasdMapping? baseRewasdMapping = null;
            reWASDConfigJSON_3_0.JumpToLayer? jumpToLayer = null;
            bool turboFlag = false;
            bool toggleFlag = false;
            string description = "";

            switch (singleActivator.Condition?.Mask?.Activator?.Mode)
            {
                case reWASDConfigJSON_3_0.Mode.HoldUntilRelease:
                    if (binding.SingleActivator.MacroSequence != null)
                    {
                        binding.SingleActivator.MacroSequence.MacroSequenceType = reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease;
                    }
                    break;
            }

            if (singleActivator.Macros?.Count > 0)
            {
                // Rumble is applied only when the first macro has a Rumble entry not marked as a
                // macro.
                bool rumbleActivatorFlag = singleActivator.Macros[0].Rumble?.Macro == true ? true : false;

                if (singleActivator.Macros[0].Rumble != null && !rumbleActivatorFlag)
                {
                    bool convertedRumbleLocal = true;
                    uint rumbleDurationMain = 0;
                    byte rumbleLeftMotorS = 0;
                    byte rumbleLeftTriggerS = 0;
                    byte rumbleRightMotorS = 0;
                    byte rumbleRightTriggerS = 0;

                    ReadGamepadRumble(singleActivator.Macros[0].Rumble, ref convertedRumbleLocal, ref rumbleDurationMain,
                        ref rumbleLeftMotorS, ref rumbleRightMotorS, ref rumbleLeftTriggerS, ref rumbleRightTriggerS);

                    if (convertedRumbleLocal)
                    {
                        // A channel's local flag is set only for speeds from 1 to 100. A non-zero
                        // speed is stored whether or not its flag was set.
                        binding.SingleActivator.SetIsRumbleLocal(rumbleLeftMotorS > 0 && !(rumbleLeftMotorS > 100),
                            rumbleRightMotorS > 0 && !(rumbleRightMotorS > 100), rumbleLeftTriggerS > 0 && !(rumbleLeftTriggerS > 100),
                            rumbleRightTriggerS > 0 && !(rumbleRightTriggerS > 100));

                        binding.SingleActivator.RumbleDuration = resultConvertPauseMs ? rumbleDurationMain * 10 : rumbleDurationMain;

                        if (rumbleLeftMotorS > 0)
                        {
                            binding.SingleActivator.RumbleLeftMotorSpeed = rumbleLeftMotorS;
                        }
                        if (rumbleRightMotorS > 0)
                        {
                            binding.SingleActivator.RumbleRightMotorSpeed = rumbleRightMotorS;
                        }
                        if (rumbleLeftTriggerS > 0)
                        {
                            binding.SingleActivator.RumbleLeftTriggerSpeed = rumbleLeftTriggerS;
                        }
                        if (rumbleRightTriggerS > 0)
                        {
                            binding.SingleActivator.RumbleRightTriggerSpeed = rumbleRightTriggerS;
                        }
                    }
                }
            }

            // Reads the mapping's macro, direct mapping, turbo, toggle and description. The
            // jumpToLayer result is read but not applied in this method.
            ReadSingleActivatorContent(ref rewasdJson, singleActivator, binding.SingleActivator.MacroSequence,
            ref baseRewasdMapping, ref jumpToLayer, ref turboFlag, ref toggleFlag, ref description);

            binding.SingleActivator.MacroSequence?.FixMacroSequenceKeys();
            // A direct mapping or a valid macro is required before turbo and toggle are applied.
            // An empty macro with a direct mapping becomes the MappedKey with HoldUntilRelease
            // type.
            if (baseRewasdMapping != null || (binding.SingleActivator.MacroSequence != null && binding.SingleActivator.MacroSequence.IsMacroSequenceValid()))
            {
                if (baseRewasdMapping != null && binding.SingleActivator.MacroSequence?.Count == 0)
                {
                    binding.SingleActivator.MappedKey = baseRewasdMapping;
                    binding.SingleActivator.MacroSequence.MacroSequenceType = reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease;

                }
                binding.SingleActivator.SetIsTurboLocal(turboFlag);
                binding.SingleActivator.SetIsToggleLocal(toggleFlag);

                binding.SingleActivator.turboFlagForCompiler = turboFlag;
                binding.SingleActivator.toggleFlagForCompiler = toggleFlag;

                // Turbo or toggle makes the macro run once with no interval. Turbo also takes its
                // delay from the macro sequence.
                if (binding.SingleActivator.MacroSequence != null && (turboFlag | toggleFlag))
                {
                    if (turboFlag)
                    {
                        binding.SingleActivator.TurboDelay = (uint)binding.SingleActivator.MacroSequence.TurboDelay;
                    }

                    binding.SingleActivator.MacroSequence.RepeatCount = 1;
                    binding.SingleActivator.MacroSequence.RepeatInterval = 0;
                }
            }
            // An empty description leaves the existing one unchanged.
            if (!string.IsNullOrEmpty(description))
            {
                binding.SingleActivator.Description = description;
            }
        }
    }
}
