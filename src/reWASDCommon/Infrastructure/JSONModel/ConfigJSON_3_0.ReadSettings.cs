/*
 * Converts the settings sections of a version 3.0 JSON config into the in-memory binding and
 * config objects: keyboard repeat, mouse, process and author metadata, virtual gamepad type and
 * flags, per-layer stick and gyro tuning, and LED colors. ReadSettings first writes fixed
 * defaults. It then lets the shared virtual-mouse block, then the selected hardware device's mouse
 * and keyboard blocks, then the config block overwrite them, so later sources win.
 * ReadVirtualDeviceSettings picks the virtual gamepad with Id 1, sets its type and flags, and
 * hands its default and shift stick lists to per-layer readers, with layer 0 taking the default
 * block. Most numeric settings are read the same way: a null or out-of-range JSON value leaves the
 * target's existing value untouched instead of failing. ReadOtherActivators turns an activator's
 * mode into a MacroSequence and passes it on to ReadOtherActivatorsContent.
 */
using JalraLia.NET.Common.ColorStuff;
using JalraLia.NET.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using reWASDCommon.Infrastructure.LED.Settings;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Utils.Wrappers;
using reWASDCommon.Infrastructure.Enums;
using System.Xml.Serialization;
using System.Windows.Media;
using System.IO.Compression;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Builds the MacroSequence for one activator of a button and passes it to
        /// ReadOtherActivatorsContent. ConvertToMacroSequenceType has already written the ref turbo
        /// and toggle flags when the turbo check returns early, so callers see those updated flags
        /// in that case. On every early return, macroSequence and mappingDescription keep whatever
        /// the caller passed in.
        /// </summary>
        private void ReadOtherActivators(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, ActivatorType activatorType,
            reWASDConfigJSON_3_0.Mapping refActivator, GamepadButton currButton, ref MacroSequence macroSequence, ref BaseRewasdMapping mappedKey,
            ref reWASDConfigJSON_3_0.JumpToLayer jumpToLayer, ref bool turboFlag, ref bool toggleFlag, ref string mappingDescription)
        {
            if (refActivator == null)
                return;

            // An activator with no mode yields an empty string, which the next check treats as
            // nothing to read.
            var tmp = refActivator.Condition?.Mask?.Activator?.Mode == null
                ? ""
                : ConvertModeToString(refActivator.Condition?.Mask?.Activator?.Mode);

            int macrorepeatcount = 1;
            int macrorepeatinterval = 0;
            int pausetime = 0;
            var result = IsConvertPauseUnitsToMs(ref rewasdJson);

            // A missing mode always ends the method here. hold_until_release is accepted only for
            // Long, Double, Triple and Start activators, so, for example, a Release activator with
            // that mode produces no sequence and leaves every ref argument unchanged.
            if (
                tmp == "" ||
                (
                    tmp == "hold_until_release"          && 
                    activatorType != ActivatorType.Long  &&
                    activatorType != ActivatorType.Double &&
                    activatorType != ActivatorType.Triple &&
                    activatorType != ActivatorType.Start
                )
               )
                return;

            // Derives the sequence type from mode, times, pause and delay. Through the refs it
            // also sets the turbo and toggle flags and the repeat count, interval and pause, which
            // hold 1, 0 and 0 before this call.
            var MacroSequenceType = ConvertToMacroSequenceType(refActivator.Condition?.Mask?.Activator?.Mode,
                refActivator.Condition?.Mask?.Activator?.Params?.times, refActivator.Condition?.Mask?.Activator?.Params?.pause,
                refActivator.Condition?.Mask?.Activator?.Params?.delay, ref turboFlag,
                ref toggleFlag, ref macrorepeatcount, ref macrorepeatinterval, ref pausetime);

            // When IsConvertPauseUnitsToMs reports that this config's pause units need converting,
            // the interval and pause are scaled by 10 to give milliseconds; for example, an
            // interval of 15 becomes 150.
            if (result)
            {
                macrorepeatinterval *= 10;
                pausetime *= 10;
            }
            // Start and Release activators never keep a toggle, whatever the mode produced.
            if(activatorType == ActivatorType.Start || activatorType == ActivatorType.Release)
            {
                toggleFlag = false;
            }
            // Turbo is kept only for Long, Double, Triple and Start. On any other activator the
            // method returns with turboFlag still true and no sequence built.
            if (
                turboFlag &&
                activatorType != ActivatorType.Long &&
                activatorType != ActivatorType.Double &&
                activatorType != ActivatorType.Triple &&
                activatorType != ActivatorType.Start)
            {
                return;
            }

            mappingDescription = !String.IsNullOrEmpty(refActivator.Description) ? refActivator.Description : "";

            // RepeatCount and RepeatInterval come from the converter, already scaled by the
            // pause-unit step above when that applied.
            macroSequence = new MacroSequence(currButton, MacroSequenceType, activatorType)
            {
                RepeatCount = macrorepeatcount,
                RepeatInterval = macrorepeatinterval
            };

            ReadOtherActivatorsContent(ref rewasdJson, activatorType, refActivator, macroSequence, ref mappedKey, ref jumpToLayer,
                ref turboFlag, ref toggleFlag, ref mappingDescription);
        }

        /// <summary>
        /// Maps a hardware keyboard repeat setting onto the virtual keyboard repeat type and value.
        /// Only four exact combinations are recognised: Fixed with 0, 50 or 10, and Random with 30,
        /// which gives Native. Any other mode or value leaves the current rate and value, such as
        /// the Native/10 defaults ReadSettings writes first.
        /// </summary>
        private void FillKeyboardSettings(reWASDConfigJSON_3_0.KeyboardConfig jsonKeyboardConfig, MainXBBindingCollection bindings)
        {
            if (jsonKeyboardConfig != null)
            {
                // Both parts must be present; a mode without a value, or a value without a mode,
                // is ignored.
                if (
                    jsonKeyboardConfig.RepeatMode != null
                    && jsonKeyboardConfig.RepeatValue != null
                   )
                {
                    var _RepeatMode = (reWASDConfigJSON_3_0.RepeatMode)jsonKeyboardConfig.RepeatMode;
                    var _RepeatValue = (long)jsonKeyboardConfig.RepeatValue;

                    if (
                        _RepeatMode == reWASDConfigJSON_3_0.RepeatMode.Fixed
                       )
                    {
                        // Fixed value 0 maps to Disabled, 50 maps to Slow and 10 maps to Fast.
                        // The stored repeat value is the raw number in every case.
                        if (
                            _RepeatValue == 0
                           )
                        {
                            bindings.VirtualKeyboardRepeatRate = KeyboardRepeatType.Disabled;
                            bindings.VirtualKeyboardRepeatValue = (ushort)_RepeatValue;
                        }

                        if (
                            _RepeatValue == 50
                           )
                        {
                            bindings.VirtualKeyboardRepeatRate = KeyboardRepeatType.Slow;
                            bindings.VirtualKeyboardRepeatValue = (ushort)_RepeatValue;
                        }

                        if (
                            _RepeatValue == 10
                           )
                        {
                            bindings.VirtualKeyboardRepeatRate = KeyboardRepeatType.Fast;
                            bindings.VirtualKeyboardRepeatValue = (ushort)_RepeatValue;
                            return;
                        }
                    }
                    else
                    if (
                        _RepeatMode == reWASDConfigJSON_3_0.RepeatMode.Random
                       )
                    {
                        // Random mode is recognised only with the value 30, which selects the
                        // Native rate and keeps 30 as the stored value.
                        if (
                            _RepeatValue == 30
                           )
                        {
                            bindings.VirtualKeyboardRepeatRate = KeyboardRepeatType.Native;
                            bindings.VirtualKeyboardRepeatValue = (ushort)_RepeatValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies mouse settings from one JSON block, each field independently. ReadSettings calls
        /// this first with the virtual mouse block and then with the device's hardware block, so a
        /// valid hardware value overrides the virtual one, while an invalid one leaves the earlier
        /// value.
        /// </summary>
        private void FillMouseSettings(reWASDConfigJSON_3_0.MouseConfig jsonMouseConfig, MainXBBindingCollection bindings)
        {
            if (jsonMouseConfig != null)
            {
                if (jsonMouseConfig.Sensitivity != null)
                {
                    var _MouseSensitivity = (ushort)jsonMouseConfig.Sensitivity;

                    // Sensitivity must be 1..100; 0 or anything above 100 keeps the current value.
                    if (
                        _MouseSensitivity > 0 &&
                        _MouseSensitivity <= 100
                       )
                    {
                        bindings.MouseSensitivity = (ushort)_MouseSensitivity;
                    }
                }

                if (jsonMouseConfig.Deflection != null)
                {
                    var _MouseDeflection = (ushort)jsonMouseConfig.Deflection;

                    // Deflection accepts 1..16.
                    if (
                        _MouseDeflection > 0 &&
                        _MouseDeflection <= 16
                       )
                    {
                        bindings.MouseDeflection = (ushort)_MouseDeflection;
                    }
                }

                if (jsonMouseConfig.WheelDeflection != null)
                {
                    var _WheelDeflection = (ushort)jsonMouseConfig.WheelDeflection;
                    
                    // Wheel deflection also accepts 1..16.
                    if (
                        _WheelDeflection > 0 &&
                        _WheelDeflection <= 16
                       )
                    {
                        bindings.WheelDeflection = (ushort)_WheelDeflection;
                    }
                }

                if (jsonMouseConfig.Acceleration != null)
                {
                    var _MouseAcceleration = (ushort)jsonMouseConfig.Acceleration;

                    // Unlike the other mouse fields, acceleration accepts 0, so its range is
                    // 0..16.
                    if (
                        _MouseAcceleration <= 16
                       )
                    {
                        bindings.MouseAcceleration = (ushort)_MouseAcceleration;
                    }
                }
            }
        }

        /// <summary>
        /// Copies config-level metadata, and changes nothing when the config section is missing.
        /// ProcessNames is replaced, not merged: the list is created if missing, emptied, then
        /// refilled with the non-empty names from JSON, so an absent or empty JSON list leaves it
        /// empty. Comment, Author and Description are overwritten only by non-empty strings.
        /// </summary>
        private void ReadConfigSettings(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, MainXBBindingCollection bindings)
        {
            var rewasdJsonConfig = JsonGetConfig(ref rewasdJson);

            if (rewasdJsonConfig != null)
            {
                if (bindings.ProcessNames == null)
                    bindings.ProcessNames = new List<string>();
                bindings.ProcessNames.Clear();

                if (rewasdJsonConfig.ProcessNames?.Count > 0)
                {
                    foreach (var item in rewasdJsonConfig.ProcessNames)
                    {
                        if (!String.IsNullOrEmpty(item))
                            bindings.ProcessNames.Add(item);
                    }
                }

                if (
                    !String.IsNullOrEmpty(rewasdJsonConfig.Comment)
                   )
                {
                    bindings.Comment = rewasdJsonConfig.Comment;
                }

                // AppName is chosen in this order: the JSON AppName, then the text after the fixed
                // prefix in the comment (for example "Custom configuration to play My Game" gives
                // "My Game"), then "Game". The comment checked may be one kept from before, if the
                // JSON comment was empty.
                if (
                    !String.IsNullOrEmpty(rewasdJsonConfig.AppName)
                    )
                {
                    bindings.AppName = rewasdJsonConfig.AppName;
                }
                else
                if (
                    bindings.Comment != null
                    && bindings.Comment.StartsWith("Custom configuration to play ")
                   )
                {
                    var tmp = bindings.Comment;
                    bindings.AppName = tmp.Remove(0, "Custom configuration to play ".Length);
                }
                else
                {
                    bindings.AppName = "Game";
                }

                if (
                    !String.IsNullOrEmpty(rewasdJsonConfig.Author)
                   )
                {
                    bindings.Author = rewasdJsonConfig.Author;
                }

                if (
                    !String.IsNullOrEmpty(rewasdJsonConfig.Description)
                   )
                {
                    bindings.Description = rewasdJsonConfig.Description;
                }
            }
        }

        /// <summary>
        /// Fills the bindings for the hardware device at deviceIndex. Defaults are written first so
        /// every setting has a value even when the JSON has none or an out-of-range one. The order
        /// of the later calls sets precedence: virtual mouse, then hardware mouse and keyboard,
        /// then config metadata.
        /// </summary>
        private void ReadSettings(byte deviceIndex, ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, MainXBBindingCollection bindings)
        {
            if (rewasdJson == null ||
                bindings == null)
                return;

            // Each default lies inside the range FillMouseSettings accepts for that field, so it
            // matches a value a valid JSON entry could also set.
            bindings.MouseSensitivity = 4;
            bindings.MouseDeflection = 8;
            bindings.MouseAcceleration = 8;
            bindings.WheelDeflection = 13;
            bindings.VirtualKeyboardRepeatRate = KeyboardRepeatType.Native;
            bindings.VirtualKeyboardRepeatValue = 10;

            var jsonVirtualMouseConfig = JsonGetDevicesVirtualMouseConfig(ref rewasdJson);
            FillMouseSettings(jsonVirtualMouseConfig, bindings);

            var deviceHardwareList = JsonGetDevicesHardwareList(ref rewasdJson);

            if (
                deviceHardwareList != null &&
                deviceHardwareList.Count > 0
               )
            {
                // Picks the hardware entry for deviceIndex; a null result skips both the mouse and
                // keyboard blocks through the null-conditional checks below.
                var jsonDeviceHardware = JsonGetDeviceHardware(deviceIndex, ref deviceHardwareList);

                if (jsonDeviceHardware?.Mouse?.Config != null)
                {
                    FillMouseSettings(jsonDeviceHardware.Mouse.Config, bindings);
                }

                if (jsonDeviceHardware?.Keyboard?.Config != null)
                {
                    FillKeyboardSettings(jsonDeviceHardware.Keyboard.Config, bindings);
                }
            }

            // Runs even when there is no hardware list, so process names and app name are still
            // filled.
            ReadConfigSettings(ref rewasdJson, bindings);
        }

        /// <summary>
        /// Copies gyro tuning from the JSON entry named Gyro. Each value is taken only when present
        /// and no larger than its limit: 300 for both deflections, 256 for acceleration and 2000
        /// for the multiplier. Otherwise the existing value stays.
        /// </summary>
        private void ReadVirtualDeviceGyroSettingsInternal(reWASDConfigJSON_3_0.VirtualStick jsonVirtualGyro,
            VirtualGyroSettings virtualGyroSettings)
        {
            if (
                jsonVirtualGyro == null ||
                virtualGyroSettings == null
               )
                return;

            if (jsonVirtualGyro.InitialDeflection != null &&
                jsonVirtualGyro.InitialDeflection != null)
            {
                var _InitialDeflection = (long)jsonVirtualGyro.InitialDeflection;
                if (
                    _InitialDeflection <= 300
                   )
                {
                    virtualGyroSettings.InitialDeflection = (uint)_InitialDeflection;
                }
            }

            if (jsonVirtualGyro.MaxDeflection != null &&
                jsonVirtualGyro.MaxDeflection != null)
            {
                var _MaxDeflection = (long)jsonVirtualGyro.MaxDeflection;
                if (
                    _MaxDeflection <= 300
                   )
                {
                    virtualGyroSettings.MaxDeflection = (uint)_MaxDeflection;
                }
            }

            if (jsonVirtualGyro.Acceleration != null &&
                jsonVirtualGyro.Acceleration != null)
            {
                var _Acceleration = (long)jsonVirtualGyro.Acceleration;
                if (
                    _Acceleration <= 256
                   )
                {
                    virtualGyroSettings.Acceleration = (uint)_Acceleration;
                }
            }

            if (jsonVirtualGyro.MultiplierX != null &&
                jsonVirtualGyro.MultiplierX != null)
            {
                var _MultiplierX = (long)jsonVirtualGyro.MultiplierX;
                if (
                    _MultiplierX <= 2000
                   )
                {
                    virtualGyroSettings.MultiplierX = (uint)_MultiplierX;
                    // A multiplier of 0 is replaced with 300, so an accepted MultiplierX never
                    // ends up as 0.
                    if (virtualGyroSettings.MultiplierX == 0)
                    {
                        virtualGyroSettings.MultiplierX = 300;
                    }
                }
            }
        }

        /// <summary>
        /// Copies one stick's tuning. Each Y value first copies the X value just read. A JSON Y
        /// value replaces it only when it differs from X and is within the same limit, and each
        /// such difference clears IsRadial. IsRadial is never set to true here, so a stick that
        /// arrives non-radial stays that way.
        /// </summary>
        private void ReadVirtualDeviceStickSettingsInternal(reWASDConfigJSON_3_0.VirtualStick jsonVirtualStick, VirtualStickSettings virtualStickSettings, bool externalNintendoSwitchPro)
        {
            if (
                jsonVirtualStick == null ||
                virtualStickSettings == null
               )
                return;

            if (jsonVirtualStick.InitialDeflection != null &&
                jsonVirtualStick.InitialDeflection != null)
            {
                var _InitialDeflection = (long)jsonVirtualStick.InitialDeflection;
                if (
                    _InitialDeflection <= 32768
                   )
                {
                    virtualStickSettings.InitialDeflection = (uint)_InitialDeflection;
                }
            }

            // This copy runs after X is read, so Y inherits the new X. For example,
            // InitialDeflection 8000 with InitialDeflectionY 8000 leaves Y at 8000 and IsRadial
            // untouched, while InitialDeflectionY 12000 sets Y to 12000 and clears IsRadial.
            virtualStickSettings.InitialDeflectionY = virtualStickSettings.InitialDeflection;
            if (jsonVirtualStick.InitialDeflectionY != null &&
                jsonVirtualStick.InitialDeflectionY != null)
            {
                var _InitialDeflectionY = (long)jsonVirtualStick.InitialDeflectionY;
                if (
                    _InitialDeflectionY != virtualStickSettings.InitialDeflection &&
                    _InitialDeflectionY <= 32768
                   )
                {
                    virtualStickSettings.InitialDeflectionY = (uint)_InitialDeflectionY;

                    if (_InitialDeflectionY != virtualStickSettings.InitialDeflection)
                    {
                        virtualStickSettings.IsRadial = false;
                    }
                }
            }

            if (jsonVirtualStick.MaxDeflection != null &&
                jsonVirtualStick.MaxDeflection != null)
            {
                var _MaxDeflection = (long)jsonVirtualStick.MaxDeflection;
                if (
                    _MaxDeflection <= 32768
                   )
                {
                    virtualStickSettings.MaxDeflection = (uint)_MaxDeflection;
                }
            }

            // MaxDeflection has no separate Y value in this reader, so MaxDeflectionY always
            // mirrors it.
            virtualStickSettings.MaxDeflectionY = virtualStickSettings.MaxDeflection;

            if (jsonVirtualStick.InitialSpeed != null &&
                jsonVirtualStick.InitialSpeed != null)
            {
                var _InitialSpeed = (long)jsonVirtualStick.InitialSpeed;
                if (
                    _InitialSpeed <= 16
                   )
                {
                    virtualStickSettings.InitialSpeed = (uint)_InitialSpeed;
                }
            }

            // The Y speed starts as the X speed; a different Y value of at most 16 replaces it and
            // clears IsRadial.
            virtualStickSettings.InitialSpeedY = virtualStickSettings.InitialSpeed;
            if (jsonVirtualStick.InitialSpeedY != null &&
                jsonVirtualStick.InitialSpeedY != null)
            {
                var _InitialSpeedY = (long)jsonVirtualStick.InitialSpeedY;
                if (
                    _InitialSpeedY != virtualStickSettings.InitialSpeed &&
                    _InitialSpeedY <= 16
                   )
                {
                    virtualStickSettings.InitialSpeedY = (uint)_InitialSpeedY;

                    if (_InitialSpeedY != virtualStickSettings.InitialSpeed)
                    {
                        virtualStickSettings.IsRadial = false;
                    }
                }
            }

            if (jsonVirtualStick.Acceleration != null &&
                jsonVirtualStick.Acceleration != null)
            {
                var _Acceleration = (long)jsonVirtualStick.Acceleration;
                if (
                    _Acceleration <= 4
                   )
                {
                    virtualStickSettings.Acceleration = (uint)_Acceleration;
                }
            }

            // Acceleration and its Y value are both capped at 4, with the same
            // mirror-then-override rule.
            virtualStickSettings.AccelerationY = virtualStickSettings.Acceleration;
            if (jsonVirtualStick.AccelerationY != null &&
                jsonVirtualStick.AccelerationY != null)
            {
                var _AccelerationY = (long)jsonVirtualStick.AccelerationY;
                if (
                    _AccelerationY != virtualStickSettings.Acceleration &&
                    _AccelerationY <= 4
                   )
                {
                    virtualStickSettings.AccelerationY = (uint)_AccelerationY;

                    if (_AccelerationY != virtualStickSettings.Acceleration)
                    {
                        virtualStickSettings.IsRadial = false;
                    }
                }
            }

            if (jsonVirtualStick.MultiplierX != null &&
                jsonVirtualStick.MultiplierX != null)
            {
                var _MultiplierX = (long)jsonVirtualStick.MultiplierX;
                if (
                    _MultiplierX <= 5
                   )
                {
                    virtualStickSettings.MultiplierX = (uint)_MultiplierX;
                }
            }

            // Multipliers are capped at 5 on both axes, with the same mirror-then-override rule.
            virtualStickSettings.MultiplierY = virtualStickSettings.MultiplierX;
            if (jsonVirtualStick.MultiplierY != null &&
                jsonVirtualStick.MultiplierY != null)
            {
                var _MultiplierY = (long)jsonVirtualStick.MultiplierY;
                if (
                    _MultiplierY != virtualStickSettings.MultiplierX &&
                    _MultiplierY <= 5
                   )
                {
                    virtualStickSettings.MultiplierY = (uint)_MultiplierY;
                    if (_MultiplierY != virtualStickSettings.MultiplierX)
                    {
                        virtualStickSettings.IsRadial = false;
                    }
                }
            }

            // The flash deadzone is read only when the caller says the virtual pad is an external
            // Nintendo Switch Pro, and only up to 1500. ReadVirtualDeviceSticksSettings passes
            // that flag for the default layer only.
            if (externalNintendoSwitchPro)
            {
                if (jsonVirtualStick.FlashDeadzone != null &&
                    jsonVirtualStick.FlashDeadzone != null)
                {
                    var _FlashBackDeadzone = (long)jsonVirtualStick.FlashDeadzone;
                    if (
                        _FlashBackDeadzone <= 1500
                       )
                    {
                        virtualStickSettings.NintendoSwitchProStickFlashDeadzone = (ushort)_FlashBackDeadzone;
                    }
                }
            }

            // Any curve data switches the stick to square mode and replaces its square settings.
            // The Name picks which stick's curve is built: Right for the right stick, Left for
            // anything else.
            if (jsonVirtualStick.Curves != null)
            {
                virtualStickSettings.IsSquared = true;

                var stickDeflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(
                    GetStickDeflection(jsonVirtualStick.Curves,
                    jsonVirtualStick.Name == reWASDConfigJSON_3_0.LeftRightEnum.Right ? Stick.Right : Stick.Left));
                virtualStickSettings.SquareSettings = stickDeflection;
            }
        }

        /// <summary>
        /// Routes the Left, Right and Gyro entries of a stick list to the matching settings of one
        /// layer. Find takes the first entry with each name, so later duplicates are ignored, and a
        /// missing entry leaves that stick or the gyro unchanged.
        /// </summary>
        private void ReadVirtualDeviceSticksSettingsInternal(List<reWASDConfigJSON_3_0.VirtualStick> jsonVirtualSticks,
            VirtualDeviceSettings virtualDeviceSettings, bool externalNintendoSwitchPro = false)
        {
            if (
                jsonVirtualSticks == null ||
                virtualDeviceSettings == null
               )
                return;

            var jsonVirtualLeftStick = jsonVirtualSticks.Find(x => x.Name == reWASDConfigJSON_3_0.LeftRightEnum.Left);
            if (
                jsonVirtualLeftStick != null
                )
            {
                ReadVirtualDeviceStickSettingsInternal(jsonVirtualLeftStick, virtualDeviceSettings.VirtualLeftStick, externalNintendoSwitchPro);
            }

            var jsonVirtualRightStick = jsonVirtualSticks.Find(x => x.Name == reWASDConfigJSON_3_0.LeftRightEnum.Right);
            if (
                jsonVirtualRightStick != null
                )
            {
                ReadVirtualDeviceStickSettingsInternal(jsonVirtualRightStick, virtualDeviceSettings.VirtualRightStick, externalNintendoSwitchPro);
            }

            var jsonVirtualGyro = jsonVirtualSticks.Find(x => x.Name == reWASDConfigJSON_3_0.LeftRightEnum.Gyro);
            if (
                jsonVirtualGyro != null
                )
            {
                ReadVirtualDeviceGyroSettingsInternal(jsonVirtualGyro, virtualDeviceSettings.VirtualGyro);
            }
        }

        /// <summary>
        /// Applies the default stick block to layer 0 and each shift block to the layer numbered by
        /// its ShiftId. Shifts with ShiftId 0 or without sticks are dropped by the filter, so they
        /// cannot overwrite layer 0. A ShiftId past the current count grows the layers to ShiftId +
        /// 1 first; for example, ShiftId 3 with 2 layers calls SetLayersCount(4).
        /// </summary>
        private void ReadVirtualDeviceSticksSettings(ref reWASDConfigJSON_3_0.GamepadElement virtualGamepad, ConfigData configData, bool externalNintendoSwitchPro)
        {
            if (virtualGamepad.Default != null)
            {
                if (virtualGamepad.Default.Sticks?.Count > 0)
                {
                    // AdditionalData[0] must already exist. The Switch Pro flag is passed only
                    // here, so shift layers never read the flash deadzone.
                    ReadVirtualDeviceSticksSettingsInternal(virtualGamepad.Default.Sticks, configData.AdditionalData[0].VirtualDeviceSettings,
                        externalNintendoSwitchPro);
                }
            }

            if (virtualGamepad.Shifts != null)
            {
                var gamepadShifts = virtualGamepad.Shifts
                    .Where(x => x.ShiftId > 0 && x.Sticks?.Count > 0)
                    .ToList();

                foreach (var virtualGamepadShift in gamepadShifts)
                {
                    var jsonVirtualSticks = virtualGamepadShift.Sticks;
                    if (jsonVirtualSticks != null)
                    {
                        var layerIndex = (int)virtualGamepadShift.ShiftId;

                        if (
                            layerIndex >= configData.LayersCount
                           )
                        {
                            configData.SetLayersCount(layerIndex + 1);
                        }

                        // Checked again after the resize; if the count still does not cover the
                        // index, the exception ends the loop and ReadVirtualDeviceSettings traces
                        // it, skipping any remaining shifts.
                        if (
                            layerIndex < configData.LayersCount
                           )
                        {
                            ReadVirtualDeviceSticksSettingsInternal(jsonVirtualSticks, configData.AdditionalData[layerIndex].VirtualDeviceSettings);
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException($"ReadVirtualDeviceSticksSettings: Invalid LayerIndex: {layerIndex}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the six known JSON LED modes one to one; any other value falls back to Solid.
        /// </summary>
        private LEDColorMode LedConvertMode(reWASDConfigJSON_3_0.LedDefaultMode ledColorMode)
        {
            switch (ledColorMode)
            {
                case reWASDConfigJSON_3_0.LedDefaultMode.Solid:
                    return LEDColorMode.Solid;
                case reWASDConfigJSON_3_0.LedDefaultMode.Shimmer:
                    return LEDColorMode.Shimmer;
                case reWASDConfigJSON_3_0.LedDefaultMode.Heartbeat:
                    return LEDColorMode.Heartbeat;
                case reWASDConfigJSON_3_0.LedDefaultMode.Stroboscope:
                    return LEDColorMode.Stroboscope;
                case reWASDConfigJSON_3_0.LedDefaultMode.Rainbow:
                    return LEDColorMode.Rainbow;
                case reWASDConfigJSON_3_0.LedDefaultMode.Breath:
                    return LEDColorMode.Breath;
            }

            return LEDColorMode.Solid;
        }

        /// <summary>
        /// Sets one layer's LED mode, loop flag and color. A null loop reads as false. The color is
        /// taken only from the first color entry, and only when that entry has exactly three
        /// components, which are read as red, green and blue and cast to bytes; otherwise the
        /// current color stays.
        /// </summary>
        private void ReadLEDSettingsInternal(LEDSettingsBasic ledSettingsPerCollection, reWASDConfigJSON_3_0.LedShiftElement ledShiftElement)
        {
            ledSettingsPerCollection.LEDColorMode = LedConvertMode(ledShiftElement.Mode);
            ledSettingsPerCollection.IsLoop = ledShiftElement.Loop != null && (bool)ledShiftElement.Loop;

            if (ledShiftElement.Colors?.Count > 0)
            {
                if (ledShiftElement.Colors[0]?.Count == 3)
                {
                    var gammaColor = System.Windows.Media.Color.FromRgb((byte)ledShiftElement.Colors[0][0],
                    (byte)ledShiftElement.Colors[0][1], (byte)ledShiftElement.Colors[0][2]);

                    ledSettingsPerCollection.LEDColor = new zColor(gammaColor);
                }
            }
        }

        /// <summary>
        /// Reads the LED block: the default entry configures layer 0, then each shift entry
        /// configures the layer at its ShiftId. Shift entries whose ShiftId is not below
        /// AdditionalData.Count are skipped, unlike the stick reader, which grows the layers.
        /// Because shifts run after the default, a shift entry with ShiftId 0 overrides the default
        /// on layer 0.
        /// </summary>
        private void ReadLEDSettings(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, ConfigData configData)
        {
            if (rewasdJson == null ||
                configData == null)
                return;

            var configJsonLed = JsonGetConfigLedClass(ref rewasdJson);
            if (configJsonLed == null)
                return;

            var configJsonLedDefault = JsonGetConfigLedDefaultClass(ref configJsonLed);
            if (configJsonLedDefault != null)
            {
                configData.AdditionalData[0].LEDSettings.LEDColorMode                   = LedConvertMode(configJsonLedDefault.Mode);
                configData.AdditionalData[0].LEDSettings.IsLoop                         = configJsonLedDefault.Loop != null && (bool)configJsonLedDefault.Loop;

                if (configJsonLedDefault.Colors?.Count > 0)
                {
                    // Same three-component rule as ReadLEDSettingsInternal.
                    if (configJsonLedDefault.Colors[0]?.Count == 3)
                    {
                        var gammaColor = System.Windows.Media.Color.FromRgb((byte)configJsonLedDefault.Colors[0][0],
                            (byte)configJsonLedDefault.Colors[0][1], (byte)configJsonLedDefault.Colors[0][2]);
                        configData.AdditionalData[0].LEDSettings.LEDColor               = new zColor(gammaColor);
                    }
                }
            }

            var configJsonLedShiftElements = JsonGetConfigLedShiftElementList(ref configJsonLed);
            // A missing shift list ends the method after the default has already been applied.
            if (configJsonLedShiftElements == null)
                return;

            foreach (var item in configJsonLedShiftElements)
            {
                if ((int)item.ShiftId < configData.AdditionalData.Count)
                {
                    var layer = configData.AdditionalData[(int)item.ShiftId];
                    ReadLEDSettingsInternal(layer.LEDSettings, item);
                }
            }
        }

        /// <summary>
        /// Reads only the virtual gamepad with Id 1 and ignores other entries. It sets the gamepad
        /// type, the external, UDP and virtual USB hub flags, and the performance level, then reads
        /// the per-layer stick settings.
        /// </summary>
        private void ReadVirtualDeviceSettings(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, ConfigData configData)
        {
            if (
                   rewasdJson == null ||
                   configData == null
               )
                return;

            var jsonVirtualGamepadList = JsonGetDevicesVirtualGamepad(ref rewasdJson);
            if (
                   jsonVirtualGamepadList != null &&
                   jsonVirtualGamepadList.Count > 0
               )
            {
                var virtualGamepad = jsonVirtualGamepadList.Find(x => x.Id == 1);
                if (
                       virtualGamepad != null
                   )
                {

                    // A type not listed here leaves VirtualGamepadType as it was.
                    switch (virtualGamepad.Type)
                    {
                        case reWASDConfigJSON_3_0.GamepadType.The360:
                            {
                                configData.VirtualGamepadType = VirtualGamepadType.Xbox360;
                            }
                            break;
                        case reWASDConfigJSON_3_0.GamepadType.Ds4:
                            {
                                configData.VirtualGamepadType = VirtualGamepadType.SonyDualshock4;
                            }
                            break;
                        case reWASDConfigJSON_3_0.GamepadType.Ds3:
                            {
                                configData.VirtualGamepadType = VirtualGamepadType.SonyDualshock3;
                            }
                            break;
                        case reWASDConfigJSON_3_0.GamepadType.XboxOneBT:
                            {
                                configData.VirtualGamepadType = VirtualGamepadType.XboxOneBT;
                            }
                            break;
                        case reWASDConfigJSON_3_0.GamepadType.NintendoSwitchPro:
                            {
                                configData.VirtualGamepadType = VirtualGamepadType.NintendoSwitchPro;
                                break;
                            }
                    }

                    // External is honored only when the type is one of the five mapped types. This
                    // method only ever sets IsExternal to true, never back to false.
                    if (
                        virtualGamepad.External != null &&
                        (bool)virtualGamepad.External
                        )
                    {
                        if (
                            configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock4
                            || configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock3
                            || configData.VirtualGamepadType == VirtualGamepadType.XboxOneBT
                            || configData.VirtualGamepadType == VirtualGamepadType.NintendoSwitchPro
                            || configData.VirtualGamepadType == VirtualGamepadType.Xbox360
                            )
                            configData.IsExternal = true;
                    }

                    // UDP and the virtual USB hub apply only to a non-external DualShock 4, so
                    // these checks depend on IsExternal having been set just above.
                    if (
                        virtualGamepad.Udp != null &&
                        (bool) virtualGamepad.Udp &&
                        !configData.IsExternal &&
                        configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock4
                       )
                    {
                        configData.IsUdpPresent = true;
                    }

                    if (
                        virtualGamepad.VirtualUsbHub != null &&
                        (bool)virtualGamepad.VirtualUsbHub &&
                        !configData.IsExternal &&
                        configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock4
                        )
                    {
                        configData.IsVirtualUsbHubPresent = true;
                    }

                    // Performance is High only when the JSON says High; a missing value or any
                    // other value gives Normal.
                    if (
                        virtualGamepad.VirtualDevicePerformance != null &&
                        virtualGamepad.VirtualDevicePerformance == reWASDConfigJSON_3_0.VirtualDevicePerformanceType.High
                       )
                    {
                        configData.VirtualDevicePerformance = Performance.High;
                    }
                    else
                    {
                        configData.VirtualDevicePerformance = Performance.Normal;
                    }

                    // Stick errors, including the ArgumentOutOfRangeException for an unusable
                    // layer index, are traced and swallowed, so the type and flags set above
                    // survive a partial stick read.
                    try
                    {
                        // The flash deadzone flag is true only for an external Nintendo Switch Pro
                        // pad.
                        ReadVirtualDeviceSticksSettings(ref virtualGamepad, configData, configData.IsExternal && configData.VirtualGamepadType == VirtualGamepadType.NintendoSwitchPro);
                    }
                    catch (Exception ex)
                    {
                        Tracer.TraceException(ex, "ReadVirtualDeviceSettings");
                        Tracer.TraceWrite($"reWASDconfigWrapper_3.0_read: ReadVirtualDeviceSticksSettings failed");
                    }
                }
            }
        }
    }
}
