/*
 * Copies a key-bindings model into the in-memory config held in _reWASDconfig and then saves it to
 * the given file. The 18 zone thresholds are first gathered into one array and converted. Scalar
 * settings and text metadata are written next, each only when it passes its check. Zone sections,
 * trigger options and the base bindings follow, and then one shift entry per shift collection,
 * with entries that end up empty removed again. Anything not written keeps whatever value the
 * config already held, and the file is written once at the end.
 */
using System;
using System.Collections.Generic;

using JalraLia.NET.Common.Utils;

using reWASDConfigXML_2_1;

namespace reWASDCommon.Infrastructure.XML
{
    public partial class reWASDconfigWrapper_2_1
    {
        /// <summary>
        /// Here is the start of XMLSerialization implementation
        /// XMl Serialization start
        /// 
        /// Write new bindings to the preset XML-file.
        /// </summary>
        public void WriteBindingsToFile(string fileName, XBEliteWPF.Infrastructure.KeyBindingsModel.MainXBBindingCollection bindings)
        {
            // 1. Заполняем инфу о шифтовых кнопках.
            ShiftModificatorDictionary shiftModificators = CreateDefaultShiftModificatorsCollection();

            #region Определение границ зон

            // 2. Заполнение зон.
            // считываем значения новых зон в массив.
            ushort[] zones18ushort = BelsaZo.GeneratorUtils.CreateInitializedArray<ushort>(18);

            // Slot layout of the array: 0–2 left stick X, 3–5 right stick X, 6–8 left trigger,
            // 9–11 right trigger, 12–14 left stick Y, 15–17 right stick Y, each triple in low,
            // med, high order. The whole array is handed on to CheckZones, the change checks, the
            // Fill methods and both WriteBaseGamepadBindingCollection calls, so this order is
            // shared with all of them.
            zones18ushort[ 0] = bindings.LeftStickDirectionalGroup.XLow;
            zones18ushort[ 1] = bindings.LeftStickDirectionalGroup.XMed;
            zones18ushort[ 2] = bindings.LeftStickDirectionalGroup.XHigh;
            zones18ushort[12] = bindings.LeftStickDirectionalGroup.YLow;
            zones18ushort[13] = bindings.LeftStickDirectionalGroup.YMed;
            zones18ushort[14] = bindings.LeftStickDirectionalGroup.YHigh;

            // The right stick's X triple sits between the left stick X and the triggers, while its
            // Y triple sits at the end (15–17), so the X and Y parts of one stick are not
            // adjacent.
            zones18ushort[ 3] = bindings.RightStickDirectionalGroup.XLow;
            zones18ushort[ 4] = bindings.RightStickDirectionalGroup.XMed;
            zones18ushort[ 5] = bindings.RightStickDirectionalGroup.XHigh;
            zones18ushort[15] = bindings.RightStickDirectionalGroup.YLow;
            zones18ushort[16] = bindings.RightStickDirectionalGroup.YMed;
            zones18ushort[17] = bindings.RightStickDirectionalGroup.YHigh;

            // Triggers have one axis, so each takes a single triple: left at 6–8, right at 9–11.
            zones18ushort[ 6] = bindings.LeftTrigger.Low;
            zones18ushort[ 7] = bindings.LeftTrigger.Med;
            zones18ushort[ 8] = bindings.LeftTrigger.High;
            zones18ushort[ 9] = bindings.RightTrigger.Low;
            zones18ushort[10] = bindings.RightTrigger.Med;
            zones18ushort[11] = bindings.RightTrigger.High;

            // The array is passed by ref, so the call may change entries or replace the array. It
            // runs before CheckZones and the change checks, so they work on the converted values.
            XBEliteWPF.Utils.XBUtilModel.XBUtils.ConvertTriggerThresholdsToOldRange(ref zones18ushort);

            #endregion

            // 2. Определяем основные значения.
            _reWASDconfig.app_version = 7.ToString()
                + "." + 0.ToString()
                + "." + 0.ToString();

            #region Дополнительные высокоприоритетные мета настройки.

            // Only 1 to 16 inclusive is written. For example, 0 or 17 leaves the existing
            // mouse_sensitivity value in the config unchanged.
            if (bindings.MouseSensitivity > 0 && bindings.MouseSensitivity <= 16)
            {
                _reWASDconfig.config.mouse_sensitivity.value = bindings.MouseSensitivity.ToString();
            }

            // Same 1 to 16 rule as the sensitivity above; out-of-range values leave the old
            // deflection in place.
            if (bindings.MouseDeflection > 0 && bindings.MouseDeflection <= 16)
            {
                _reWASDconfig.config.mouse_deflection.value = bindings.MouseDeflection.ToString();
            }

            // Same 1 to 16 rule; the wheel deflection is written only inside that range.
            if (bindings.WheelDeflection > 0 && bindings.WheelDeflection <= 16)
            {
                _reWASDconfig.config.wheel_deflection.value = bindings.WheelDeflection.ToString();
            }

            // There is no lower bound here, so 0 is written, unlike the three settings above.
            if (bindings.MouseAcceleration <= 16)
            {
                _reWASDconfig.config.mouse_acceleration.value = bindings.MouseAcceleration.ToString();
            }

            // Sensitivity
            if (
                    bindings.LeftStickDirectionalGroup.XSensitivity > 0 &&
                    bindings.LeftStickDirectionalGroup.XSensitivity <= 0x8000 &&
                    bindings.LeftStickDirectionalGroup.XSensitivity != 13573
                )
            {
                // Written as a decimal string only for 1 to 32768 (0x8000 inclusive) and not for
                // 13573. Any skipped value leaves the stick's existing x_sensitivity untouched.
                // The same rule applies to all four axes below.
                GetStick(_reWASDconfig.common, stickName.left, true).x_sensitivity = bindings.LeftStickDirectionalGroup.XSensitivity.ToString();
            }

            // Each axis is checked on its own, so one axis of a stick can be updated while the
            // other keeps its previous value.
            if (
                    bindings.LeftStickDirectionalGroup.YSensitivity > 0 &&
                    bindings.LeftStickDirectionalGroup.YSensitivity <= 0x8000 &&
                    bindings.LeftStickDirectionalGroup.YSensitivity != 13573
                )
            {
                GetStick(_reWASDconfig.common, stickName.left, true).y_sensitivity = bindings.LeftStickDirectionalGroup.YSensitivity.ToString();
            }

            // Right stick axes use the same bounds and excluded value as the left stick.
            if (
                    bindings.RightStickDirectionalGroup.XSensitivity > 0 &&
                    bindings.RightStickDirectionalGroup.XSensitivity <= 0x8000 &&
                    bindings.RightStickDirectionalGroup.XSensitivity != 13573
                )
            {
                GetStick(_reWASDconfig.common, stickName.right, true).x_sensitivity = bindings.RightStickDirectionalGroup.XSensitivity.ToString();
            }

            if (
                    bindings.RightStickDirectionalGroup.YSensitivity > 0 &&
                    bindings.RightStickDirectionalGroup.YSensitivity <= 0x8000 &&
                    bindings.RightStickDirectionalGroup.YSensitivity != 13573
                )
            {
                GetStick(_reWASDconfig.common, stickName.right, true).y_sensitivity = bindings.RightStickDirectionalGroup.YSensitivity.ToString();
            }

            #endregion

            #region Дополнительные мета настройки.

            // A null or empty name is skipped, so this method cannot clear an app_name that is
            // already stored.
            if (!string.IsNullOrEmpty(bindings.AppName))
            {
                _reWASDconfig.config.app_name.Value = bindings.AppName;
            }

            // The null-conditional makes a null list compare as null > 0, which is false, so a
            // null list and an empty list are both skipped.
            if (bindings.ProcessNames?.Count > 0)
            {
                // The names are joined with ';' only before the second and later items, so there
                // is no trailing separator. For example, {"a.exe", "b.exe"} gives "a.exe;b.exe",
                // and a single name is stored as it is.
                string processNames = "";

                for (int i = 0; i < bindings.ProcessNames.Count; i++)
                {
                    if (i > 0)
                    {
                        processNames += ";";
                    }

                    processNames += bindings.ProcessNames[i];
                }

                _reWASDconfig.config.process_name.Value = processNames;
            }

            // Comment and author follow the app name rule: empty input keeps the stored value.
            if (!string.IsNullOrEmpty(bindings.Comment))
            {
                _reWASDconfig.config.comment.Value = bindings.Comment;
            }

            if (!string.IsNullOrEmpty(bindings.Author))
            {
                _reWASDconfig.config.author.Value = bindings.Author;
            }

            #endregion

            // Check Zone boundaries.
            CheckZones(ref zones18ushort);

            // Determine what was changed in zones and fill coresponded zone part in xml.
            if (IsLeftStickZonesChanged(zones18ushort))
            {
                // Each zone section is filled only when its group's slots report a change, so
                // unchanged groups leave their existing XML zone data as it was.
                FillLeftStickZones(_reWASDconfig.common, zones18ushort);
            }

            if (IsRightStickZonesChanged(zones18ushort))
            {
                FillRightStickZones(_reWASDconfig.common, zones18ushort);
            }

            if (IsLeftTriggerZonesChanged(zones18ushort))
            {
                FillLeftTriggerZones(_reWASDconfig.common, zones18ushort);
            }

            if (IsRightTriggerZonesChanged(zones18ushort))
            {
                FillRightTriggerZones(_reWASDconfig.common, zones18ushort);
            }

            // Only a true flag is written. A false flag does not reset a hardware_apply that is
            // already true in the config.
            if (bindings.IsHardwareDeadzoneLeftTrigger)
            {
                GetTrigger(_reWASDconfig.common, triggerName.left, true).hardware_apply = true;
            }

            if (bindings.IsHardwareDeadzoneRightTrigger)
            {
                GetTrigger(_reWASDconfig.common, triggerName.right, true).hardware_apply = true;
            }

            // The upper bound here is strict (below 0x8000), unlike the inclusive bound used for
            // stick sensitivity. The value is scaled down by 32, so 16000 is stored as "500".
            if (bindings.LeftTrigger.RightDeadZone > 0 && bindings.LeftTrigger.RightDeadZone < 0x8000)
            {
                GetTrigger(_reWASDconfig.common, triggerName.left, true).max = (bindings.LeftTrigger.RightDeadZone / 32).ToString();
            }

            if (bindings.RightTrigger.RightDeadZone > 0 && bindings.RightTrigger.RightDeadZone < 0x8000)
            {
                GetTrigger(_reWASDconfig.common, triggerName.right, true).max = (bindings.RightTrigger.RightDeadZone / 32).ToString();
            }

            // 4. Записывание коллекций к XML.
            List<XBEliteWPF.Infrastructure.KeyBindingsModel.ShiftXBBindingCollection> shiftCollections = bindings.ShiftXBBindingCollections;

            // The base bindings go into the common section. The full shift collection list is
            // passed in, and the six false flags occupy the positions where the shift loop below
            // passes its per-shift equality results.
            WriteBaseGamepadBindingCollection(
                _reWASDconfig.common, 
                bindings, 
                shiftModificators, 
                zones18ushort, 
                shiftCollections, 
                false, 
                false,
                false,
                false,
                false,
                false,
                true);

            // With no shift collections, only the base section is written before saving.
            if (shiftCollections.Count > 0)
            {
                // Numbering starts at 1 and advances once per collection, including collections
                // whose entry is later removed, so the Nth collection always uses modifier N.
                int shiftModificatorNum = 1;

                foreach (XBEliteWPF.Infrastructure.KeyBindingsModel.ShiftXBBindingCollection shiftCollection in shiftCollections)
                {
                    shift newShift;

                    //здесь вызов WriteBaseGamepadBindingCollection с createShift в true.
                    if (shiftModificatorNum < 5)
                    {
                        // Only modifier numbers 1 to 4 are looked up. From the fifth collection
                        // on, a fresh entry without a button id is always appended.
                        if (shiftModificators[shiftModificatorNum].IsGamepad)
                        {
                            // Shift entries are matched by the button's numeric value as a string.
                            // For example, a button whose ushort value is 12 matches button_id
                            // "12".
                            Infrastructure.Enums.GamepadButton shiftModificatorButton = shiftModificators[shiftModificatorNum].GamepadButton;

                            // если по-каким то причинам в xml данной button_id отсутствует, создаем новую
                            if (!_reWASDconfig.shifts.Exists(x => x.button_id == ((ushort)shiftModificatorButton).ToString()))
                            {
                                // An entry is added only when none exists, so this path adds at
                                // most one entry per button id.
                                _reWASDconfig.shifts.Add(new shift
                                {
                                    button_id = ((ushort)shiftModificatorButton).ToString()
                                });
                            }

                            // заполняем последний Shift.
                            newShift = _reWASDconfig.shifts.Find(x => x.button_id == ((ushort)shiftModificatorButton).ToString());

                            // After the add above, Find returns either the existing entry or the
                            // one just added, and it takes the first match if several share the
                            // id.
                            string buttonDescription = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetGamepadButtonDescription(shiftModificatorButton);

                            // An empty description keeps the entry's previous description.
                            if (buttonDescription != "")
                            {
                                newShift.description = buttonDescription;
                            }

                            // Toggle is only ever set to true here; a non-toggle modifier leaves a
                            // previously stored true in place.
                            if (shiftModificators[shiftModificatorNum].IsToggle)
                            {
                                newShift.toggle = true;
                            }
                        }
                        else
                        {
                            // A modifier that is not a gamepad button gets a new entry with no
                            // button_id.
                            newShift = new shift();
                            _reWASDconfig.shifts.Add(newShift);
                        }
                    }
                    else
                    {
                        newShift = new shift();
                        _reWASDconfig.shifts.Add(newShift);
                    }

                    #region Проверка не равны ли activatorico двух коллекций.

                    // Each comparison checks the base bindings against this shift collection for
                    // one control. The results are later passed to the writer as per-control
                    // flags.
                    bool areActivatorXBBindingsEqualLeftThumbs =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings[Infrastructure.Enums.GamepadButton.BUTTON_9].ActivatorXBBindingDictionary,
                            shiftCollection[Infrastructure.Enums.GamepadButton.BUTTON_9].ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualLeftThumbLow =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings[Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_LOW].ActivatorXBBindingDictionary,
                            shiftCollection[Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_LOW].ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualLeftThumbMed =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings[Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_MED].ActivatorXBBindingDictionary,
                            shiftCollection[Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_MED].ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualLeftThumbHigh =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings[Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_HIGH].ActivatorXBBindingDictionary,
                            shiftCollection[Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_HIGH].ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualLeftThumbDirectional =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings.LeftStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary,
                            shiftCollection.LeftStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualLeftThumbDirectionalU =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings.LeftStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary,
                            shiftCollection.LeftStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualLeftThumbDirectionalR =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings.LeftStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary,
                            shiftCollection.LeftStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualLeftThumbDirectionalD =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings.LeftStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary,
                            shiftCollection.LeftStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary);

                    // True only when the left thumbstick low, med and high mappings all match the
                    // base. The flag is passed in the position that follows the left thumb button
                    // flag.
                    bool anyActivatorXBBindingRightThumbChanged =
                        areActivatorXBBindingsEqualLeftThumbLow &&
                        areActivatorXBBindingsEqualLeftThumbMed &&
                        areActivatorXBBindingsEqualLeftThumbHigh;

                    // True only when all four left stick directions match the base.
                    bool anyActivatorXBBindingLeftDirectionalChanged =
                        areActivatorXBBindingsEqualLeftThumbDirectional &&
                        areActivatorXBBindingsEqualLeftThumbDirectionalU &&
                        areActivatorXBBindingsEqualLeftThumbDirectionalR &&
                        areActivatorXBBindingsEqualLeftThumbDirectionalD;

                    bool areActivatorXBBindingsEqualRightThumbs =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings[Infrastructure.Enums.GamepadButton.BUTTON_10].ActivatorXBBindingDictionary,
                            shiftCollection[Infrastructure.Enums.GamepadButton.BUTTON_10].ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualRightThumbLow =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings[Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_LOW].ActivatorXBBindingDictionary,
                            shiftCollection[Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_LOW].ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualRightThumbMed =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings[Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_MED].ActivatorXBBindingDictionary,
                            shiftCollection[Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_MED].ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualRightThumbHigh =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings[Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH].ActivatorXBBindingDictionary,
                            shiftCollection[Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH].ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualRightThumbDirectional =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings.RightStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary,
                            shiftCollection.RightStickDirectionalGroup.LeftDirectionValue.ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualRightThumbDirectionalU =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings.RightStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary,
                            shiftCollection.RightStickDirectionalGroup.UpDirectionValue.ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualRightThumbDirectionalR =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings.RightStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary,
                            shiftCollection.RightStickDirectionalGroup.RightDirectionValue.ActivatorXBBindingDictionary);

                    bool areActivatorXBBindingsEqualRightThumbDirectionalD =
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.IsActivatorDictionaryMappingsEqual(
                            bindings.RightStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary,
                            shiftCollection.RightStickDirectionalGroup.DownDirectionValue.ActivatorXBBindingDictionary);

                    // Built from the right thumbstick low, med and high comparisons and passed in
                    // the position after the right thumb button flag.
                    bool anyActivatorXBBindingLeftThumbChanged =
                        areActivatorXBBindingsEqualRightThumbLow &&
                        areActivatorXBBindingsEqualRightThumbMed &&
                        areActivatorXBBindingsEqualRightThumbHigh;

                    // True only when all four right stick directions match the base.
                    bool anyActivatorXBBindingRightDirectionalChanged =
                        areActivatorXBBindingsEqualRightThumbDirectional &&
                        areActivatorXBBindingsEqualRightThumbDirectionalU &&
                        areActivatorXBBindingsEqualRightThumbDirectionalR &&
                        areActivatorXBBindingsEqualRightThumbDirectionalD;

                    #endregion

                    // The flags follow the order used in the base call: left thumb button, left
                    // zones, left directions, right thumb button, right zones, right directions.
                    // Null is passed for the shift list, so nesting stays one level deep.
                    WriteBaseGamepadBindingCollection(
                        newShift,
                        shiftCollection,
                        shiftModificators,
                        zones18ushort,
                        null,// шифт коллекции не должны включать в себя другие шифт коллекции.
                        areActivatorXBBindingsEqualLeftThumbs,
                        anyActivatorXBBindingRightThumbChanged,
                        anyActivatorXBBindingLeftDirectionalChanged,
                        areActivatorXBBindingsEqualRightThumbs,
                        anyActivatorXBBindingLeftThumbChanged,
                        anyActivatorXBBindingRightDirectionalChanged,
                        true);

                    // An entry that received no button, stick or trigger data is removed. This
                    // also drops an entry reused from the existing shifts list, together with the
                    // description and toggle set above.
                    if (
                            newShift.button.Count == 0 &&
                            newShift.stick.Count == 0 &&
                            newShift.trigger.Count == 0
                        )
                    {
                        _reWASDconfig.shifts.Remove(newShift);
                    }

                    shiftModificatorNum++;
                }
            }

