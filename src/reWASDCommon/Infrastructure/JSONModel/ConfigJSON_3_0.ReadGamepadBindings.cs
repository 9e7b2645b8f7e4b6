/*
 * Reads one gamepad's settings out of an already parsed 3.0 JSON config into a
 * MainXBBindingCollection, with ReadGamepadBindingsFromFile as the entry point. It first reads
 * hardware-level data for the device: the convert-to-virtual flag, gyro tilt, and trigger hardware
 * deadzones. It then calls the zone helpers for sticks, triggers, vibration and analog buttons.
 * Next it reads the base mappings, then each shift's mappings, through
 * ReadBaseGamepadBindingCollection. Finally it copies the main layer's stick swap and inversion
 * into shift layers whose sticks are still at their defaults. The JSON is passed by ref and the
 * bindings are changed in place, and the boolean result reports whether anything was set.
 */
using JsonSubTypes;
using Manatee.Json;
using Manatee.Json.Serialization;
using Microsoft.Win32;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.KeyBindingsModel;
using reWASDCommon.Utils;
using reWASDConfigJSON_3_0;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.XBUtilModel;
using System.Linq;
using System.Windows.Controls;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using System.Collections;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Copies the Low, Med and High zone X values of each trigger's hardware element into
        /// bindings.LeftTrigger and bindings.RightTrigger. A missing trigger or missing zone leaves
        /// the stored value as it was. The cast keeps only the low 16 bits of the long, so for
        /// example 65536 becomes 0. Nothing is returned, so the caller detects changes afterwards
        /// with IsLeftTriggerZonesChanged and IsRightTriggerZonesChanged.
        /// </summary>
        private void GetTriggerZones(byte deviceIndex, ref reWASDConfigJSON_3_0.RewasdJson json, XBEliteWPF.Infrastructure.KeyBindingsModel.MainXBBindingCollection bindings)
        {
            // A null result means the config has no hardware entry for this trigger on this
            // device, and the whole left side is skipped.
            TriggerElement leftTriggerHard = GetTriggerHardware(deviceIndex, ref json, LeftRightEnum.Left, false, 1);
            if (leftTriggerHard != null)
            {
                // The null-conditional ?.X yields null when the zone is absent, so HasValue below
                // is the only guard before writing.
                long? lowVal = GetTriggerZone(leftTriggerHard, ZoneName.Low, false)?.X;
                if (lowVal.HasValue)
                {
                    bindings.LeftTrigger.Low = (ushort)lowVal.Value;
                }

                long? medVal = GetTriggerZone(leftTriggerHard, ZoneName.Med, false)?.X;
                if (medVal.HasValue)
                {
                    bindings.LeftTrigger.Med = (ushort)medVal.Value;
                }

                long? highVal = GetTriggerZone(leftTriggerHard, ZoneName.High, false)?.X;
                if (highVal.HasValue)
                {
                    bindings.LeftTrigger.High = (ushort)highVal.Value;
                }
            }

            // The right trigger is handled the same way and independently, so a config may carry
            // zones for just one trigger.
            TriggerElement rightTriggerHard = GetTriggerHardware(deviceIndex, ref json, LeftRightEnum.Right, false, 1);
            if (rightTriggerHard != null)
            {
                long? lowVal = GetTriggerZone(rightTriggerHard, ZoneName.Low, false)?.X;
                if (lowVal.HasValue)
                {
                    bindings.RightTrigger.Low = (ushort)lowVal.Value;
                }

                long? medVal = GetTriggerZone(rightTriggerHard, ZoneName.Med, false)?.X;
                if (medVal.HasValue)
                {
                    bindings.RightTrigger.Med = (ushort)medVal.Value;
                }

                long? highVal = GetTriggerZone(rightTriggerHard, ZoneName.High, false)?.X;
                if (highVal.HasValue)
                {
                    bindings.RightTrigger.High = (ushort)highVal.Value;
                }
            }
        }

        /// <summary>
        /// Applies vibration entries to the four vibration bindings: main left, main right, trigger
        /// left and trigger right. It returns true if at least one field was written. An amplitude
        /// is taken only when it is below 100, so 100 or 150 leave the previous intensity. Boolean
        /// flags are applied only when they are true: TurnedOff true sets TurnedOn to false, and a
        /// false or absent flag never turns anything back on or clears a redirect.
        /// </summary>
        private bool GetVibrationSettings(byte deviceIndex, ref reWASDConfigJSON_3_0.RewasdJson json, XBEliteWPF.Infrastructure.KeyBindingsModel.MainXBBindingCollection bindings)
        {
            bool isAnythingSet = false;
            List<reWASDConfigJSON_3_0.Vibration> vibList = GetVibrationSettingsHardware(deviceIndex, ref json);
            // With no vibration entries the bindings are left untouched and false is returned.
            if (vibList == null || vibList.Count == 0)
            {
                return isAnythingSet;
            }

            // Entries are applied in list order, so if two entries name the same motor, a later
            // amplitude overwrites an earlier one.
            foreach (reWASDConfigJSON_3_0.Vibration v in vibList)
            {
                if (v.Motor != null)
                {
                    // Only Left and Right names are handled; any other value falls through the
                    // switch without effect.
                    switch (v.Motor.Name)
                    {
                        case LeftRightEnum.Left:
                            {
                                if (v.Motor.Amplitude != null && (long)v.Motor.Amplitude < 100)
                                {
                                    bindings.GamepadVibrationMainLeft.Intensivity = (ushort)(long)v.Motor.Amplitude;
                                    isAnythingSet = true;
                                }
                                if (v.Motor.TurnedOff != null && (bool)v.Motor.TurnedOff)
                                {
                                    bindings.GamepadVibrationMainLeft.TurnedOn = false;
                                    isAnythingSet = true;
                                }

                                // The left main motor can be redirected to the right motor or to
                                // either trigger, but never to itself, which is why there is no
                                // InsteadMotorLeft check here.
                                if (v.Motor.InsteadMotorRight != null && (bool)v.Motor.InsteadMotorRight)
                                {
                                    bindings.GamepadVibrationMainLeft.InsteadOfMainRight = (bool)v.Motor.InsteadMotorRight;
                                    isAnythingSet = true;
                                }
                                if (v.Motor.InsteadTriggerLeft != null && (bool)v.Motor.InsteadTriggerLeft)
                                {
                                    bindings.GamepadVibrationMainLeft.InsteadOfTriggerLeft = (bool)v.Motor.InsteadTriggerLeft;
                                    isAnythingSet = true;
                                }
                                if (v.Motor.InsteadTriggerRight != null && (bool)v.Motor.InsteadTriggerRight)
                                {
                                    bindings.GamepadVibrationMainLeft.InsteadOfTriggerRight = (bool)v.Motor.InsteadTriggerRight;
                                    isAnythingSet = true;
                                }
                            }
                            break;
                        case LeftRightEnum.Right:
                            {
                                if (v.Motor.Amplitude != null && (long)v.Motor.Amplitude < 100)
                                {
                                    bindings.GamepadVibrationMainRight.Intensivity = (ushort)(long)v.Motor.Amplitude;
                                    isAnythingSet = true;
                                }
                                if (v.Motor.TurnedOff != null && (bool)v.Motor.TurnedOff)
                                {
                                    bindings.GamepadVibrationMainRight.TurnedOn = false;
                                    isAnythingSet = true;
                                }
                                if (v.Motor.InsteadMotorLeft != null && (bool)v.Motor.InsteadMotorLeft)
                                {
                                    bindings.GamepadVibrationMainRight.InsteadOfMainLeft = (bool)v.Motor.InsteadMotorLeft;
                                    isAnythingSet = true;
                                }
                                if (v.Motor.InsteadTriggerLeft != null && (bool)v.Motor.InsteadTriggerLeft)
                                {
                                    bindings.GamepadVibrationMainRight.InsteadOfTriggerLeft = (bool)v.Motor.InsteadTriggerLeft;
                                    isAnythingSet = true;
                                }
                                if (v.Motor.InsteadTriggerRight != null && (bool)v.Motor.InsteadTriggerRight)
                                {
                                    bindings.GamepadVibrationMainRight.InsteadOfTriggerRight = (bool)v.Motor.InsteadTriggerRight;
                                    isAnythingSet = true;
                                }
                            }
                            break;
                    }
                }

                // The Trigger part is checked separately from the Motor part, so one Vibration
                // entry can update both a motor and a trigger.
                if (v.Trigger != null)
                {
                    switch (v.Trigger.Name)
                    {
                        case LeftRightEnum.Left:
                            {
                                if (v.Trigger.Amplitude != null && (long)v.Trigger.Amplitude < 100)
                                {
                                    bindings.GamepadVibrationTriggerLeft.Intensivity = (ushort)(long)v.Trigger.Amplitude;
                                    isAnythingSet = true;
                                }

                                if (v.Trigger.TurnedOff != null && (bool)v.Trigger.TurnedOff)
                                {
                                    bindings.GamepadVibrationTriggerLeft.TurnedOn = false;
                                    isAnythingSet = true;
                                }

                                if (v.Trigger.InsteadMotorLeft != null && (bool)v.Trigger.InsteadMotorLeft)
                                {
                                    bindings.GamepadVibrationTriggerLeft.InsteadOfMainLeft = (bool)v.Trigger.InsteadMotorLeft;
                                    isAnythingSet = true;
                                }
                                if (v.Trigger.InsteadMotorRight != null && (bool)v.Trigger.InsteadMotorRight)
                                {
                                    bindings.GamepadVibrationTriggerLeft.InsteadOfMainRight = (bool)v.Trigger.InsteadMotorRight;
                                    isAnythingSet = true;
                                }

                                if (v.Trigger.InsteadTriggerRight != null && (bool)v.Trigger.InsteadTriggerRight)
                                {
                                    bindings.GamepadVibrationTriggerLeft.InsteadOfTriggerRight = (bool)v.Trigger.InsteadTriggerRight;
                                    isAnythingSet = true;
                                }
                            }
                            break;
                        case LeftRightEnum.Right:
                            {
                                if (v.Trigger.Amplitude != null && (long)v.Trigger.Amplitude < 100)
                                {
                                    bindings.GamepadVibrationTriggerRight.Intensivity = (ushort)(long)v.Trigger.Amplitude;
                                    isAnythingSet = true;
                                }

                                if (v.Trigger.TurnedOff != null && (bool)v.Trigger.TurnedOff)
                                {
                                    bindings.GamepadVibrationTriggerRight.TurnedOn = false;
                                    isAnythingSet = true;
                                }
                                if (v.Trigger.InsteadMotorLeft != null && (bool)v.Trigger.InsteadMotorLeft)
                                {
                                    bindings.GamepadVibrationTriggerRight.InsteadOfMainLeft = (bool)v.Trigger.InsteadMotorLeft;
                                    isAnythingSet = true;
                                }
                                if (v.Trigger.InsteadMotorRight != null && (bool)v.Trigger.InsteadMotorRight)
                                {
                                    bindings.GamepadVibrationTriggerRight.InsteadOfMainRight = (bool)v.Trigger.InsteadMotorRight;
                                    isAnythingSet = true;
                                }
                                if (v.Trigger.InsteadTriggerLeft != null && (bool)v.Trigger.InsteadTriggerLeft)
                                {
                                    bindings.GamepadVibrationTriggerRight.InsteadOfTriggerLeft = (bool)v.Trigger.InsteadTriggerLeft;
                                    isAnythingSet = true;
                                }
                            }
                            break;
                    }
                }
            }

            return isAnythingSet;
        }

        /// <summary>
        /// Works like GetTriggerZones but for one analog button looked up by buttonId. It writes
        /// into the ZoneValues object it is given, so the caller must pass the instance held by the
        /// bindings for the change to show up there. A missing hardware element or missing zone
        /// leaves the existing values.
        /// </summary>
        private void GetAnalogButtonZones(byte deviceIndex, ref reWASDConfigJSON_3_0.RewasdJson json, ZoneValues analogButtonZoneValues, long buttonId)
        {
            AnalogButtonElement analogButtonHard = GetAnalogButtonHardware(deviceIndex, ref json, buttonId, false, 1);
            if (analogButtonHard != null)
            {
                long? lowVal = GetAnalogButtonZone(analogButtonHard, ZoneName.Low, false)?.X;
                if (lowVal.HasValue)
                {
                    analogButtonZoneValues.Low = (ushort)lowVal.Value;
                }

                long? medVal = GetAnalogButtonZone(analogButtonHard, ZoneName.Med, false)?.X;
                if (medVal.HasValue)
                {
                    analogButtonZoneValues.Med = (ushort)medVal.Value;
                }

                long? highVal = GetAnalogButtonZone(analogButtonHard, ZoneName.High, false)?.X;
                if (highVal.HasValue)
                {
                    analogButtonZoneValues.High = (ushort)highVal.Value;
                }
            }
        }

        /// <summary>
        /// Pairs each numeric button id with the binding field that receives its zones; for example
        /// id 5 fills LeftBumper. The ids are used as they stand to look up hardware elements, so
        /// supporting another analog button means adding one line with its id and target. Results
        /// are not reported, and the caller does not include these zones in its change checks.
        /// </summary>
        private void GetAnalogButtonsZones(byte deviceIndex, ref reWASDConfigJSON_3_0.RewasdJson json, XBEliteWPF.Infrastructure.KeyBindingsModel.MainXBBindingCollection bindings)
        {
            GetAnalogButtonZones(deviceIndex, ref json, bindings.LeftBumper, 5L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.RightBumper, 6L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.DS3CrossAnalog, 1L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.DS3CircleAnalog, 2L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.DS3SquareAnalog, 3L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.DS3TriangleAnalog, 4L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.DS3DPADUpAnalog, 33L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.DS3DPADDownAnalog, 34L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.DS3DPADLeftAnalog, 35L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.DS3DPADRightAnalog, 36L);

            GetAnalogButtonZones(deviceIndex, ref json, bindings.SteamDeckTrackpad1Pressure, 242L);
            GetAnalogButtonZones(deviceIndex, ref json, bindings.SteamDeckTrackpad2Pressure, 243L);
        }

        /// <summary>
        /// Entry point for one device. It returns false at once if bindings or the JSON is null,
        /// and otherwise returns true if any step marked a change. Some steps set values without
        /// marking a change: the default sensitivities, gyro tilt mode and trigger deadzone values.
        /// </summary>
        private bool ReadGamepadBindingsFromFile(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, byte deviceIndex, XBEliteWPF.Infrastructure.KeyBindingsModel.MainXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators)
        {
            if (bindings == null || rewasdJson == null)
            {
                return false;
            }

            bool isAnythingSet = false;
            // Keeps only masks whose Set contains this device; JSON DeviceId is one-based, so
            // deviceIndex 0 matches DeviceId 1. If the mask list is null, masks stays null because
            // of the ?. operator.
            List<reWASDConfigJSON_3_0.Mask> masks = JsonGetMaskList(ref rewasdJson, true)?.Where(x => x.MaskMask.Set != null && x.MaskMask.Set.Any(b => b.DeviceId == deviceIndex + 1)).ToList();
            // All mappings are fetched unfiltered here and split by ShiftId further down: null for
            // the base layer, and the shift's id for each shift.
            List<reWASDConfigJSON_3_0.Mapping> mappings = JsonGetMappingList(ref rewasdJson, true);

            HardwareDevice gpHardware = GetGamepadHardware(ref rewasdJson, deviceIndex, false, -1);
            // IsBoundToGamepad is set only when the config asks for conversion and it is still
            // false, so isAnythingSet marks a real change rather than a repeated value.
            if (gpHardware != null && gpHardware.ConvertToVirtual != null && bindings.SubConfigData?.ConfigData != null && (bool)gpHardware.ConvertToVirtual && !bindings.SubConfigData.ConfigData.IsBoundToGamepad)
            {
                bindings.SubConfigData.ConfigData.IsBoundToGamepad = true;
                isAnythingSet = true;
            }

            // Both axes of both main sticks start from the same fixed sensitivity before the zone
            // readers run, so whatever the bindings held before is discarded here.
            bindings.LeftStickDirectionalGroup.XSensitivity = 13573;
            bindings.LeftStickDirectionalGroup.YSensitivity = 13573;
            bindings.RightStickDirectionalGroup.XSensitivity = 13573;
            bindings.RightStickDirectionalGroup.YSensitivity = 13573;
            // The mere presence of a Tilt object on the gyro element turns on tilt mode; its
            // contents are not inspected.
            StickElement gyroStick = GetStickHardware(deviceIndex, ref rewasdJson, StickEnum.Gyro, false, 1, false);
            if (gyroStick?.Tilt != null)
            {
                bindings.GyroTiltDirectionalGroup.IsTiltMode = true;
            }

            // Both trigger elements are fetched up front and used only for hardware deadzones
            // here; GetTriggerZones looks them up again for zones.
            TriggerElement leftTriggerHard = GetTriggerHardware(deviceIndex, ref rewasdJson, LeftRightEnum.Left, false, 1);
            TriggerElement rightTriggerHard = GetTriggerHardware(deviceIndex, ref rewasdJson, LeftRightEnum.Right, false, 1);
            if (leftTriggerHard != null)
            {
                // Only the presence of AffectHardware matters, not its value.
                if (leftTriggerHard.AffectHardware != null)
                {
                    bindings.IsHardwareDeadzoneLeftTrigger = true;
                    isAnythingSet = true;
                }

                // HighZoneMax becomes the trigger's RightDeadZone only if its 16-bit truncation
                // lies in 1..32767. For example, 40000 and 0 are rejected, while 65537 truncates
                // to 1 and is accepted.
                long? rightHardwareDZVal = leftTriggerHard.HighZoneMax;
                if (rightHardwareDZVal.HasValue)
                {
                    long resultVal = rightHardwareDZVal.Value;
                    ushort val = (ushort)resultVal;
                    if (val > 0 && val < 32768)
                    {
                        bindings.LeftTrigger.RightDeadZone = val;
                    }
                }
            }

            // The right trigger mirrors the left block above.
            if (rightTriggerHard != null)
            {
                if (rightTriggerHard.AffectHardware != null)
                {
                    bindings.IsHardwareDeadzoneRightTrigger = true;
                    isAnythingSet = true;
                }

                long? rightHardwareDZVal = rightTriggerHard.HighZoneMax;
                if (rightHardwareDZVal.HasValue)
                {
                    long resultVal = rightHardwareDZVal.Value;
                    ushort val = (ushort)resultVal;
                    if (val > 0 && val < 32768)
                    {
                        bindings.RightTrigger.RightDeadZone = val;
                    }
                }
            }

            // The zone readers return nothing, so their effect is judged afterwards from the
            // resulting state through the elliptic-zoning and zone-change checks.
            GetAnalogGroupZones(deviceIndex, ref rewasdJson, StickEnum.Left, bindings.LeftStickDirectionalGroup);
            GetAnalogGroupZones(deviceIndex, ref rewasdJson, StickEnum.Right, bindings.RightStickDirectionalGroup);
            GetAnalogGroupZones(deviceIndex, ref rewasdJson, StickEnum.Additional, bindings.AdditionalStickDirectionalGroup);
            GetAnalogGroupZones(deviceIndex, ref rewasdJson, StickEnum.Gyro, bindings.GyroTiltDirectionalGroup);
            GetTriggerZones(deviceIndex, ref rewasdJson, bindings);

            // Vibration is the only zone step that reports its own change.
            if (GetVibrationSettings(deviceIndex, ref rewasdJson, bindings))
            {
                isAnythingSet = true;
            }

            GetAnalogButtonsZones(deviceIndex, ref rewasdJson, bindings);

            // Elliptic zoning on either main stick counts as a change even if no zone value moved.
            if (bindings.LeftStickDirectionalGroup.IsEllipticZoning || bindings.RightStickDirectionalGroup.IsEllipticZoning)
            {
                isAnythingSet = true;
            }

            // Instead of tracking each assignment, the resulting state of the sticks, triggers and
            // gyro is compared to decide whether zones changed.
            if (bindings.LeftStickDirectionalGroup.IsZoneChangesPresent() ||
                bindings.RightStickDirectionalGroup.IsZoneChangesPresent() ||
                IsLeftTriggerZonesChanged(bindings) ||
                IsRightTriggerZonesChanged(bindings) ||
                bindings.GyroTiltDirectionalGroup.IsZoneChangesPresent())
            {
                isAnythingSet = true;
            }

            // Base-layer mappings are those with no ShiftId. If mappings is null, elements is null
            // and is passed on as is.
            List<reWASDConfigJSON_3_0.Mapping> elements = mappings?.FindAll(x => x.Condition.ShiftId == null);
            // masks is passed by ref to this call and to every shift call below, so whatever the
            // callee leaves in that variable is what the next call receives. The last argument is
            // null because this is the base layer and not a shift.
            if (ReadBaseGamepadBindingCollection(deviceIndex, bindings, shiftModificators, ref rewasdJson, ref masks, ref elements, null))
            {
                isAnythingSet = true;
            }

            // Shift reading runs only when the bindings already have shift collections; shifts in
            // the JSON never create new ones.
            bool hasShifts = bindings.ShiftXBBindingCollections != null;
            if (hasShifts)
            {
                bool rewasdHasShifts = rewasdJson.Shifts?.Count > 0;
                if (rewasdHasShifts)
                {
                    // Only shifts with a non-null ShiftShift and an id from 1 to 19 are read; for
                    // example, ids 0 and 20 are skipped.
                    IEnumerable<reWASDConfigJSON_3_0.Shift> shifts = rewasdJson.Shifts.Where(x => x.ShiftShift != null && x.ShiftShift.Id > 0 && x.ShiftShift.Id <= 19);
                    foreach (reWASDConfigJSON_3_0.Shift shift in shifts)
                    {
                        reWASDConfigJSON_3_0.ShiftShift shifTypeId = shift.ShiftShift;
                        int shiftId = (int)shifTypeId.Id;
                        // A shift present in the JSON but without a matching collection in the
                        // bindings is ignored.
                        bool isShiftExisted = bindings.IsExistShiftXBBindingCollections(shiftId);
                        if (isShiftExisted)
                        {
                            // Each shift reads only the mappings whose condition names its own
                            // shift id.
                            List<reWASDConfigJSON_3_0.Mapping> shiftElements = mappings?.FindAll(x => x.Condition.ShiftId == shiftId);
                            if (ReadBaseGamepadBindingCollection(deviceIndex, bindings.GetShiftXBBindingCollections(shiftId), shiftModificators, ref rewasdJson, ref masks, ref shiftElements, shifTypeId))
                            {
                                isAnythingSet = true;
                            }
                        }
                    }
                }
            }

            // The second pass copies the main layer's stick swap and inversion into every shift
            // collection, whether or not the JSON had data for that shift.
            hasShifts = bindings.ShiftXBBindingCollections != null;
            if (hasShifts)
            {
                foreach (ShiftXBBindingCollection shiftCollection in bindings.ShiftXBBindingCollections)
                {
                    // A shift stick counts as non-modified only when its directions keep the
                    // default hardware remap and its click button still maps to its own stick
                    // click. Only such sticks inherit from the main layer, so shift layers that
                    // remap a stick keep their own setup.
                    bool isLeftStickDefaultMapping = XBUtils.IsStickDirectionDefaultHwRemap(shiftCollection.LeftStickDirectionalGroup, Stick.Left);
                    bool isRightStickDefaultMapping = XBUtils.IsStickDirectionDefaultHwRemap(shiftCollection.RightStickDirectionalGroup, Stick.Right);

                    bool isLeftStickOnDefaultKey = Equals(shiftCollection[GamepadButton.BUTTON_9].RemapedTo, GamepadButtonDescription.LeftStickClick);
                    bool isRightStickOnDefaultKey = Equals(shiftCollection[GamepadButton.BUTTON_10].RemapedTo, GamepadButtonDescription.RightStickClick);

                    bool isLeftNonModified = isLeftStickDefaultMapping && isLeftStickOnDefaultKey;
                    bool isRightNonModified = isRightStickDefaultMapping && isRightStickOnDefaultKey;

                    if (isLeftNonModified)
                    {
                        // Inherited values are copied only when the main left stick is swapped or
                        // inverted on some axis.
                        if (bindings.IsLeftStickSwapped || bindings.IsLeftStickXInverted || bindings.IsLeftStickYInverted)
                        {
                            shiftCollection.CopyInheritedValuesFromMainLeftStick();
                        }
                    }

                    if (isRightNonModified)
                    {
                        // Same rule for the right stick, checked independently of the left.
                        if (bindings.IsRightStickSwapped || bindings.IsRightStickXInverted || bindings.IsRightStickYInverted)
                        {
                            shiftCollection.CopyInheritedValuesFromMainRightStick();
                        }
                    }

                    // The swap handling below exchanges stick directions and stick clicks between
                    // the shift's two stick groups.
                    if (bindings.IsLeftStickSwapped || bindings.IsRightStickSwapped)
                    {
                        LeftStickDirectionalGroup leftShiftStickGroup = shiftCollection.LeftStickDirectionalGroup;
                        RightStickDirectionalGroup RightShiftStickGroup = shiftCollection.RightStickDirectionalGroup;

                        // The left group's current targets are saved first, because the left
                        // branch below overwrites them before the right branch needs the
                        // originals.
                        var tempLeftShiftLeft = leftShiftStickGroup.LeftDirectionValue.RemapedTo;
                        var tempLeftShiftUp = leftShiftStickGroup.UpDirectionValue.RemapedTo;
                        var tempLeftShiftRight = leftShiftStickGroup.RightDirectionValue.RemapedTo;
                        var tempLeftShiftDown = leftShiftStickGroup.DownDirectionValue.RemapedTo;
                        var tempLeftShiftClick = shiftCollection[GamepadButton.BUTTON_9].RemapedTo;

                        // When the right shift stick is also non-modified, the left side takes the
                        // right group's current values; otherwise it is pointed straight at the
                        // right stick's directions and click.
                        if (bindings.IsLeftStickSwapped && isLeftNonModified)
                        {
                            if (isRightNonModified)
                            {
                                leftShiftStickGroup.LeftDirectionValue.RemapedTo = RightShiftStickGroup.LeftDirectionValue.RemapedTo;
                                leftShiftStickGroup.UpDirectionValue.RemapedTo = RightShiftStickGroup.UpDirectionValue.RemapedTo;
                                leftShiftStickGroup.RightDirectionValue.RemapedTo = RightShiftStickGroup.RightDirectionValue.RemapedTo;
                                leftShiftStickGroup.DownDirectionValue.RemapedTo = RightShiftStickGroup.DownDirectionValue.RemapedTo;
                                shiftCollection[GamepadButton.BUTTON_9].RemapedTo = shiftCollection[GamepadButton.BUTTON_10].RemapedTo;
                            }
                            else
                            {
                                leftShiftStickGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
                                leftShiftStickGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
                                leftShiftStickGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
                                leftShiftStickGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;

                                shiftCollection[GamepadButton.BUTTON_9].RemapedTo = GamepadButtonDescription.RightStickClick;
                            }
                        }
                        // With both sticks swapped and both non-modified, the right side gets the
                        // saved left values, which makes a true exchange. Without the saved
                        // copies, the right side would receive its own values back from the
                        // already overwritten left group.
                        if (bindings.IsRightStickSwapped && isRightNonModified)
                        {
                            if (isLeftNonModified)
                            {
                                RightShiftStickGroup.LeftDirectionValue.RemapedTo = tempLeftShiftLeft;
                                RightShiftStickGroup.UpDirectionValue.RemapedTo = tempLeftShiftUp;
                                RightShiftStickGroup.RightDirectionValue.RemapedTo = tempLeftShiftRight;
                                RightShiftStickGroup.DownDirectionValue.RemapedTo = tempLeftShiftDown;
                                shiftCollection[GamepadButton.BUTTON_10].RemapedTo = tempLeftShiftClick;
                            }
                            else
                            {
                                RightShiftStickGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
                                RightShiftStickGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
                                RightShiftStickGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
                                RightShiftStickGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;

                                shiftCollection[GamepadButton.BUTTON_10].RemapedTo = GamepadButtonDescription.LeftStickClick;
                            }
                        }
                    }

                    // Inversion runs after the swap, so it applies to the assignments the swap has
                    // just made, and again only for sticks that are non-modified.
                    if (isLeftNonModified)
                    {
                        if (bindings.IsLeftStickXInverted || bindings.IsLeftStickYInverted)
                        {
                            if (bindings.IsLeftStickXInverted)
                            {
                                shiftCollection.LeftStickDirectionalGroup.InvertStickX(false, true);
                            }
                            if (bindings.IsLeftStickYInverted)
                            {
                                shiftCollection.LeftStickDirectionalGroup.InvertStickY(false, true);
                            }
                        }
                    }

                    // The right stick's inversion follows the same rule, using the main layer's
                    // right stick flags.
                    if (isRightNonModified)
                    {
                        if (bindings.IsRightStickXInverted || bindings.IsRightStickYInverted)
                        {
                            if (bindings.IsRightStickXInverted)
                            {
                                shiftCollection.RightStickDirectionalGroup.InvertStickX(false, true);
                            }
                            if (bindings.IsRightStickYInverted)
                            {
                                shiftCollection.RightStickDirectionalGroup.InvertStickY(false, true);
                            }
                        }
                    }
                }

            }

            // The stick inheritance done in the shift pass above never changes the result; only
            // the earlier steps set isAnythingSet.
            return isAnythingSet;
        }

    }
}
