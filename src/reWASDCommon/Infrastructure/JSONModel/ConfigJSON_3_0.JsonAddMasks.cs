/*
 * Builds the mask entries of a 3.0 JSON config and the lookups over them. Both Add methods append
 * a mask to the caller's list only when no equal mask is there yet, and on that first add they
 * record its id in _maskItemConditionDictionary or _maskItemConditionCollectionDictionary. The
 * GetXxxMaskCounter methods later scan those dictionaries and return 0 when nothing matches.
 * InitJsonSchema parses the schema text that GetJsonSchema reads from an embedded resource and
 * caches it behind _jsonSchemaInit. ConvertShiftModifier makes each set shift button jump into its
 * shift layer and back, and FixVirtualDS4TouchpadClickMapping renumbers a trackpad click when the
 * first virtual gamepad is a DS4.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JalraLia.NET.Common.Utils;
using Manatee.Json;
using Manatee.Json.Schema;
using Manatee.Json.Serialization;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        #region Private Methods

        /// <summary>
        /// Add event overlay button Mask witch operate only with one button.
        /// </summary>
        private bool JsonAddOverlaySingleButtonMask(int circleId, int sectorId, ref List<reWASDConfigJSON_3_0.Mask> jsonMaskList, uint maskId, string description = "")
        {
            // A null list is reported as failure before anything is built, and nothing is recorded
            // in _maskItemConditionDictionary in that case.
            if (jsonMaskList == null)
            {
                return false;
            }

            // The mask carries no button, only this one RadialMenuSet holding the circle and
            // sector ids.
            reWASDConfigJSON_3_0.RadialMenuSet radialMenuSet = new reWASDConfigJSON_3_0.RadialMenuSet
            {
                CircleId = circleId,
                SectorId = sectorId
            };

            // A null or empty description leaves Description unset rather than storing an empty
            // string.
            if (!string.IsNullOrEmpty(description))
            {
                radialMenuSet.Description = description;
            }

            reWASDConfigJSON_3_0.MaskMask jsonMaskItem = new reWASDConfigJSON_3_0.MaskMask
            {
                Id = maskId,
                RadialMenuSet = new List<reWASDConfigJSON_3_0.RadialMenuSet>
                {
                    radialMenuSet
                }
            };

            // Duplicates are detected through MaskMask.Equals against every entry already in the
            // list. When one matches, nothing is added or recorded, yet the method still returns
            // true, so callers see a repeated mask as success.
            if (!jsonMaskList.Exists(x => x.MaskMask.Equals(jsonMaskItem)))
            {
                jsonMaskList.Add(jsonMaskItem);

                // Registers maskId with a condition built from 255 and BTN_EMPTY and family
                // Unknown. The id becomes a key of _maskItemConditionDictionary, the same
                // dictionary GetSingleButtonMaskCounter searches.
                _maskItemConditionDictionary.Add(maskId, new MaskItemCondition(255, GamepadButton.BTN_EMPTY)
                    {
                        ControllerFamily = ControllerFamily.Unknown
                    
                });
            }

            // True means the list was usable, not necessarily that a new mask was added.
            return true;
        }

        /// <summary>
        /// Add complex Mask.
        /// </summary>
        private bool JsonAddComplexMask(ref List<reWASDConfigJSON_3_0.Mask> jsonMaskList, MaskItemConditionCollection maskItemConditionCollection, uint maskCounter, byte keyboardDeviceIndexStart, byte mouseDeviceIndexStart)
        {
            // As in the overlay variant, a null list fails without touching either dictionary.
            if (jsonMaskList == null)
            {
                return false;
            }

            // The whole collection is counted here, not the relevant items iterated below. A
            // collection can therefore pass this check and still yield fewer than two Set entries,
            // since items can also be skipped by family.
            if (maskItemConditionCollection.Count < 2)
            {
                //Complex Mask must contains at least 2 buttons conditions
                return false;
            }

            // The mask id is the caller's maskCounter. One Set entry is appended per kept
            // condition, in the order GetRelevantItemsCollection yields them.
            reWASDConfigJSON_3_0.MaskMask jsonMaskItem = new reWASDConfigJSON_3_0.MaskMask
            {
                Id = maskCounter,
                Set = new List<reWASDConfigJSON_3_0.Set>()
            };

            foreach (MaskItemCondition maskItemCondition in maskItemConditionCollection.GetRelevantItemsCollection())
            {
                // Conditions whose family is neither gamepad nor keyboard/mouse add no Set at all,
                // rather than an empty one.
                if (!maskItemCondition.ControllerFamily.IsGamepad() && !maskItemCondition.ControllerFamily.IsKeyboardOrMouse()) continue;

                reWASDConfigJSON_3_0.Set set = new reWASDConfigJSON_3_0.Set();

                if (maskItemCondition.ControllerFamily.IsGamepad())
                {
                    // Gamepad device ids are one-based in the JSON, so ControllerFamilyIndex 0
                    // becomes DeviceId 1; ButtonId is the numeric GamepadButton value.
                    set.DeviceId = maskItemCondition.ControllerFamilyIndex + 1;
                    set.ButtonId = (int)maskItemCondition.GamepadButton;
                    
                    // Description is copied only when the helper returns non-empty text.
                    string buttonDescription = XBUtils.GetGamepadButtonDescription(maskItemCondition.GamepadButton);
                    if (!string.IsNullOrEmpty(buttonDescription))
                    {
                        set.Description = buttonDescription;
                    }
                }

                if (maskItemCondition.ControllerFamily.IsKeyboardOrMouse())
                {
                    // Keyboard and mouse buttons use the index of their scan code in KeyScanCodeV2
                    // as their ButtonId.
                    int scancode = XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.GetIndex(maskItemCondition.KeyScanCode);

                    if (maskItemCondition.KeyScanCode.IsMouseDigital)
                    {
                        // Digital mouse buttons are shifted down by 247, so an index of 248
                        // becomes 1 and 250 becomes 3.
                        scancode = scancode - (248 - 1);
                    }

                    if (maskItemCondition.ControllerFamily.IsKeyboard())
                    {
                        // The device index is keyboardDeviceIndexStart plus the condition's family
                        // index, narrowed to byte, then passed with the scan code category to
                        // CalculatePeripheralDeviceIndex and made one-based. For example, start 2
                        // and family index 1 pass byte 3, and a returned 5 stores DeviceId 6.
                        set.DeviceId = CalculatePeripheralDeviceIndex((byte)(keyboardDeviceIndexStart + maskItemCondition.ControllerFamilyIndex), maskItemCondition.KeyScanCode.KeyScanCodeCategory) + 1;
                    }

                    if (maskItemCondition.ControllerFamily.IsMouse())
                    {
                        // Same computation as the keyboard branch, but offset from
                        // mouseDeviceIndexStart.
                        set.DeviceId = CalculatePeripheralDeviceIndex((byte)(mouseDeviceIndexStart + maskItemCondition.ControllerFamilyIndex), maskItemCondition.KeyScanCode.KeyScanCodeCategory) + 1;
                    }
                    

                    // Assigned after the mouse adjustment above, so the shifted index is what gets
                    // stored.
                    set.ButtonId = scancode;


                    // The scan code's own Description is used, and empty text leaves the field
                    // unset.
                    string buttonDescription = maskItemCondition.KeyScanCode.Description;
                    if (!string.IsNullOrEmpty(buttonDescription))
                    {
                        set.Description = buttonDescription;
                    }
                }

                // Each kept condition appends exactly one Set to the mask.
                jsonMaskItem.Set.Add(set);
            }

            // Same duplicate rule as the overlay mask: an equal mask already in the list means no
            // add and no record, but the result is still true.
            if (!jsonMaskList.Exists(x => x.MaskMask.Equals(jsonMaskItem)))
            {
                jsonMaskList.Add(jsonMaskItem);

                // Keeps the whole condition collection under maskCounter. GetComplexMaskCounter
                // later finds this id by comparing the collection's MaskItemBitMaskWrapper.
                _maskItemConditionCollectionDictionary.Add(maskCounter, maskItemConditionCollection);
            }

            return true;
        }

        /// <summary>
        /// Get single button Mask Counter value if Mask not found return 0
        /// </summary>
        private uint GetSingleButtonMaskCounter(byte deviceIndex, GamepadButton button)
        {
            // Matches are counted first and First is called only afterwards, so First never runs
            // on an empty match. Both passes use the same button and device index test.
            if (_maskItemConditionDictionary.Values.Count(x => x.GamepadButton == button && x.ControllerFamilyIndex == deviceIndex) == 0)
            {
                // 0 doubles as "not found", so a mask registered under id 0 could not be told
                // apart from a missing one.
                return 0;
            }

            // When several entries match, the first one in the dictionary's enumeration order
            // wins.
            return _maskItemConditionDictionary.First(x => x.Value.GamepadButton == button && x.Value.ControllerFamilyIndex == deviceIndex).Key;
        }

        /// <summary>
        /// Get single button Mask Counter value if Mask not found return 0
        /// </summary>
        private uint GetSingleButtonMaskCounter(byte deviceIndex, XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2 keyScanCode)
        {
            // Same two-pass search as the gamepad overload, matching on KeyScanCode with ==
            // instead of on GamepadButton.
            if (_maskItemConditionDictionary.Values.Count(x => x.KeyScanCode == keyScanCode && x.ControllerFamilyIndex == deviceIndex) == 0)
            {
                return 0;
            }

            // Returns the key of the first matching condition.
            return _maskItemConditionDictionary.First(x => x.Value.KeyScanCode == keyScanCode && x.Value.ControllerFamilyIndex == deviceIndex).Key;
        }

        /// <summary>
        /// Get complex Mask Counter value if Mask not found return 0
        /// </summary>
        private uint GetComplexMaskCounter(MaskItemBitMaskWrapper maskItemBitMaskWrapper)
        {
            // An empty dictionary or a null wrapper returns 0 without looping.
            if (_maskItemConditionCollectionDictionary.Count == 0 || maskItemBitMaskWrapper == null)
            {
                return 0;
            }

            foreach (KeyValuePair<uint, MaskItemConditionCollection> maskItemConditionCollectionKeyValuePair in _maskItemConditionCollectionDictionary)
            {
                // Uses the wrapper's Equals overload with false as its second argument. The first
                // matching collection's key is returned, so iteration order decides between equal
                // masks.
                if (maskItemConditionCollectionKeyValuePair.Value.MaskItemBitMaskWrapper.Equals(maskItemBitMaskWrapper, false))
                {
                    return maskItemConditionCollectionKeyValuePair.Key;
                }
            }

            // 0 again means that no complex mask matched.
            return 0;
        }

        /// <summary>
        /// Setup Json Schema for 3.0
        /// </summary>
        private void InitJsonSchema(bool force = false)
        {
            // The schema is parsed once per instance, and force reparses it even after a success.
            if (_jsonSchemaInit && !force)
            {
                return;
            }

            string jsonString = GetJsonSchema();
            // An empty string is GetJsonSchema's failure signal. Returning here leaves
            // _jsonSchemaInit false, so the next call tries again.
            if (string.IsNullOrEmpty(jsonString))
            {
                Tracer.TraceWrite("InitJsonSchema: Error! GetJsonSchema() return SchemaFile NullOrEmpty");
                return;
            }

            JsonSerializer jsonSerializer = new JsonSerializer();
            // Manatee.Json parses the text into a JsonValue, and the serializer turns that into
            // the JsonSchema object stored in _jsonSchema.
            JsonValue jsonValue = JsonValue.Parse(jsonString);

            _jsonSchema = jsonSerializer.Deserialize<JsonSchema>(jsonValue);

            // The flag is set only after _jsonSchema is assigned, so a true flag always comes with
            // a parsed schema.
            _jsonSchemaInit = true;

            Tracer.TraceWrite("InitJsonSchema: success");
        }

        private string GetJsonSchema()
        {
            // The schema is read from the assembly that contains this code, not from disk.
            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream stream = null;
            try
            {
                // GetManifestResourceStream returns null when no resource has this exact name.
                stream = assembly.GetManifestResourceStream("reWASDCommon.Infrastructure.JSONModel.configjsonschema.ConfigJSONSchema_3.0.json");
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup are traced and leave stream null, so they fall
                // through to the null branch below.
                Tracer.TraceException(ex, "GetJsonSchema");
            }

            if (stream == null)
            {
                Tracer.TraceWrite("GetJsonSchema: Error! ManifestStream is NULL");
                // The empty string tells InitJsonSchema that loading failed.
                return "";
            }
            // The whole resource is read as one string by StreamReader, which uses UTF-8 by
            // default and detects a byte order mark.
            StreamReader reader = new StreamReader(stream);
            string jsonString = reader.ReadToEnd();

            // Closing the reader also closes the underlying resource stream.
            reader.Close();
            reader.Dispose();

            return jsonString;
        }

        private void ConvertShiftModifier(ShiftModificatorDictionary shiftModificators, MainXBBindingCollection bindings, ControllerFamily controllerFamily)
        {
            // The switch fills this with the shift modifiers whose key type matches
            // controllerFamily.
            List<KeyValuePair<int, ShiftModificator>> candidateShiftModificatorList;
            switch (controllerFamily)
            {
                // Families other than gamepad, keyboard and mouse have nothing to convert.
                default:
                    return;
                case ControllerFamily.Gamepad:
                    // Gamepad candidates exclude modifiers flagged as mouse buttons.
                    candidateShiftModificatorList = shiftModificators.Where(x => x.Value.IsGamepad && !x.Value.IsMouseButton).ToList();
                    break;
                case ControllerFamily.Keyboard:
                    // Keyboard takes scan-code modifiers whose scan code is a keyboard key, and
                    // Mouse below takes those whose scan code is a digital mouse button.
                    candidateShiftModificatorList = shiftModificators.Where(x => x.Value.IsKeyScanCode && x.Value.KeyScanCode.IsKeyboard).ToList();
                    break;
                case ControllerFamily.Mouse:
                    candidateShiftModificatorList = shiftModificators.Where(x => x.Value.IsKeyScanCode && x.Value.KeyScanCode.IsMouseDigital).ToList();
                    break;
            }

            // Each modifier's dictionary key is its shift layer number. It is used both to fetch
            // that layer's bindings and as the JumpToShift target.
            foreach (KeyValuePair<int, ShiftModificator> shiftModificatorKeyValuePair in candidateShiftModificatorList)
            {
                // Null or unset modifiers are skipped, as are modifiers that have no shift
                // collection for their layer.
                if (shiftModificatorKeyValuePair.Value != null && shiftModificatorKeyValuePair.Value.IsSet)
                {
                    ShiftXBBindingCollection shiftXBBindingCollection = bindings.GetShiftXBBindingCollections(shiftModificatorKeyValuePair.Key);

                    if (shiftXBBindingCollection != null)
                    {
                        if (controllerFamily.IsGamepad())
                        {
                            // The base-layer binding for the shift button is created if missing,
                            // along with its activator dictionary, so the base layer can hold the
                            // jump.
                            if (!bindings.Contains(shiftModificatorKeyValuePair.Value.GamepadButton))
                            {
                                bindings[shiftModificatorKeyValuePair.Value.GamepadButton] = new XBEliteWPF.Infrastructure.KeyBindingsModel.XB.XBBinding(bindings);
                            }
                            if (bindings[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary == null)
                            {
                                bindings[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary = new XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.ActivatorXBBindingDictionary(shiftModificatorKeyValuePair.Value.GamepadButton);
                            }
                            
                            if (bindings[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary != null)
                            {
                                // Only the Single activator of the base binding is copied. A clone
                                // of it goes into the shift layer's binding for the same button,
                                // and the dictionary or an empty Single slot is created there
                                // first when absent.
                                foreach (KeyValuePair<ActivatorType, XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB.ActivatorXBBinding> keyValuePair in bindings[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary.Where(x => x.Key == ActivatorType.Single))
                                {
                                    if (shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary == null)
                                    {
                                        shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary = new XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.ActivatorXBBindingDictionary(shiftModificatorKeyValuePair.Value.GamepadButton);
                                    }

                                    if (shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary[keyValuePair.Key] == null)
                                    {
                                        shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary.FillEmpty(keyValuePair.Key);
                                    }

                                    // A clone, not the base entry itself, is what gets stored in
                                    // the shift layer.
                                    shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary[keyValuePair.Key] = keyValuePair.Value.Clone();

                                }


                                #region GamepadButton

                                // Return path out of the shift layer: a toggle modifier sets
                                // JumpToShift 0 on the Single activator, while a hold modifier
                                // sets it on Release instead.
                                if (shiftModificatorKeyValuePair.Value.IsToggle)
                                {
                                    if (shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary[ActivatorType.Single] == null)
                                    {
                                        shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Single);
                                    }
                                    //toggle go to the first item (without shift modificator)
                                    shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary[ActivatorType.Single].JumpToShift = 0;
                                }
                                else
                                {
                                    //on demand hold out enable or disable
                                    if (shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary[ActivatorType.Release] == null)
                                    {
                                        shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Release);
                                    }
                                    shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary[ActivatorType.Release].JumpToShift = 0;
                                }

                                // A remap or unmap on the base button is carried into the shift
                                // layer as a clone of RemapedTo.
                                if (bindings[shiftModificatorKeyValuePair.Value.GamepadButton].IsRemapedOrUnmapped)
                                {
                                    shiftXBBindingCollection[shiftModificatorKeyValuePair.Value.GamepadButton].RemapedTo = bindings[shiftModificatorKeyValuePair.Value.GamepadButton].RemapedTo.Clone();
                                }

                                #endregion
                            }

                            // On the base-layer side, an empty Single activator is created for the
                            // button if needed, then pointed at this modifier's layer. For
                            // example, key 2 makes a press in layer 0 switch to shift 2.
                            if (bindings[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary[ActivatorType.Single] == null)
                            {
                                bindings[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary[ActivatorType.Single] = new XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB.ActivatorXBBinding(shiftModificatorKeyValuePair.Value.GamepadButton, ActivatorType.Single);
                            }

                            bindings[shiftModificatorKeyValuePair.Value.GamepadButton].ActivatorXBBindingDictionary[ActivatorType.Single].JumpToShift = shiftModificatorKeyValuePair.Key;
                        }

                        if (controllerFamily.IsKeyboard() || controllerFamily.IsMouse())
                        {
                            // The collection's CreateOnDemand value is saved, forced to true for
                            // the accesses below, and restored at the end of this branch, so
                            // callers see it unchanged.
                            bool initialCreateOnDemand = bindings.ControllerBindings.CreateOnDemand;
                            bindings.ControllerBindings.CreateOnDemand = true;
                            
                            if (!bindings.ControllerBindings.Contains(shiftModificatorKeyValuePair.Value.KeyScanCode))
                            {
                                bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode] = new XBEliteWPF.Infrastructure.KeyBindingsModel.XB.XBBinding(bindings);
                            }
                            if (bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary == null)
                            {
                                bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary = new XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.ActivatorXBBindingDictionary(shiftModificatorKeyValuePair.Value.KeyScanCode);
                            }

                            if (bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary != null)
                            {
                                // The shift layer gets its own ControllerBindingsCollection if it
                                // had none. Its CreateOnDemand flag is saved and forced on in the
                                // same way, then restored before the block ends.
                                if (shiftXBBindingCollection.ControllerBindings == null)
                                {
                                    shiftXBBindingCollection.ControllerBindings = new XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings.ControllerBindingsCollection(shiftXBBindingCollection, false);
                                }
                                bool initialCreateOnDemandShift = shiftXBBindingCollection.ControllerBindings.CreateOnDemand;
                                shiftXBBindingCollection.ControllerBindings.CreateOnDemand = true;

                                // Mirrors the gamepad path, keyed by the scan code: only the
                                // Single activator is cloned into the shift layer.
                                foreach (KeyValuePair<ActivatorType, XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB.ActivatorXBBinding> keyValuePair in bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary.Where(x => x.Key == ActivatorType.Single))
                                {
                                    if (shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary == null)
                                    {
                                        shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary = new XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.ActivatorXBBindingDictionary(shiftModificatorKeyValuePair.Value.KeyScanCode);
                                    }

                                    if (shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary[keyValuePair.Key] == null)
                                    {
                                        shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary.FillEmpty(keyValuePair.Key);
                                    }

                                    shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary[keyValuePair.Key] = keyValuePair.Value.Clone();

                                }


                                #region KeyScanCode

                                // Same return rule as for gamepad buttons: toggle returns on
                                // Single and hold returns on Release, both with JumpToShift 0.
                                if (shiftModificatorKeyValuePair.Value.IsToggle)
                                {
                                    if (shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary[ActivatorType.Single] == null)
                                    {
                                        shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Single);
                                    }
                                    //toggle go to the first item (without shift modificator)
                                    shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary[ActivatorType.Single].JumpToShift = 0;
                                }
                                else
                                {
                                    //on demand hold out enable or disable
                                    if (shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary[ActivatorType.Release] == null)
                                    {
                                        shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Release);
                                    }
                                    shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary[ActivatorType.Release].JumpToShift = 0;
                                }

                                // The base key's remap state is cloned into the shift layer, as it
                                // is for gamepad buttons.
                                if (bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].IsRemapedOrUnmapped)
                                {
                                    shiftXBBindingCollection.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].RemapedTo = bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].RemapedTo.Clone();
                                }

                                // Restored inside this block, the only place where it was changed.
                                shiftXBBindingCollection.ControllerBindings.CreateOnDemand = initialCreateOnDemandShift;

                                #endregion
                            }

                            // A base-layer Single press jumps to this modifier's layer, as in the
                            // gamepad branch.
                            if (bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary[ActivatorType.Single] == null)
                            {
                                bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary[ActivatorType.Single] = new XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB.ActivatorXBBinding(shiftModificatorKeyValuePair.Value.KeyScanCode, ActivatorType.Single);
                            }

                            bindings.ControllerBindings[shiftModificatorKeyValuePair.Value.KeyScanCode].ActivatorXBBindingDictionary[ActivatorType.Single].JumpToShift = shiftModificatorKeyValuePair.Key;

                            // Restores the base collection's flag saved at the start of this
                            // branch.
                            bindings.ControllerBindings.CreateOnDemand = initialCreateOnDemand;
                        }
                    }
                }
            }
        }

        private void FixVirtualDS4TouchpadClickMapping(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, ref reWASDConfigJSON_3_0.Gamepad gamepadItem)
        {
            // Either null reference ends the method with nothing changed.
            if (rewasdJson == null || gamepadItem == null)
            {
                return;
            }

            // Only a trackpad-1 click entry is ever rewritten.
            if (gamepadItem.ButtonId != (int)GamepadButton.BTN_TRACKPAD_1_CLICK)
            {
                return;
            }
            
            // The virtual gamepad list comes from the same JSON being built, and with none present
            // nothing changes.
            List<reWASDConfigJSON_3_0.GamepadElement> gamepadElementList = JsonGetDevicesVirtualGamepad(ref rewasdJson, false);
            if (gamepadElementList == null || gamepadElementList.Count <= 0)
            {
                return;
            }

            // Only the virtual gamepad whose Id is 1 is checked, and it must be of type Ds4.
            reWASDConfigJSON_3_0.GamepadElement ds4GamepadElement = gamepadElementList.Find(x => x.Id == 1);

            if (ds4GamepadElement == null || ds4GamepadElement.Type != reWASDConfigJSON_3_0.GamepadType.Ds4)
            {
                return;
            }

            // The entry is changed in place. For example, a trackpad click mapped while the
            // virtual pad with Id 1 is a DS4 is stored as BUTTON_12.
            gamepadItem.ButtonId = (int)GamepadButton.BUTTON_12;

            // An empty string returned here leaves Description untouched.
            string buttonDescription = XBUtils.GetGamepadButtonDescription(GamepadButton.BTN_TRACKPAD_1_CLICK); // we store previous name to the description
            if (buttonDescription != "")
            {
                gamepadItem.Description = buttonDescription;
            }
        }
        #endregion

    }
}