            // All earlier steps change only the in-memory config, and nothing reaches the file
            // until this call.
            _reWASDconfig.SaveToFile(fileName, out Exception exc);

            // A save failure is traced under this method's name and is not rethrown, so the method
            // returns normally either way.
            if (exc != null)
            {
                Tracer.TraceException(exc, $"{nameof(WriteBindingsToFile)}");
            }

            // XMl Serialization end
            // Here is the end of XMLSerialization implementation
        }

        /// <summary>
        /// Shift modifier info keyed by modifier number. The write loop reads keys 1 to 4 through
        /// the indexer.
        /// </summary>
        private class ShiftModificatorDictionary : Dictionary<int, ShiftModificator>
        {
            /// <summary>
            /// A one-argument overload next to the inherited out-parameter TryGetValue. It returns
            /// null for a missing key where the indexer would throw, at the cost of two lookups.
            /// </summary>
            public ShiftModificator TryGetValue(int key)
            {
                if (!ContainsKey(key))
                {
                    return null;
                }

                return base[key];
            }
        }

        /// <summary>
        /// Extends the controller-button base with a modifier number, a back reference to its
        /// dictionary, a description and a toggle flag. IsGamepad and GamepadButton, which the
        /// write loop reads, come from the base class.
        /// </summary>
        private class ShiftModificator : XBEliteWPF.Infrastructure.KeyBindingsModel.AssociatedControllerButton
        {
            public int ShiftModificatorNum { get; set; }

            public ShiftModificatorDictionary HostCollection { get; set; }

            public string Description { get; set; }

            public bool IsToggle { get; set; }

            /// <summary>
            /// Sets only the owner and the number. Description stays null and IsToggle stays false
            /// until they are assigned.
            /// </summary>
            public ShiftModificator(ShiftModificatorDictionary hostCollection, int shiftModificatorNum)
            {
                HostCollection = hostCollection;
                ShiftModificatorNum = shiftModificatorNum;
            }
        }
    }
}
