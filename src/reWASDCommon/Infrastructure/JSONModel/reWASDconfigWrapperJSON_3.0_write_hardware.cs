/*
 * Turns gamepad binding collections into entries of a version 3.0 JSON configuration. Vibration
 * and adaptive trigger values go into a device's hardware section, either its default part or the
 * part for one shift layer. Button and stick remaps become Mapping entries appended to the
 * document's mapping list. WriteHardware walks one collection, sends selected buttons to
 * WriteGamepadButtonHardware one by one, then calls WriteStickHardware once. Each mapping's
 * condition names a 1-based device id, the source button or stick axis, and an optional shift id,
 * and its Hardware part names a target or sets Unmap. The writers shown only add entries; none
 * removes or replaces existing ones.
 */
using System.Collections.Generic;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Utils.XBUtilModel;
using reWASDEngine;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.JSONModel
{
  using ConfigJSON_3 = reWASDConfigJSON_3_0;

  public partial class ConfigJSON_3_0
  {
    /// <summary>
    /// Returns false when there is no JSON root, the hardware device list is missing or empty, no
    /// device matches deviceIndex, or the device name is not "gamepad". Otherwise it appends one
    /// Vibration entry for each of the four channels that is not default and returns true, even
    /// when nothing was added. An entry fills only Motor or only Trigger and writes just the fields
    /// that differ. Example: main left at Intensivity 70, turned on, with no redirection, gives
    /// {Motor: {Name: Left, Amplitude: 70}}.
    /// </summary>
    private bool WriteVibrationSettings(byte deviceIndex, MainXBBindingCollection bindings)
    {
      var json = JsonGet();
      if (json == null)
        return false;

      var hardwareDeviceList = JsonGetDevicesHardwareList(ref json);
      if (hardwareDeviceList == null)
        return false;
      if (hardwareDeviceList.Count == 0)
        return false;

      ConfigJSON_3.HardwareDevice hardwareDevice = JsonGetDeviceHardware(deviceIndex, ref hardwareDeviceList);
      if (hardwareDevice == null)
        return false;
      if(hardwareDevice.Name.ToString() != "gamepad")
        return false;

      var hardwareDeviceDefault = JsonGetDeviceHardwareDefault(ref hardwareDevice);

      // Created only when absent, so entries already in the list are kept and new ones go after
      // them.
      if (hardwareDeviceDefault.Vibration == null)
        hardwareDeviceDefault.Vibration = new List<ConfigJSON_3.Vibration>();

      if (!bindings.GamepadVibrationMainLeft.IsDefault()) /// main left
      {
        var vibration = new ConfigJSON_3.Vibration
        {
          Motor = new ConfigJSON_3.VibrationSetting { Name = ConfigJSON_3.LeftRightEnum.Left }
        };
        // An intensity of exactly 100 is never written, so a missing Amplitude stands for 100.
        if (bindings.GamepadVibrationMainLeft.Intensivity != 100)
          vibration.Motor.Amplitude = bindings.GamepadVibrationMainLeft.Intensivity;
        // Only the off state is written; a channel that is on leaves TurnedOff unset.
        if (bindings.GamepadVibrationMainLeft.TurnedOn != true)
          vibration.Motor.TurnedOff = true;
        // Each channel can stand in for any of the other three, never for itself. Here main left
        // offers main right and both triggers.
        if (bindings.GamepadVibrationMainLeft.InsteadOfMainRight)
          vibration.Motor.InsteadMotorRight = true;
        if (bindings.GamepadVibrationMainLeft.InsteadOfTriggerLeft)
          vibration.Motor.InsteadTriggerLeft = true;
        if (bindings.GamepadVibrationMainLeft.InsteadOfTriggerRight)
          vibration.Motor.InsteadTriggerRight = true;

        hardwareDeviceDefault.Vibration.Add(vibration);
      }

      // Same shape as main left, with the main-left flag offered instead of main-right.
      if (!bindings.GamepadVibrationMainRight.IsDefault()) /// main right
      {
        var vibration = new ConfigJSON_3.Vibration
        {
          Motor = new ConfigJSON_3.VibrationSetting { Name = ConfigJSON_3.LeftRightEnum.Right }
        };
        if (bindings.GamepadVibrationMainRight.Intensivity != 100)
          vibration.Motor.Amplitude = bindings.GamepadVibrationMainRight.Intensivity;
        if (bindings.GamepadVibrationMainRight.TurnedOn != true)
          vibration.Motor.TurnedOff = true;
        if (bindings.GamepadVibrationMainRight.InsteadOfMainLeft)
          vibration.Motor.InsteadMotorLeft = true;
        if (bindings.GamepadVibrationMainRight.InsteadOfTriggerLeft)
          vibration.Motor.InsteadTriggerLeft = true;
        if (bindings.GamepadVibrationMainRight.InsteadOfTriggerRight)
          vibration.Motor.InsteadTriggerRight = true;

        hardwareDeviceDefault.Vibration.Add(vibration);
      }

      // Trigger channels fill Trigger rather than Motor, so one Vibration entry never carries
      // both.
      if (!bindings.GamepadVibrationTriggerLeft.IsDefault()) /// left trigger
      {
        var vibration = new ConfigJSON_3.Vibration
        {
          Trigger = new ConfigJSON_3.VibrationSetting { Name = ConfigJSON_3.LeftRightEnum.Left }
        };
        if (bindings.GamepadVibrationTriggerLeft.Intensivity != 100)
          vibration.Trigger.Amplitude = bindings.GamepadVibrationTriggerLeft.Intensivity;
        if (bindings.GamepadVibrationTriggerLeft.TurnedOn != true)
          vibration.Trigger.TurnedOff = true;
        if (bindings.GamepadVibrationTriggerLeft.InsteadOfMainLeft)
          vibration.Trigger.InsteadMotorLeft = true;
        if (bindings.GamepadVibrationTriggerLeft.InsteadOfMainRight)
          vibration.Trigger.InsteadMotorRight = true;
        if (bindings.GamepadVibrationTriggerLeft.InsteadOfTriggerRight)
          vibration.Trigger.InsteadTriggerRight = true;

        hardwareDeviceDefault.Vibration.Add(vibration);
      }

      // Right trigger offers both main motors and the left trigger as redirection targets.
      if (!bindings.GamepadVibrationTriggerRight.IsDefault()) /// right trigger
      {
        var vibration = new ConfigJSON_3.Vibration
        {
          Trigger = new ConfigJSON_3.VibrationSetting { Name = ConfigJSON_3.LeftRightEnum.Right }
        };
        if (bindings.GamepadVibrationTriggerRight.Intensivity != 100)
          vibration.Trigger.Amplitude = bindings.GamepadVibrationTriggerRight.Intensivity;
        if (bindings.GamepadVibrationTriggerRight.TurnedOn != true)
          vibration.Trigger.TurnedOff = true;
        if (bindings.GamepadVibrationTriggerRight.InsteadOfMainLeft)
          vibration.Trigger.InsteadMotorLeft = true;
        if (bindings.GamepadVibrationTriggerRight.InsteadOfMainRight)
          vibration.Trigger.InsteadMotorRight = true;
        if (bindings.GamepadVibrationTriggerRight.InsteadOfTriggerLeft)
          vibration.Trigger.InsteadTriggerLeft = true;

        hardwareDeviceDefault.Vibration.Add(vibration);
      }
      return true;
    }

    /// <summary>
    /// Copies one AdaptiveTriggerSettings into a trigger element. Name and Mode are always copied,
    /// with Mode cast to long. Start resistance and force are skipped for the DoNotInherit and
    /// Choppy presets. End resistance is also skipped for Rifle, Vibration and Mode 1. Strength and
    /// frequency are copied only for Rifle and Vibration. Example: the Rifle preset writes name,
    /// mode, start resistance, force, strength and frequency, but no end resistance. The
    /// shift-related parameters are not read in this body.
    /// </summary>
    private void WriteBaseAdaptiveTriggerSettings(ref ConfigJSON_3.TriggerElement triggerElement, AdaptiveTriggerSettings adaptiveTriggerSettings, bool isShift = false, AdaptiveTriggerSettings mainAdaptiveTriggerSettings = null, int shiftModificatorNum = 1)
    {
      triggerElement.AdaptiveDescription = adaptiveTriggerSettings.Name;
      triggerElement.AdaptiveMode = (long)adaptiveTriggerSettings.Mode;
      if (adaptiveTriggerSettings.Preset != AdaptiveTriggerPreset.DoNotInherit && adaptiveTriggerSettings.Preset != AdaptiveTriggerPreset.Choppy)
      {
        triggerElement.AdaptiveStartResistance = adaptiveTriggerSettings.StartResistance;
        triggerElement.AdaptiveForce = adaptiveTriggerSettings.Force;
        if (adaptiveTriggerSettings.Preset != AdaptiveTriggerPreset.Rifle && adaptiveTriggerSettings.Preset != AdaptiveTriggerPreset.Vibration && adaptiveTriggerSettings.Mode != 1)
          triggerElement.AdaptiveEndResistance = adaptiveTriggerSettings.EndResistance;
      }
      if (adaptiveTriggerSettings.Preset == AdaptiveTriggerPreset.Rifle || adaptiveTriggerSettings.Preset == AdaptiveTriggerPreset.Vibration)
      {
        triggerElement.AdaptiveStrength = adaptiveTriggerSettings.Strength;
        triggerElement.AdaptiveFrequency = adaptiveTriggerSettings.Frequency;
      }
    }

    /// <summary>
    /// Decides whether a trigger's settings should be written. Null gives false. For the main layer
    /// (isShift false) the answer comes from the settings' own AdaptiveTriggerSettingsNonDefault.
    /// For a shift layer, inherited settings give false. When main settings are passed, true comes
    /// only from a non-custom shift that differs from main in any of the six values. When main is
    /// null, a shift that is not None falls back to its own non-default check.
    /// </summary>
    private bool IsAdaptiveTriggerSettingsNonDefault(AdaptiveTriggerSettings adaptiveTriggerSettings, bool isShift = false, AdaptiveTriggerSettings mainAdaptiveTriggerSettings = null)
    {
      if (adaptiveTriggerSettings == null)
        return false;
      if (isShift)
      {
        if (adaptiveTriggerSettings.IsInherited)
          return false;

        if (mainAdaptiveTriggerSettings != null && !adaptiveTriggerSettings.IsCustom)
        {
          // All six values are compared, so a difference in any single one, for example Frequency
          // alone, is enough to write the shift trigger.
          if (adaptiveTriggerSettings.Mode != mainAdaptiveTriggerSettings.Mode ||
              adaptiveTriggerSettings.StartResistance != mainAdaptiveTriggerSettings.StartResistance ||
              adaptiveTriggerSettings.EndResistance != mainAdaptiveTriggerSettings.EndResistance ||
              adaptiveTriggerSettings.Force != mainAdaptiveTriggerSettings.Force ||
              adaptiveTriggerSettings.Strength != mainAdaptiveTriggerSettings.Strength ||
              adaptiveTriggerSettings.Frequency !=  mainAdaptiveTriggerSettings.Frequency)
            return true;
        }
        // This branch is reachable only with main null; with main present and no difference found
        // above, the result is false.
        if (!adaptiveTriggerSettings.IsNone && mainAdaptiveTriggerSettings == null)
          return adaptiveTriggerSettings.AdaptiveTriggerSettingsNonDefault();
        return false;
      }
      return adaptiveTriggerSettings.AdaptiveTriggerSettingsNonDefault();
    }

    /// <summary>
    /// Writes the main layer's left and then right trigger into the device's default section. It
    /// then loops over each shift collection, writing its triggers into the section for that shift
    /// number and comparing them against the main layer's settings. If a trigger element cannot be
    /// obtained, the failure is traced and the method returns at once. Every trigger after that
    /// point, including all later shift layers, is then left unwritten.
    /// </summary>
    private void WriteAdaptiveTriggerSettings(MainXBBindingCollection bindings, ref ConfigJSON_3.HardwareDevice device)
    {
      if (IsAdaptiveTriggerSettingsNonDefault(bindings.AdaptiveLeftTriggerSettings))
      {
        var hardwareDeviceDefault = JsonGetDeviceHardwareDefault(ref device);
        var triggerElement = JsonGetDeviceHardwareTrigger(ref hardwareDeviceDefault, ConfigJSON_3.LeftRightEnum.Left);
        if (triggerElement == null)
        {
          Tracer.TraceWrite($"reWASDconfigWrapperJSON_3.0_write: writing left adaptive trigger failed");
          return;
        }
        WriteBaseAdaptiveTriggerSettings(ref triggerElement, bindings.AdaptiveLeftTriggerSettings);
      }

      if (IsAdaptiveTriggerSettingsNonDefault(bindings.AdaptiveRightTriggerSettings))
      {
        // The default section is fetched again per side, so the right trigger does not depend on
        // the left branch having run.
        var hardwareDeviceDefault = JsonGetDeviceHardwareDefault(ref device);
        var triggerElement = JsonGetDeviceHardwareTrigger(ref hardwareDeviceDefault, ConfigJSON_3.LeftRightEnum.Right);
        if (triggerElement == null)
        {
          Tracer.TraceWrite($"reWASDconfigWrapperJSON_3.0_write: writing right adaptive trigger failed");
          return;
        }
        WriteBaseAdaptiveTriggerSettings(ref triggerElement, bindings.AdaptiveRightTriggerSettings);
      }
      var shiftBindingsCollections = bindings.ShiftXBBindingCollections;
      if (shiftBindingsCollections.Count > 0)
      {
        foreach (var shift in shiftBindingsCollections)
        {
          if (IsAdaptiveTriggerSettingsNonDefault(shift.AdaptiveLeftTriggerSettings, true, bindings.AdaptiveLeftTriggerSettings))
          {
            // The section is looked up by ShiftModificatorNum, so each shift layer's triggers land
            // under their own shift number.
            var hardwareDeviceShift = JsonGetDeviceHardwareShift(ref device, shift.ShiftModificatorNum);
            var triggerElement = JsonGetDeviceHardwareTrigger(ref hardwareDeviceShift, ConfigJSON_3.LeftRightEnum.Left);
            if (triggerElement == null)
            {
              Tracer.TraceWrite($"reWASDconfigWrapperJSON_3.0_write: writing left adaptive trigger failed");
              return;
            }
            // Main-layer settings are passed along with the shift ones, but the element receives
            // only the shift collection's values.
            WriteBaseAdaptiveTriggerSettings(ref triggerElement, shift.AdaptiveLeftTriggerSettings, true, bindings.AdaptiveLeftTriggerSettings, shift.ShiftModificatorNum);
          }

          if (IsAdaptiveTriggerSettingsNonDefault(shift.AdaptiveRightTriggerSettings, true, bindings.AdaptiveRightTriggerSettings))
          {
            var hardwareDeviceShift = JsonGetDeviceHardwareShift(ref device, shift.ShiftModificatorNum);
            var triggerElement = JsonGetDeviceHardwareTrigger(ref hardwareDeviceShift, ConfigJSON_3.LeftRightEnum.Right);
            if (triggerElement == null)
            {
              Tracer.TraceWrite($"reWASDconfigWrapperJSON_3.0_write: writing right adaptive trigger failed");
              return;
            }
            WriteBaseAdaptiveTriggerSettings(ref triggerElement, shift.AdaptiveRightTriggerSettings, true, bindings.AdaptiveRightTriggerSettings, shift.ShiftModificatorNum);
          }
        }
      }
    }

    /// <summary>
    /// Builds a mapping that removes one axis of one stick: the condition selects device, stick and
    /// axis, and Hardware.Unmap is set to true. ShiftId is set only for shift layers, so a
    /// main-layer mapping carries no shift id.
    /// </summary>
    private ConfigJSON_3.Mapping PrepareStickAxisUnmapMapping(byte deviceIndex, ConfigJSON_3.StickEnum stickName, ConfigJSON_3.Axis stickAxis, bool isShift, int shiftNum = 1)
    {
      var mapping = new ConfigJSON_3.Mapping();
      // The null checks after construction keep any sub-objects the constructor may already
      // create, and create them only when missing.
      if (mapping.Condition == null)
        mapping.Condition = new ConfigJSON_3.Condition();
      if (isShift)
        mapping.Condition.ShiftId = shiftNum;
      if (mapping.Condition.Hardware == null)
        mapping.Condition.Hardware = new ConfigJSON_3.ConditionHardware();
      // DeviceId is 1-based: deviceIndex 0 becomes 1. The sum is an int, so 255 gives 256 rather
      // than wrapping.
      mapping.Condition.Hardware.DeviceId = deviceIndex + 1;
      mapping.Condition.Hardware.Stick = stickName;
      mapping.Condition.Hardware.Axis = stickAxis;
      if (mapping.Hardware == null)
        mapping.Hardware = new ConfigJSON_3.MappingHardware();
      mapping.Hardware.Unmap = true;
      return mapping;
    }

    /// <summary>
    /// Builds a mapping that sends one source stick axis to a target stick axis. Inverted is
    /// written only when true, so a plain remap leaves it unset. Using the same stick and axis as
    /// both source and target, with inverted true, expresses a plain axis inversion.
    /// </summary>
    private ConfigJSON_3.Mapping PrepareStickAxisRemapMapping(byte deviceIndex, ConfigJSON_3.StickEnum stickNameSrc, ConfigJSON_3.Axis stickAxisSrc, ConfigJSON_3.StickEnum stickNameDst, ConfigJSON_3.Axis stickAxisDst, bool inverted, bool isShift, int shiftNum = 1)
    {
      var mapping = new ConfigJSON_3.Mapping();
      if (mapping.Condition == null)
        mapping.Condition = new ConfigJSON_3.Condition();
      if (isShift)
        mapping.Condition.ShiftId = shiftNum;
      if (mapping.Condition.Hardware == null)
        mapping.Condition.Hardware = new ConfigJSON_3.ConditionHardware();
      mapping.Condition.Hardware.DeviceId = deviceIndex + 1;
      mapping.Condition.Hardware.Stick = stickNameSrc;
      mapping.Condition.Hardware.Axis = stickAxisSrc;
      if (mapping.Hardware == null)
        mapping.Hardware = new ConfigJSON_3.MappingHardware();
      mapping.Hardware.Stick = stickNameDst;
      mapping.Hardware.Axis = stickAxisDst;
      if (inverted)
        mapping.Hardware.Inverted = true;

      return mapping;
    }

    /// <summary>
    /// Appends stick mappings for one binding collection, and does nothing if there is no JSON
    /// root. If the mapping list is null, the mappings are still built but the ?. calls drop them.
    /// Unmap entries come first, one per axis of each unmapped stick. Remap entries for swaps and
    /// inversions follow. The additional stick is unmapped only when it is not in native mode.
    /// </summary>
    private void WriteStickHardware(byte deviceIndex, BaseXBBindingCollection bindings, bool isShift, int shiftNum = 1)
    {
      var json = JsonGet();
      if (json == null)
        return;

      var mappingList = JsonGetMappingList(ref json);

      ConfigJSON_3.Mapping mapping;
      ConfigJSON_3.Mapping mapping2;
      ConfigJSON_3.Mapping mapping3;
      ConfigJSON_3.Mapping mapping4;

      if (bindings.LeftStickDirectionalGroup.IsUnmapped)
      {
        mapping = PrepareStickAxisUnmapMapping(deviceIndex, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.X, isShift, shiftNum);
        mappingList?.Add(mapping);
        mapping2 = PrepareStickAxisUnmapMapping(deviceIndex, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.Y, isShift, shiftNum);
        mappingList?.Add(mapping2);
      }

      if (bindings.RightStickDirectionalGroup.IsUnmapped)
      {
        mapping3 = PrepareStickAxisUnmapMapping(deviceIndex, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.X, isShift, shiftNum);
        mappingList?.Add(mapping3);
        mapping4 = PrepareStickAxisUnmapMapping(deviceIndex, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.Y, isShift, shiftNum);
        mappingList?.Add(mapping4);
      }

      if (!bindings.AdditionalStickDirectionalGroup.IsNativeMode && bindings.AdditionalStickDirectionalGroup.IsUnmapped)
      {
        var mapping5 = PrepareStickAxisUnmapMapping(deviceIndex, ConfigJSON_3.StickEnum.Additional, ConfigJSON_3.Axis.X, isShift, shiftNum);
        mappingList?.Add(mapping5);
        var mapping6 = PrepareStickAxisUnmapMapping(deviceIndex, ConfigJSON_3.StickEnum.Additional, ConfigJSON_3.Axis.Y, isShift, shiftNum);
        mappingList?.Add(mapping6);
      }

      // The main layer always gets remap entries. A shift layer gets them only when some stick
      // group has a virtual direction mapping present, and the additional stick counts here only
      // outside native mode.
      if (!isShift || (isShift && (bindings.LeftStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent ||
        bindings.RightStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent ||
        (!bindings.AdditionalStickDirectionalGroup.IsNativeMode && bindings.AdditionalStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent))))
      {
        // Without a swap, only inverted axes produce an entry, as a self-remap; a stick with no
        // inversion adds nothing.
        if (!bindings.IsLeftStickSwapped)
        {
          if (bindings.IsLeftStickXInverted)
          {
            var mapping7 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.X, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.X, true, isShift, shiftNum);
            mappingList?.Add(mapping7);
          }

          if (bindings.IsLeftStickYInverted)
          {
            var mapping8 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.Y, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.Y, true, isShift, shiftNum);
            mappingList?.Add(mapping8);
          }
        }
        else
        {
          // With a swap, both axes are always sent to the other stick, each carrying its own
          // inversion flag. Example: left swapped with X inverted and Y not gives Left.X→Right.X
          // inverted and Left.Y→Right.Y plain.
          if (bindings.IsLeftStickXInverted)
          {
            var mapping9 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.X, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.X, true, isShift, shiftNum);
            mappingList?.Add(mapping9);
          }
          else
          {
            var mapping10 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.X, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.X, false, isShift, shiftNum);
            mappingList?.Add(mapping10);
          }

          if (bindings.IsLeftStickYInverted)
          {
            var mapping11 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.Y, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.Y, true, isShift, shiftNum);
            mappingList?.Add(mapping11);
          }
          else
          {
            var mapping12 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.Y, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.Y, false, isShift, shiftNum);
            mappingList?.Add(mapping12);
          }
        }

        if (!bindings.IsRightStickSwapped)
        {
          if (bindings.IsRightStickXInverted)
          {
            var mapping13 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.X, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.X, true, isShift, shiftNum);
            mappingList?.Add(mapping13);
          }
          if (bindings.IsRightStickYInverted)
          {
            var mapping14 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.Y, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.Y, true, isShift, shiftNum);
            mappingList?.Add(mapping14);
          }
        }
        else
        {
          if (bindings.IsRightStickXInverted)
          {
            var mapping15 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.X, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.X, true, isShift, shiftNum);
            mappingList?.Add(mapping15);
          }
          else
          {
            var mapping16 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.X, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.X, false, isShift, shiftNum);
            mappingList?.Add(mapping16);
          }
          if (bindings.IsRightStickYInverted)
          {
            var mapping17 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.Y, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.Y, true, isShift, shiftNum);
            mappingList?.Add(mapping17);
          }
          else
          {
            var mapping18 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Right, ConfigJSON_3.Axis.Y, ConfigJSON_3.StickEnum.Left, ConfigJSON_3.Axis.Y, false, isShift, shiftNum);
            mappingList?.Add(mapping18);
          }
        }
        // The additional stick is never swapped. Its inversion checks, unlike its unmap check, do
        // not look at native mode.
        if (bindings.IsAdditionalStickXInverted)
        {
          var mapping19 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Additional, ConfigJSON_3.Axis.X, ConfigJSON_3.StickEnum.Additional, ConfigJSON_3.Axis.X, true, isShift, shiftNum);
          mappingList?.Add(mapping19);
        }
        if (bindings.IsAdditionalStickYInverted)
        {
          var mapping20 = PrepareStickAxisRemapMapping(deviceIndex, ConfigJSON_3.StickEnum.Additional, ConfigJSON_3.Axis.Y, ConfigJSON_3.StickEnum.Additional, ConfigJSON_3.Axis.Y, true, isShift, shiftNum);
          mappingList?.Add(mapping20);
        }
      }
    }

    /// <summary>
    /// Appends one mapping for a single button. The condition holds the device, the button id as
    /// its enum's integer value, and the button description when it is not empty. Unmapped or
    /// NotSelected targets set Unmap. A remapped binding with a non-null target writes the target's
    /// button id and description. A binding that is not remapped still appends a mapping with an
    /// empty Hardware part.
    /// </summary>
    private void WriteGamepadButtonHardware(byte deviceIndex, XBBinding binding, bool isShift, int shiftNum = 1)
    {
      var json = JsonGet();
      if (json == null)
        return;

      var mappingList = JsonGetMappingList(ref json);

      var mapping = new ConfigJSON_3.Mapping();
      if (mapping.Condition == null)
        mapping.Condition = new ConfigJSON_3.Condition();
      if (isShift)
        mapping.Condition.ShiftId = shiftNum;
      if (mapping.Condition.Hardware == null)
        mapping.Condition.Hardware = new ConfigJSON_3.ConditionHardware();
      mapping.Condition.Hardware.DeviceId = deviceIndex + 1;
      mapping.Condition.Hardware.ButtonId = (int)binding.GamepadButton;
      string gamepadButtonDescription = XBUtils.GetGamepadButtonDescription(binding.GamepadButton);
      if (gamepadButtonDescription != "")
        mapping.Condition.Hardware.Description = gamepadButtonDescription;
      if (mapping.Hardware == null)
        mapping.Hardware = new ConfigJSON_3.MappingHardware();
      // Static Equals is used, so a null RemapedTo reaches the later branches without throwing
      // here.
      if (Equals(binding.RemapedTo, GamepadButtonDescription.Unmapped) || Equals(binding.RemapedTo, GamepadButtonDescription.NotSelected))
      {
        mapping.Hardware.Unmap = true;
      }
      else if (binding.RemapedTo != null && binding.IsRemaped)
      {
        // When the source is a paddle whose target XBUtils.IsPaddleRemaped rejects, the method
        // returns before appending, so that paddle gets no mapping at all.
        if (XBUtils.IsPaddle(binding.GamepadButtonDescription) && !XBUtils.IsPaddleRemaped(binding.GamepadButtonDescription, binding.RemapedTo))
          return;

        mapping.Hardware.ButtonId = (int)binding.RemapedTo.Button;
        string Description = XBUtils.GetGamepadButtonDescription(binding.RemapedTo.Button);
        if (Description != "")
          mapping.Hardware.Description = Description;
      }
      mappingList?.Add(mapping);
    }

    /// <summary>
    /// Writes one binding collection's button and stick hardware mappings. For a shift collection
    /// the shift number comes from its ShiftModificatorNum; otherwise it is 1 and no ShiftId is
    /// written. Bindings for which IsHWMappingExist is false are skipped. The method always returns
    /// true.
    /// </summary>
    private bool WriteHardware(byte deviceIndex, BaseXBBindingCollection bindings)
    {
      var isShift = bindings.IsShiftCollection;
      int shiftNum = 1;
      if (isShift)
        shiftNum = ((ShiftXBBindingCollection)bindings).ShiftModificatorNum;

      foreach (var binding in bindings)
      {
        if (!IsHWMappingExist(binding))
          continue;

        if (
          (GamepadButton.BUTTON_1 <= binding.GamepadButton && binding.GamepadButton <= GamepadButton.BUTTON_14) // Exclude buttons and analog: extra buttons, left/right stic clicks
          || binding.GamepadButton == GamepadButton.BUTTON_9
          || binding.GamepadButton == GamepadButton.BUTTON_10
          )
        {
          // Inside the BUTTON_1 to BUTTON_14 branch, only BUTTON_9 and BUTTON_10 are written;
          // every other button in that range produces no mapping.
          if (binding.GamepadButton == GamepadButton.BUTTON_9)
          {
            // In a shift layer with the left stick swapped, BUTTON_9 remapped to the right stick
            // click is skipped. BUTTON_10 below has the mirrored rule.
            if (bindings.IsLeftStickSwapped && isShift && Equals(binding.RemapedTo, GamepadButtonDescription.RightStickClick))
            {
              continue;
            }
            WriteGamepadButtonHardware(deviceIndex, binding, isShift, shiftNum);
          }
          if (binding.GamepadButton == GamepadButton.BUTTON_10)
          {
            if (bindings.IsRightStickSwapped && isShift && Equals(binding.RemapedTo, GamepadButtonDescription.LeftStickClick))
            {
              continue;
            }
            WriteGamepadButtonHardware(deviceIndex, binding, isShift, shiftNum);
          }
        }
        else if (GamepadButton.BTN_LEFT_TRIGGER <= binding.GamepadButton && binding.GamepadButton <= GamepadButton.BTN_RIGHT_TRIGGER_ANALOG) // Exclude analog triggers
        {
          // In the trigger range only the two digital trigger buttons are written; the analog
          // entries are passed over.
          if (binding.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER
              || binding.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
            WriteGamepadButtonHardware(deviceIndex, binding, isShift, shiftNum);
        }
        else if (binding.GamepadButton != 0)
          WriteGamepadButtonHardware(deviceIndex, binding, isShift, shiftNum);
      }

      // Runs after the button loop, even when the collection is empty, so stick unmaps, swaps and
      // inversions are always considered.
      WriteStickHardware(deviceIndex, bindings, isShift, shiftNum);

      return true;
    }
  }
}
