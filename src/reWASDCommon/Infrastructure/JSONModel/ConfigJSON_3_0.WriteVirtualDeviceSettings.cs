/*
 * Writes the virtual gamepad and per-device mask settings of a ConfigData into the 3.0 JSON model
 * fetched through JsonGet. WriteVirtualDeviceSettings builds a single virtual gamepad element with
 * Id 1 and fills its stick and gyro blocks from each AdditionalData layer. WriteMaskDevices walks
 * every layer's mask conditions and, through WriteMaskDevicesInternal, obtains gamepad, keyboard
 * and mouse hardware entries. It copies keyboard repeat and mouse settings onto them with
 * WriteKeyboardSettings and WriteMouseSettings, gated by the Native check and
 * IsMouseSettingsDefaults. Failures return false, the mask path after writing a trace line, and a
 * ref totalDevices counter only grows across calls.
 */
#region

using System;
using System.Collections.Generic;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Services;

#endregion

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Returns false only when the JSON root or the virtual gamepad list cannot be obtained.
        /// Otherwise it returns true whether it adds a new element or finds an Id 1 element already
        /// present.
        /// </summary>
        private bool WriteVirtualDeviceSettings(ConfigData configData)
        {
            reWASDConfigJSON_3_0.RewasdJson p = JsonGet();
            if (p == null) return false;
            // The element list is taken from the same root object p, so adding to lge at the end
            // changes the JSON that JsonGet returns.
            List<reWASDConfigJSON_3_0.GamepadElement> lge = JsonGetDevicesVirtualGamepad(ref p, true);
            if (lge == null) return false;

            // Only an external Switch Pro sets this flag. It reaches the base-layer stick checks
            // and writes only, because the shift-layer calls below always pass false.
            bool isNintendo = configData.IsExternal && configData.VirtualGamepadType == VirtualGamepadType.NintendoSwitchPro;

            // This amounts to "no element with Id 1 yet". When one exists, the whole block is
            // skipped and the existing element is left untouched.
            if (lge.Count == 0 || lge.Count > 0 && !lge.Exists(x => x.Id == 1))
            {
                // Any virtual type not matched below keeps The360, XboxSeriesXElite included. That
                // type can still receive External = true at the next check.
                reWASDConfigJSON_3_0.GamepadType tVirtual = reWASDConfigJSON_3_0.GamepadType.The360;
                if (configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock4) tVirtual = reWASDConfigJSON_3_0.GamepadType.Ds4;
                if (configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock3) tVirtual = reWASDConfigJSON_3_0.GamepadType.Ds3;
                if (configData.VirtualGamepadType == VirtualGamepadType.XboxOneBT) tVirtual = reWASDConfigJSON_3_0.GamepadType.XboxOneBT;
                if (configData.VirtualGamepadType == VirtualGamepadType.NintendoSwitchPro) tVirtual = reWASDConfigJSON_3_0.GamepadType.NintendoSwitchPro;

                reWASDConfigJSON_3_0.GamepadElement e;
                e = new reWASDConfigJSON_3_0.GamepadElement { Id = 1, Type = tVirtual };
                // External is set only when the config is external and the type is one of the five
                // listed. For example, an external DS4 gets External = true.
                if (configData.IsExternal)
                    if (configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock4 ||
                        configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock3 ||
                        configData.VirtualGamepadType == VirtualGamepadType.XboxOneBT ||
                        configData.VirtualGamepadType == VirtualGamepadType.NintendoSwitchPro ||
                        configData.VirtualGamepadType == VirtualGamepadType.XboxSeriesXElite)
                        e.External = true;
                // Udp and VirtualUsbHub apply only to an internal DS4. An external DS4 gets
                // External but neither of these, even if Udp or a hub is present.
                if (configData.IsUdpPresent && !configData.IsExternal && configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock4)
                    e.Udp = true;
                if (configData.IsVirtualUsbHubPresent && !configData.IsExternal && configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock4)
                    e.VirtualUsbHub = true;
                // Only High is written. Any other performance value leaves the field as the new
                // element has it.
                if (configData.VirtualDevicePerformance == Performance.High)
                    e.VirtualDevicePerformance = reWASDConfigJSON_3_0.VirtualDevicePerformanceType.High;
                // ixVirt follows the position in AdditionalData. Item 0 is the base layer and goes
                // into the default stick slots, while item n goes into shift slot n; for example,
                // the third item writes shift index 2.
                int ixVirt = 0;
                foreach (ConfigData.AdditionalDataItem x in configData.AdditionalData)
                {
                    if (ixVirt == 0)
                    {
                        // A stick block is requested and written only when its settings differ
                        // from the defaults for this device kind. If
                        // JsonGetDeviceDefaultVirtualStick returns null, the write is skipped
                        // without failing the method.
                        if (x.VirtualDeviceSettings?.VirtualLeftStick != null && x.VirtualDeviceSettings.VirtualLeftStick.IsVirtualStickSettingsNonDefault(isNintendo))
                        {
                            reWASDConfigJSON_3_0.VirtualStick vs = JsonGetDeviceDefaultVirtualStick(ref e, reWASDConfigJSON_3_0.LeftRightEnum.Left);
                            if (vs != null)
                                WriteVirtualDeviceSticksSettings(ref vs, x.VirtualDeviceSettings.VirtualLeftStick, isNintendo, false);
                        }
                        if (x.VirtualDeviceSettings?.VirtualRightStick != null && x.VirtualDeviceSettings.VirtualRightStick.IsVirtualStickSettingsNonDefault(isNintendo))
                        {
                            reWASDConfigJSON_3_0.VirtualStick vs = JsonGetDeviceDefaultVirtualStick(ref e, reWASDConfigJSON_3_0.LeftRightEnum.Right);
                            if (vs != null)
                                WriteVirtualDeviceSticksSettings(ref vs, x.VirtualDeviceSettings.VirtualRightStick, isNintendo, false);
                        }
                        // The gyro uses the same VirtualStick block type, addressed by
                        // LeftRightEnum.Gyro, but is filled by the gyro writer. Its non-default
                        // check takes no Nintendo flag.
                        if (x.VirtualDeviceSettings?.VirtualGyro != null && x.VirtualDeviceSettings.VirtualGyro.IsVirtualGyroSettingsNonDefault())
                        {
                            reWASDConfigJSON_3_0.VirtualStick vs = JsonGetDeviceDefaultVirtualStick(ref e, reWASDConfigJSON_3_0.LeftRightEnum.Gyro);
                            if (vs != null)
                                WriteVirtualDeviceGyroSettings(ref vs, x.VirtualDeviceSettings.VirtualGyro, false);
                        }
                    }
                    else
                    {
                        // Shift layers test and write with isNintendo false regardless of the
                        // virtual type, and pass true as the last argument to mark the shift
                        // write.
                        if (x.VirtualDeviceSettings?.VirtualLeftStick != null && x.VirtualDeviceSettings.VirtualLeftStick.IsVirtualStickSettingsNonDefault(false))
                        {
                            reWASDConfigJSON_3_0.VirtualStick vs = JsonGetDeviceShiftVirtualStick(ref e, ixVirt, reWASDConfigJSON_3_0.LeftRightEnum.Left);
                            if (vs != null)
                                WriteVirtualDeviceSticksSettings(ref vs, x.VirtualDeviceSettings.VirtualLeftStick, false, true);
                        }
                        if (x.VirtualDeviceSettings?.VirtualRightStick != null && x.VirtualDeviceSettings.VirtualRightStick.IsVirtualStickSettingsNonDefault(false))
                        {
                            reWASDConfigJSON_3_0.VirtualStick vs = JsonGetDeviceShiftVirtualStick(ref e, ixVirt, reWASDConfigJSON_3_0.LeftRightEnum.Right);
                            if (vs != null)
                                WriteVirtualDeviceSticksSettings(ref vs, x.VirtualDeviceSettings.VirtualRightStick, false, true);
                        }
                        if (x.VirtualDeviceSettings?.VirtualGyro != null && x.VirtualDeviceSettings.VirtualGyro.IsVirtualGyroSettingsNonDefault())
                        {
                            reWASDConfigJSON_3_0.VirtualStick vs = JsonGetDeviceShiftVirtualStick(ref e, ixVirt, reWASDConfigJSON_3_0.LeftRightEnum.Gyro);
                            if (vs != null)
                                WriteVirtualDeviceGyroSettings(ref vs, x.VirtualDeviceSettings.VirtualGyro, true);
                        }
                    }
                    // The index advances for every item, including items whose
                    // VirtualDeviceSettings is null, so shift slot numbers stay tied to the layer
                    // position.
                    ixVirt++;
                }
                // The element is appended only after all its stick and gyro blocks are filled, so
                // a layer loop that writes nothing still adds a bare Id 1 element.
                lge.Add(e);
            }
            return true;
        }

        /// <summary>
        /// Fast maps to a fixed repeat of 10 and Slow to 50. Disabled is written as fixed 0, which
        /// is not the same as omitting the block. Any other rate, Native included, leaves only
        /// the empty config objects, so callers filter out Native first.
        /// </summary>
        private bool WriteKeyboardSettings(reWASDConfigJSON_3_0.HardwareDevice device, MainXBBindingCollection bindings)
        {
            // The null check is the only way this method returns false. Past it, the result is
            // always true.
            if (device == null || bindings == null) return false;
            // Existing Keyboard and Config objects are reused, so settings already written by an
            // earlier call on the same device are kept unless overwritten below.
            if (device.Keyboard == null) device.Keyboard = new reWASDConfigJSON_3_0.VirtualKeyboard();
            if (device.Keyboard.Config == null) device.Keyboard.Config = new reWASDConfigJSON_3_0.KeyboardConfig();

            // The three checks are independent, but a single enum value can match at most one of
            // them.
            if (bindings.VirtualKeyboardRepeatRate == KeyboardRepeatType.Fast)
            {
                device.Keyboard.Config.RepeatMode = reWASDConfigJSON_3_0.RepeatMode.Fixed;
                device.Keyboard.Config.RepeatValue = 10;
            }
            if (bindings.VirtualKeyboardRepeatRate == KeyboardRepeatType.Slow)
            {
                device.Keyboard.Config.RepeatMode = reWASDConfigJSON_3_0.RepeatMode.Fixed;
                device.Keyboard.Config.RepeatValue = 50;
            }
            if (bindings.VirtualKeyboardRepeatRate == KeyboardRepeatType.Disabled)
            {
                device.Keyboard.Config.RepeatMode = reWASDConfigJSON_3_0.RepeatMode.Fixed;
                device.Keyboard.Config.RepeatValue = 0;
            }

            return true;
        }

        /// <summary>
        /// Each of the four values is copied only when it lies in range and differs from one
        /// excluded value. Any other value leaves that field as it already was on the config
        /// object.
        /// </summary>
        private bool WriteMouseSettings(reWASDConfigJSON_3_0.HardwareDevice device, MainXBBindingCollection bindings)
        {
            if (device == null || bindings == null) return false;
            if (device.Mouse == null) device.Mouse = new reWASDConfigJSON_3_0.VirtualMouse();
            if (device.Mouse.Config == null) device.Mouse.Config = new reWASDConfigJSON_3_0.MouseConfig();

            // For example, sensitivity 50 is written, while 4, 0 and 101 are not. Deflection and
            // wheel deflection accept 1 to 16, excluding 8 and 13 respectively.
            if (bindings.MouseSensitivity > 0 && bindings.MouseSensitivity <= 100 && bindings.MouseSensitivity != 4)
                device.Mouse.Config.Sensitivity = bindings.MouseSensitivity;
            if (bindings.MouseDeflection > 0 && bindings.MouseDeflection <= 16 && bindings.MouseDeflection != 8)
                device.Mouse.Config.Deflection = bindings.MouseDeflection;
            if (bindings.WheelDeflection > 0 && bindings.WheelDeflection <= 16 && bindings.WheelDeflection != 13)
                device.Mouse.Config.WheelDeflection = bindings.WheelDeflection;
            // Acceleration has no lower bound here, so 0 is written. Only values above 16 and the
            // value 8 are skipped.
            if (bindings.MouseAcceleration <= 16 && bindings.MouseAcceleration != 8)
                device.Mouse.Config.Acceleration = bindings.MouseAcceleration;
            
            return true;
        }

        /// <summary>
        /// Returns true exactly when WriteMouseSettings would write nothing, because it tests the
        /// same four range conditions. Callers use it to avoid creating an empty Mouse block.
        /// </summary>
        private bool IsMouseSettingsDefaults(MainXBBindingCollection bindings)
        {
            if (bindings == null) return false;

            // && binds tighter than ||, so each line is one complete condition. For example,
            // sensitivity 4, deflection 8, wheel 13 and acceleration 8 make all four false, giving
            // true, and so does acceleration 20.
            if (bindings.MouseSensitivity > 0 && bindings.MouseSensitivity <= 100 && bindings.MouseSensitivity != 4 ||
                bindings.MouseDeflection > 0 && bindings.MouseDeflection <= 16 && bindings.MouseDeflection != 8 ||
                bindings.WheelDeflection > 0 && bindings.WheelDeflection <= 16 && bindings.WheelDeflection != 13 ||
                bindings.MouseAcceleration <= 16 && bindings.MouseAcceleration != 8)
                return false;

            // A null collection yields false above, not true. Callers here never pass null.
            return true;
        }

        /// <summary>
        /// Adds a hardware device entry for every mask condition of the given family in one layer.
        /// Any failure returns false at once, leaving the JSON partly written. Families other than
        /// Gamepad, Keyboard and Mouse are rejected.
        /// </summary>
        private bool WriteMaskDevicesInternal(ConfigData configData, MaskItemCollection maskItemCollection, byte groupIndexStart, byte deviceIndexStart, ControllerFamily controllerFamily, ref byte totalDevices)
        {
            // The root is fetched again on every call. WriteMaskDevices calls this once per layer,
            // so each call adds to the same JSON.
            reWASDConfigJSON_3_0.RewasdJson p = JsonGet(true);
            if (p == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json object is NULL (error, skip saving config file)");
                return false;
            }

            switch (controllerFamily)
            {
                // Gamepad hardware entries are addressed by deviceIndexStart plus the condition's
                // family index.
                case ControllerFamily.Gamepad:
                    {
                        // Records device indices already handled in this call, so several
                        // conditions on the same gamepad touch its entry once. The list is local,
                        // so another layer handles that gamepad again.
                        List<byte> processed = new List<byte>();
                        foreach (MaskItem x in maskItemCollection)
                        {
                            foreach (MaskItemCondition y in x.MaskConditions)
                            {
                                if (y.ControllerFamily == controllerFamily)
                                {
                                    byte gamepadIndex = y.ControllerFamilyIndex;
                                    // Settings come from the sub-config looked up by the plain
                                    // family index. The JSON device uses the offset index.
                                    if (!processed.Exists(x => x == deviceIndexStart + gamepadIndex))
                                    {
                                        reWASDConfigJSON_3_0.HardwareDevice device = GetGamepadHardware(ref p, (byte)(deviceIndexStart + gamepadIndex));
                                        if (device == null)
                                        {
                                            Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: get gamepad device for mask failed");
                                            return false;
                                        }

                                        // A gamepad without a sub-config still gets its hardware
                                        // entry and is counted. It simply receives no keyboard or
                                        // mouse settings.
                                        if (configData.IsSubConfigGamepadExist(gamepadIndex))
                                        {
                                            MainXBBindingCollection bindings = configData.FindSubConfigGamepad(gamepadIndex, false)?.MainXBBindingCollection;
                                            if (bindings != null)
                                            {
                                                // Native is filtered out here because
                                                // WriteKeyboardSettings would otherwise leave empty
                                                // Keyboard objects on the device.
                                                if (bindings.VirtualKeyboardRepeatRate != KeyboardRepeatType.Native)
                                                {
                                                    if (!WriteKeyboardSettings(device, bindings))
                                                    {
                                                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing keyboard settings failed");
                                                        return false;
                                                    }
                                                }

                                                // Mouse settings are written onto the gamepad device
                                                // only when at least one value would actually be
                                                // copied.
                                                if (!IsMouseSettingsDefaults(bindings))
                                                {
                                                    if (!WriteMouseSettings(device, bindings))
                                                    {
                                                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing mouse settings failed");
                                                        return false;
                                                    }
                                                }

                                            }
                                        }

                                        // The entry is marked done only after all of its writes
                                        // succeed. An early return leaves nothing marked, but by
                                        // then the whole call fails anyway.
                                        processed.Add((byte)(deviceIndexStart + gamepadIndex));
                                        // The counter is raised to the highest family index plus
                                        // one and never lowered. For example, conditions on
                                        // gamepads 0 and 2 leave it at least 3.
                                        if (totalDevices < gamepadIndex + 1) totalDevices = (byte)(gamepadIndex + 1);
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Keyboard and mouse conditions share one path. The family picks the group type
                // string and the sub-config, while the scan code category picks which device
                // entries are created.
                case ControllerFamily.Keyboard:
                case ControllerFamily.Mouse:
                    {
                        string deviceType = controllerFamily == ControllerFamily.Keyboard ? "keyboard" : "mouse";
                        foreach (MaskItem x in maskItemCollection)
                        {
                            foreach (MaskItemCondition y in x.MaskConditions)
                            {
                                if (y.ControllerFamily == controllerFamily)
                                {
                                    byte peripheralIndex = y.ControllerFamilyIndex;
                                    // The peripheral group is obtained first, even if the scan
                                    // code matches none of the three categories below. A null
                                    // group aborts the call.
                                    if (JsonGetGroup(ref p, (byte)(groupIndexStart + y.ControllerFamilyIndex), deviceType) == null)
                                    {
                                        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json peripheral group is NULL (error, skip saving config file)");
                                        return false;
                                    }

                                    MainXBBindingCollection peripheralBindingCollection = null;
                                    // With no matching sub-config, peripheralBindingCollection
                                    // stays null. The device entries are still created, but no
                                    // settings are copied onto them.
                                    if (controllerFamily == ControllerFamily.Keyboard && configData.IsSubConfigKeyboardExist(peripheralIndex))
                                        peripheralBindingCollection = configData.FindSubConfigKeyboard(peripheralIndex, false)?.MainXBBindingCollection;
                                    if (controllerFamily == ControllerFamily.Mouse && configData.IsSubConfigMouseExist(peripheralIndex))
                                        peripheralBindingCollection = configData.FindSubConfigMouse(peripheralIndex, false)?.MainXBBindingCollection;

                                    // The three flags are tested separately, so each true flag
                                    // adds its own device entry in the same group.
                                    bool ateg = y.KeyScanCode.IsCategoryMouseDigital || y.KeyScanCode.IsCategoryMouseAnalog;
                                    bool ats = y.KeyScanCode.IsCategoryKeyboardStandartOrSystem;
                                    bool atm = y.KeyScanCode.IsCategoryKeyboardConsumer;

                                    if (ats)
                                    {
                                        // Device ids pack the offset index times 10 plus a kind
                                        // suffix: 1 for standard keyboard, 2 for multimedia, 3 for
                                        // mouse. For example, deviceIndexStart 1 and family index
                                        // 2 give 31, 32 and 33.
                                        reWASDConfigJSON_3_0.HardwareDevice device = GetPeripheralHardware(ref p, (byte)(groupIndexStart + y.ControllerFamilyIndex), (byte)((deviceIndexStart + y.ControllerFamilyIndex) * 10 + 1), "keyboard", reWASDConfigJSON_3_0.HardwareDeviceType.Standard);
                                        if (device == null)
                                        {
                                            Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: get peripheral device for mask failed");
                                            return false;
                                        }
                                        if (peripheralBindingCollection != null)
                                        {
                                            if (peripheralBindingCollection.VirtualKeyboardRepeatRate != KeyboardRepeatType.Native)
                                            {
                                                if (!WriteKeyboardSettings(device, peripheralBindingCollection))
                                                {
                                                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing keyboard settings failed");
                                                    return false;
                                                }
                                            }

                                            if (!IsMouseSettingsDefaults(peripheralBindingCollection))
                                            {
                                                if (!WriteMouseSettings(device, peripheralBindingCollection))
                                                {
                                                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing mouse settings failed");
                                                    return false;
                                                }
                                            }
                                        }
                                    }
                                    // The consumer-key entry gets the same keyboard and mouse
                                    // settings as the standard one. Both come from the same
                                    // peripheral collection.
                                    if (atm)
                                    {
                                        reWASDConfigJSON_3_0.HardwareDevice device = GetPeripheralHardware(ref p, (byte)(groupIndexStart + y.ControllerFamilyIndex), (byte)((deviceIndexStart + y.ControllerFamilyIndex) * 10 + 2), "keyboard", reWASDConfigJSON_3_0.HardwareDeviceType.Multimedia);
                                        if (device == null)
                                        {
                                            Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: get peripheral device for mask failed");
                                            return false;
                                        }
                                        if (peripheralBindingCollection != null)
                                        {
                                            if (peripheralBindingCollection.VirtualKeyboardRepeatRate != KeyboardRepeatType.Native)
                                            {
                                                if (!WriteKeyboardSettings(device, peripheralBindingCollection))
                                                {
                                                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing keyboard settings failed");
                                                    return false;
                                                }
                                            }

                                            if (!IsMouseSettingsDefaults(peripheralBindingCollection))
                                            {
                                                if (!WriteMouseSettings(device, peripheralBindingCollection))
                                                {
                                                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing mouse settings failed");
                                                    return false;
                                                }
                                            }
                                        }
                                    }
                                    // A mouse-category scan code creates a mouse device even under
                                    // the Keyboard family, and the other way round for keyboard
                                    // codes. The group type still follows the family.
                                    if (ateg)
                                    {
                                        reWASDConfigJSON_3_0.HardwareDevice device = GetPeripheralHardware(ref p, (byte)(groupIndexStart + y.ControllerFamilyIndex), (byte)((deviceIndexStart + y.ControllerFamilyIndex) * 10 + 3), "mouse");
                                        if (device == null)
                                        {
                                            Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: get peripheral device for mask failed");
                                            return false;
                                        }
                                        if (peripheralBindingCollection != null)
                                        {
                                            if (peripheralBindingCollection.VirtualKeyboardRepeatRate != KeyboardRepeatType.Native)
                                            {
                                                if (!WriteKeyboardSettings(device, peripheralBindingCollection))
                                                {
                                                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing keyboard settings failed");
                                                    return false;
                                                }
                                            }

                                            if (!IsMouseSettingsDefaults(peripheralBindingCollection))
                                            {
                                                if (!WriteMouseSettings(device, peripheralBindingCollection))
                                                {
                                                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing mouse settings failed");
                                                    return false;
                                                }
                                            }
                                        }
                                    }

                                    // Unlike the gamepad path, there is no processed list here.
                                    // Repeated conditions on one peripheral call
                                    // GetPeripheralHardware again and rewrite its settings.
                                    if (totalDevices < y.ControllerFamilyIndex + 1) totalDevices = (byte)(y.ControllerFamilyIndex + 1);
                                }
                            }
                        }
                        break;
                    }
                // Families other than Gamepad, Keyboard and Mouse are rejected here, before any
                // mask is read, though JsonGet has already run.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the mask writer for each AdditionalData layer in order, with the same offsets and
        /// the same totalDevices counter. The counter therefore ends at the maximum across all
        /// layers.
        /// </summary>
        private bool WriteMaskDevices(ConfigData configData, byte groupIndexStart, byte deviceIndexStart, ControllerFamily controllerFamily, ref byte totalDevices)
        {
            foreach (ConfigData.AdditionalDataItem x in configData.AdditionalData)
            {
                // The first failing layer stops the loop, so later layers are not written and the
                // JSON keeps whatever earlier layers added.
                if (!WriteMaskDevicesInternal(configData, x.MaskBindingCollection, groupIndexStart, deviceIndexStart, controllerFamily, ref totalDevices))
                    return false;
            }
            // An empty AdditionalData writes nothing and still returns true, leaving totalDevices
            // unchanged.
            return true;
        }
    }
}
