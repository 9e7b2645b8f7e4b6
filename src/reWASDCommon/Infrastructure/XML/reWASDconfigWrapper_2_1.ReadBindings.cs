/*
 * Converts a parsed reWASD 2.1 XML configuration into a MainXBBindingCollection and reports
 * whether the loaded settings should be saved in the converted form. ReadBindingsFromFile and
 * ReadBindingsFromXmlContent each get a reWASDConfigXML_2_1.rewasd object, one from a file path
 * and one from an XML string, and pass it to ReadBindingsFromFileInternal, which does all the
 * work. That method writes defaults into the collection and then overlays values from the XML:
 * stick sensitivities, trigger settings, mouse values, process names and metadata. It gathers
 * stick and trigger zone thresholds into one 18-slot array, reads the main and shift button
 * layers, adjusts shift layers for swapped or inverted sticks, and copies the thresholds onto the
 * stick and trigger groups. A single needSaveConverted flag, set along the way, becomes the return
 * value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using reWASDCommon;
using reWASDCommon.Infrastructure;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using reWASDCommon.Infrastructure.Enums;
using Microsoft.Win32;
using reWASDCommon.Utils;
using BelsaZo;
using JalraLia.NET.Common.Utils;

namespace reWASDCommon.Infrastructure.XML
{
    public partial class reWASDconfigWrapper_2_1
    {
        /// <summary>
        /// Fills bindings in place from rewasdXml and returns true when a value it reads differs
        /// from its built-in default in one of the ways flagged below, or when a helper read
        /// reports a change. Numbers are parsed with Convert.ToUInt16, so non-numeric text, or a
        /// number above 65535, throws FormatException or OverflowException out of this method. A
        /// number that parses but falls outside its accepted range is ignored, and the default
        /// stays.
        /// </summary>
        private bool ReadBindingsFromFileInternal(reWASDConfigXML_2_1.rewasd rewasdXml, MainXBBindingCollection bindings)
        {
            int i;
            bool needSaveConverted = false;
            // Shift modifier settings start from the default collection. The shift loop further
            // down sets a button and a toggle flag per slot, and this same dictionary is passed to
            // every ReadBaseGamepadBindingCollection call, so all of them see the same shift
            // assignments.
            ShiftModificatorDictionary curShiftModifierDictionary = CreateDefaultShiftModificatorsCollection();

            // Eighteen threshold slots shared by every zone step below. Going by the copies at the
            // end, slots 0-2 and 3-5 hold left and right stick X low/med/high, and slots 12-14 and
            // 15-17 hold the matching Y values. Slots 6 and 9 are read as left and right trigger
            // Low. Each THRESHOLD_DESCRIPTIONS entry writes X values at its Offset and Y values at
            // Offset + 12.
            ushort[] deadZoneThreshholdValues = GeneratorUtils.CreateInitializedArray<ushort>(18);
            // All four sensitivities get the same default before the XML is read, so an absent
            // stick element or sensitivity attribute leaves 13573 in place.
            bindings.LeftStickDirectionalGroup.XSensitivity = 13573;
            bindings.LeftStickDirectionalGroup.YSensitivity = 13573;
            bindings.RightStickDirectionalGroup.XSensitivity = 13573;
            bindings.RightStickDirectionalGroup.YSensitivity = 13573;
            
            // Looked up here for the sensitivity and trigger settings; the zone loop below looks
            // them up again for each description. Any of the four may be null when its element is
            // absent, and every use checks for that.
            reWASDConfigXML_2_1.stick currStickLeft = GetStick(rewasdXml.common, reWASDConfigXML_2_1.stickName.left, false);
            reWASDConfigXML_2_1.stick currStickRight = GetStick(rewasdXml.common, reWASDConfigXML_2_1.stickName.right, false);
            reWASDConfigXML_2_1.trigger currTriggerLeft = GetTrigger(rewasdXml.common, reWASDConfigXML_2_1.triggerName.left, false);
            reWASDConfigXML_2_1.trigger currTriggerRight = GetTrigger(rewasdXml.common, reWASDConfigXML_2_1.triggerName.right, false);
            if (currStickLeft != null)
            {
                // Only 1 to 32768 is accepted; 0 or a larger value is dropped and the default
                // stays. Any accepted value other than 13573 marks the result for saving: "20000"
                // sets XSensitivity to 20000 and needSaveConverted to true, while "13573" changes
                // nothing.
                if (!String.IsNullOrEmpty(currStickLeft.x_sensitivity))
                {
                    ushort tmp_val = Convert.ToUInt16(currStickLeft.x_sensitivity);
                    if ((tmp_val > 0) && (tmp_val <= 32768))
                    {
                        bindings.LeftStickDirectionalGroup.XSensitivity = tmp_val;
                        if (tmp_val != 13573)
                        {
                            needSaveConverted = true;
                        }
                    }
                }
                if (!String.IsNullOrEmpty(currStickLeft.y_sensitivity))
                {
                    ushort tmp_val = Convert.ToUInt16(currStickLeft.y_sensitivity);
                    if ((tmp_val > 0) && (tmp_val <= 32768))
                    {
                        bindings.LeftStickDirectionalGroup.YSensitivity = tmp_val;
                        if (tmp_val != 13573)
                        {
                            needSaveConverted = true;
                        }
                    }
                }
            }
            // Same rules as the left stick: 1..32768 is accepted, and anything other than 13573
            // marks the config for saving.
            if (currStickRight != null)
            {
                if (!String.IsNullOrEmpty(currStickRight.x_sensitivity))
                {
                    ushort tmp_val = Convert.ToUInt16(currStickRight.x_sensitivity);
                    if ((tmp_val > 0) && (tmp_val <= 32768))
                    {
                        bindings.RightStickDirectionalGroup.XSensitivity = tmp_val;
                        if (tmp_val != 13573)
                        {
                            needSaveConverted = true;
                        }
                    }
                }
                if (!String.IsNullOrEmpty(currStickRight.y_sensitivity))
                {
                    ushort tmp_val = Convert.ToUInt16(currStickRight.y_sensitivity);
                    if ((tmp_val > 0) && (tmp_val <= 32768))
                    {
                        bindings.RightStickDirectionalGroup.YSensitivity = tmp_val;
                        if (tmp_val != 13573)
                        {
                            needSaveConverted = true;
                        }
                    }
                }
            }

            // hardware_apply alone marks the config for saving, whatever the other trigger values
            // are.
            if (currTriggerLeft != null)
            {
                if (currTriggerLeft.hardware_apply)
                {
                    bindings.IsHardwareDeadzoneLeftTrigger = true;
                    needSaveConverted = true;
                }
                // The stored max is scaled by 32 into RightDeadZone, so "100" gives 3200. Only
                // 1..1022 is accepted, so the largest product, 1022 * 32 = 32704, fits in a
                // ushort. This value does not set needSaveConverted.
                if (!String.IsNullOrEmpty(currTriggerLeft.max))
                {
                    ushort tmp_val = Convert.ToUInt16(currTriggerLeft.max);
                    if ((tmp_val > 0) && (tmp_val < 1023))
                    {
                        bindings.LeftTrigger.RightDeadZone = (ushort)(tmp_val * 32);
                    }
                }
            }
            // Mirrors the left trigger: hardware_apply marks the config for saving, and a max of
            // 1..1022 is scaled by 32 into RightDeadZone.
            if (currTriggerRight != null)
            {
                if (currTriggerRight.hardware_apply)
                {
                    bindings.IsHardwareDeadzoneRightTrigger = true;
                    needSaveConverted = true;
                }
                if (!String.IsNullOrEmpty(currTriggerRight.max))
                {
                    ushort tmp_val = Convert.ToUInt16(currTriggerRight.max);
                    if ((tmp_val > 0) && (tmp_val < 1023))
                    {
                        bindings.RightTrigger.RightDeadZone = (ushort)(tmp_val * 32);
                    }
                }
            }

            // Mouse defaults are written first, so a missing config element leaves these values.
            // Unlike the stick settings, none of the mouse values affects needSaveConverted.
            bindings.MouseSensitivity = 4;
            bindings.MouseDeflection = 8;
            bindings.MouseAcceleration = 8;
            bindings.WheelDeflection = 13;
            // The ?. operator makes a missing mouse_sensitivity element count as empty. The
            // accepted range is 1..100.
            if (!String.IsNullOrEmpty(rewasdXml.config.mouse_sensitivity?.value))
            {
                 ushort tmp_value = Convert.ToUInt16(rewasdXml.config.mouse_sensitivity.value);
                if ((tmp_value > 0) && (tmp_value <= 100))
                {
                    bindings.MouseSensitivity = tmp_value;
                }
            }
            // Deflection accepts 1..16; 0 or a larger value keeps the default of 8.
            if (!String.IsNullOrEmpty(rewasdXml.config.mouse_deflection?.value))
            {
                ushort tmp_value = Convert.ToUInt16(rewasdXml.config.mouse_deflection.value);
                if ((tmp_value > 0) && (tmp_value <= 16))
                {
                    bindings.MouseDeflection = tmp_value;
                }
            }
            // Wheel deflection accepts 1..16, the same range as mouse deflection, although its
            // default is 13.
            if (!String.IsNullOrEmpty(rewasdXml.config.wheel_deflection?.value))
            {
                ushort tmp_value = Convert.ToUInt16(rewasdXml.config.wheel_deflection.value);
                if ((tmp_value > 0) && (tmp_value <= 16))
                {
                    bindings.WheelDeflection = tmp_value;
                }
            }
            // Unlike the other mouse values, acceleration accepts 0, so its range is 0..16.
            if (!String.IsNullOrEmpty(rewasdXml.config.mouse_acceleration?.value))
            {
                ushort tmp_value = Convert.ToUInt16(rewasdXml.config.mouse_acceleration.value);
                if (tmp_value <= 16)
                {
                    bindings.MouseAcceleration = tmp_value;
                }
            }
            // The list is created if missing and then emptied, so process names never pile up
            // across repeated loads into the same bindings object.
            if (bindings.ProcessNames == null)
            {
                bindings.ProcessNames = new List<string>();
            }
            bindings.ProcessNames.Clear();
            // Splits the text on ';' and trims each piece. "a.exe; b.exe;" gives "a.exe" and
            // "b.exe": after the last ';', firstIndx equals the length, IndexOf returns -1, and
            // nothing more is added. Adjacent separators, as in "a;;b", add an empty string
            // between the names.
            if (!String.IsNullOrEmpty(rewasdXml.config.process_name?.Value))
            {
                string values = rewasdXml.config.process_name.Value;
                int indx;
                int firstIndx = 0;
                do
                {
                    // Searching from firstIndx is allowed even when firstIndx equals values.Length
                    // after a trailing ';'; IndexOf then returns -1.
                    indx = values.IndexOf(';',firstIndx);
                    if (indx >= 0)
                    {
                        bindings.ProcessNames.Add(values.Substring(firstIndx, indx - firstIndx).Trim());
                        firstIndx = indx + 1;
                    }
                    else
                    {
                        // Adds the text after the last separator, or the whole string when there
                        // is no separator. The loop then ends because indx is -1.
                        if (firstIndx < values.Length)
                        {
                            bindings.ProcessNames.Add(values.Substring(firstIndx, values.Length - firstIndx).Trim());
                        }
                    }
                } while (indx > 0);
            }
            // Comment is overwritten only when the XML has a non-empty one; otherwise the existing
            // Comment on bindings stays, and the app name fallback below reads it.
            if (!string.IsNullOrEmpty(rewasdXml.config.comment?.Value))
            {
                bindings.Comment = rewasdXml.config.comment.Value;
            }
            // The app name comes from app_name when present. Otherwise it comes from a comment of
            // the form "Custom configuration to play X", so "Custom configuration to play Racer"
            // gives "Racer". Failing both, it is "Game".
            if (!string.IsNullOrEmpty(rewasdXml.config.app_name?.Value))
            {
                bindings.AppName = rewasdXml.config.app_name.Value;
            }
            else if (!string.IsNullOrEmpty(bindings.Comment) && bindings.Comment.StartsWith("Custom configuration to play "))
            {
                // Remove drops exactly the prefix length; the rest of the comment is kept
                // untrimmed.
                string commentString = bindings.Comment;
                bindings.AppName = commentString.Remove(0, "Custom configuration to play ".Length);
            }
            else
            {
                bindings.AppName = "Game";
            }
            // Author, like Comment, is replaced only when the XML gives a non-empty value.
            if (!string.IsNullOrEmpty(rewasdXml.config.author?.Value))
            {
                bindings.Author = rewasdXml.config.author.Value;
            }

            // Both helpers get the threshold array by ref. The radial tests just below run on
            // whatever these helpers leave in the array, before the description loop writes its
            // own values into the same slots.
            GetStickZones(rewasdXml.common, ref deadZoneThreshholdValues);
            GetTriggerZones(rewasdXml.common, ref deadZoneThreshholdValues);

            // Exactly one of the two zoning flags ends up true for each stick. A non-radial result
            // selects elliptic zoning and marks the config for saving.
            if (IsLeftStickZonesRadial(ref deadZoneThreshholdValues))
            {
                bindings.LeftStickDirectionalGroup.IsEllipticZoning = false;
                bindings.LeftStickDirectionalGroup.IsRadialZoning = true;
            }
            else
            {
                bindings.LeftStickDirectionalGroup.IsRadialZoning = false;
                bindings.LeftStickDirectionalGroup.IsEllipticZoning = true;
                needSaveConverted = true;
            }

            // Same radial-or-elliptic decision for the right stick, with the same effect on
            // needSaveConverted.
            if (IsRightStickZonesRadial(ref deadZoneThreshholdValues))
            {
                bindings.RightStickDirectionalGroup.IsEllipticZoning = false;
                bindings.RightStickDirectionalGroup.IsRadialZoning = true;
            }
            else
            {
                bindings.RightStickDirectionalGroup.IsRadialZoning = false;
                bindings.RightStickDirectionalGroup.IsEllipticZoning = true;
                needSaveConverted = true;
            }

            // Each THRESHOLD_DESCRIPTIONS entry collects up to three X thresholds into values and,
            // for sticks, matching Y thresholds into yValues. It then writes them into the shared
            // array at the entry's Offset. A description that no switch case matches collects
            // nothing.
            for (i = 0; i < THRESHOLD_DESCRIPTIONS.Length; i++)
            {
                // The X and Y write counters are separate because X values are padded to three
                // slots below, while Y values are written only as read.
                byte writeIndex = 0;
                byte writeYIndex = 0;
                List<ushort> values = new List<ushort>(3);
                List<ushort> yValues = new List<ushort>(3);
                string currentDescription = THRESHOLD_DESCRIPTIONS[i].Description;
                reWASDConfigXML_2_1.zone currZone = null, currZoneY = null, currZoneMed = null, currZoneYMed = null,
                currZoneHigh = null, currZoneYHigh = null;
                ushort currValue, currYValue, currValueMed, currYValueMed, currValueHigh, currYValueHigh;
                reWASDConfigXML_2_1.zone currTriggerZone = null, currTriggerZoneMed = null, currTriggerZoneHigh = null;
                ushort currTrigger,currTriggerMed,currTriggerHigh;
                switch (currentDescription)
                {
                    // Low, med and high each add one X value. A missing value, or one outside
                    // 1..MaxValue, is replaced by that zone's default (7849, 16155 or 24461). A
                    // valid X value brings its y_value along if that is also within 1..MaxValue;
                    // otherwise Y repeats X. For example, a low value of "9000" with no y_value
                    // adds 9000 to both lists.
                    case "LeftStickZones":
                        // Looked up again rather than reusing currStickLeft from above, with the
                        // same arguments.
                        currStickLeft = GetStick(rewasdXml.common, reWASDConfigXML_2_1.stickName.left, false);
                        if (currStickLeft != null)
                        {
                            currZone = GetStickZone(currStickLeft, reWASDConfigXML_2_1.zoneName.low, false);
                            // With a missing low zone or an empty value, both axes take the low
                            // default.
                            if (String.IsNullOrEmpty(currZone?.value)) 
                            {
                                values.Add(7849);
                                yValues.Add(7849);
                            } 
                            else
                            {
                                currValue = Convert.ToUInt16(currZone.value);
                                // MaxValue comes from the current THRESHOLD_DESCRIPTIONS entry,
                                // and a parsed 0 counts as invalid.
                                if ((currValue > 0) && (currValue <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currValue);


                                    if (!String.IsNullOrEmpty(currZone?.y_value))
                                    {
                                        currYValue = Convert.ToUInt16(currZone.y_value);
                                        if ((currYValue > 0) && (currYValue <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                        {
                                            yValues.Add(currYValue);
                                        }
                                        else
                                        {
                                            yValues.Add(currValue);
                                        }
                                    }
                                    else
                                    {
                                        yValues.Add(currValue);
                                    }
                                }
                                else
                                {
                                    values.Add(7849);
                                    yValues.Add(7849);
                                }
                            }

                            // The medium zone follows the low-zone pattern, with 16155 as its
                            // default.
                            currZoneMed = GetStickZone(currStickLeft, reWASDConfigXML_2_1.zoneName.med, false);
                            if (!String.IsNullOrEmpty(currZoneMed?.value))
                            {
                                currValueMed = Convert.ToUInt16(currZoneMed.value);
                                if ((currValueMed > 0) && (currValueMed <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currValueMed);


                                    if (!String.IsNullOrEmpty(currZoneMed?.y_value))
                                    {
                                        currYValueMed = Convert.ToUInt16(currZoneMed.y_value);
                                        if ((currYValueMed > 0) &&
                                            (currYValueMed <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                        {
                                            yValues.Add(currYValueMed);
                                        }
                                        else
                                        {
                                            yValues.Add(currValueMed);
                                        }
                                    }
                                    else
                                    {
                                        yValues.Add(currValueMed);
                                    }
                                }
                                else
                                {
                                    values.Add(16155);
                                    yValues.Add(16155);
                                }
                            }
                            else
                            {
                                values.Add(16155);
                                yValues.Add(16155);
                            }

                            // The high zone follows the same pattern, with 24461 as its default.
                            currZoneHigh = GetStickZone(currStickLeft, reWASDConfigXML_2_1.zoneName.high, false);
                            if (!String.IsNullOrEmpty(currZoneHigh?.value))
                            {
                                currValueHigh = Convert.ToUInt16(currZoneHigh.value);
                                if ((currValueHigh > 0) && (currValueHigh <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currValueHigh);


                                    if (!String.IsNullOrEmpty(currZoneHigh?.y_value))
                                    {
                                        currYValueHigh = Convert.ToUInt16(currZoneHigh.y_value);
                                        if ((currYValueHigh > 0) && (currYValueHigh <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                        {
                                            yValues.Add(currYValueHigh);
                                        }
                                        else
                                        {
                                            yValues.Add(currValueHigh);
                                        }
                                    }
                                    else
                                    {
                                        yValues.Add(currValueHigh);
                                    }
                                }
                                else
                                {
                                    values.Add(24461);
                                    yValues.Add(24461);
                                }
                            }
                            else
                            {
                                values.Add(24461);
                                yValues.Add(24461);
                            }
                        }


                        // The lists are empty here only when the left stick element is absent; the
                        // three defaults then fill each axis.
                        if (values.Count == 0)
                        {
                            values.Add(7849);
                            values.Add(16155);
                            values.Add(24461);
                        }

                        if (yValues.Count == 0)
                        {
                            yValues.Add(7849);
                            yValues.Add(16155);
                            yValues.Add(24461);
                        }
                        break;
                    // The right stick uses the same rules as the left, with defaults 8689, 16715
                    // and 24741.
                    case "RightStickZones":
                        currStickRight = GetStick(rewasdXml.common, reWASDConfigXML_2_1.stickName.right, false);
                        if (currStickRight != null)
                        {
                            currZone = GetStickZone(currStickRight, reWASDConfigXML_2_1.zoneName.low, false);
                            if (String.IsNullOrEmpty(currZone?.value))
                            {
                                values.Add(8689);
                                yValues.Add(8689);
                            }
                            else
                            {
                                currValue = Convert.ToUInt16(currZone.value);
                                if ((currValue > 0) && (currValue <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currValue);

                                    if (!String.IsNullOrEmpty(currZone?.y_value))
                                    {
                                        currYValue = Convert.ToUInt16(currZone.y_value);
                                        if ((currYValue > 0) && (currYValue <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                        {
                                            yValues.Add(currYValue);
                                        }
                                        else
                                        {
                                            yValues.Add(currValue);
                                        }
                                    }
                                    else
                                    {
                                        yValues.Add(currValue);
                                    }
                                }
                                else
                                {
                                    values.Add(8689);
                                    yValues.Add(8689);
                                }
                            }

                            currZoneMed = GetStickZone(currStickRight, reWASDConfigXML_2_1.zoneName.med, false);
                            if (!String.IsNullOrEmpty(currZoneMed?.value))
                            {
                                currValueMed = Convert.ToUInt16(currZoneMed.value);
                                if ((currValueMed > 0) && (currValueMed <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currValueMed);

                                    if (!String.IsNullOrEmpty(currZoneMed?.y_value))
                                    {
                                        currYValueMed = Convert.ToUInt16(currZoneMed.y_value);
                                        if ((currYValueMed > 0) &&
                                            (currYValueMed <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                        {
                                            yValues.Add(currYValueMed);
                                        }
                                        else
                                        {
                                            yValues.Add(currValueMed);
                                        }
                                    }
                                    else
                                    {
                                        yValues.Add(currValueMed);
                                    }
                                }
                                else
                                {
                                    values.Add(16715);
                                    yValues.Add(16715);
                                }
                            }
                            else
                            {
                                values.Add(16715);
                                yValues.Add(16715);
                            }

                            currZoneHigh = GetStickZone(currStickRight, reWASDConfigXML_2_1.zoneName.high, false);
                            if (!String.IsNullOrEmpty(currZoneHigh?.value))
                            {
                                currValueHigh = Convert.ToUInt16(currZoneHigh.value);
                                if ((currValueHigh > 0) && (currValueHigh <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currValueHigh);
                                    
                                    if (!String.IsNullOrEmpty(currZoneHigh?.y_value))
                                    {
                                        currYValueHigh = Convert.ToUInt16(currZoneHigh.y_value);
                                        if ((currYValueHigh > 0) && (currYValueHigh <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                        {
                                            yValues.Add(currYValueHigh);
                                        }
                                        else
                                        {
                                            yValues.Add(currValueHigh);
                                        }
                                    }
                                    else
                                    {
                                        yValues.Add(currValueHigh);
                                    }
                                }
                                else
                                {
                                    values.Add(24741);
                                    yValues.Add(24741);
                                }
                            }
                            else
                            {
                                values.Add(24741);
                                yValues.Add(24741);
                            }
                        }


                        // Fallback used when the right stick element is missing.
                        if (values.Count == 0)
                        {
                            values.Add(8689);
                            values.Add(16715);
                            values.Add(24741);
                        }

                        if (yValues.Count == 0)
                        {
                            yValues.Add(8689);
                            yValues.Add(16715);
                            yValues.Add(24741);
                        }
                        break;
                    // Triggers collect only X values, so yValues stays empty and the Y loop writes
                    // no slot at Offset + 12. Missing or out-of-range low, med and high values
                    // fall back to 30, 361 and 692.
                    case "LeftTriggerZones":
                        currTriggerLeft = GetTrigger(rewasdXml.common, reWASDConfigXML_2_1.triggerName.left, false);
                        if (currTriggerLeft != null)
                        {
                            currTriggerZone = GetTriggerZone(currTriggerLeft,reWASDConfigXML_2_1.zoneName.low,  false);
                            if (String.IsNullOrEmpty(currTriggerZone?.value))
                            {
                                values.Add(30);
                            }
                            else
                            {
                                currTrigger = Convert.ToUInt16(currTriggerZone.value);
                                if ((currTrigger > 0) && (currTrigger <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currTrigger);
                                }
                                else
                                {
                                    values.Add(30);    
                                }
                            }

                            currTriggerZoneMed = GetTriggerZone(currTriggerLeft,reWASDConfigXML_2_1.zoneName.med,  false);
                            if (!String.IsNullOrEmpty(currTriggerZoneMed?.value))
                            {
                                currTriggerMed = Convert.ToUInt16(currTriggerZoneMed.value);
                                if ((currTriggerMed > 0) && (currTriggerMed <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currTriggerMed);
                                }
                                else
                                {
                                    values.Add(361);    
                                }
                            } 
                            else
                            {
                                values.Add(361);
                            }

                            currTriggerZoneHigh = GetTriggerZone(currTriggerLeft, reWASDConfigXML_2_1.zoneName.high, false);
                            if (!String.IsNullOrEmpty(currTriggerZoneHigh?.value))
                            {
                                currTriggerHigh = Convert.ToUInt16(currTriggerZoneHigh.value);
                                if ((currTriggerHigh > 0) && (currTriggerHigh <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currTriggerHigh);
                                }
                                else
                                {
                                    values.Add(692);    
                                }
                            } 
                            else
                            {
                                values.Add(692);
                            }
                        }

                        // Defaults used when the left trigger element is absent.
                        if (values.Count == 0)
                        {
                            values.Add(30);
                            values.Add(361);
                            values.Add(692);
                        }
                        break;
                    // Same rules and defaults as the left trigger.
                    case "RightTriggerZones":
                        currTriggerRight = GetTrigger(rewasdXml.common, reWASDConfigXML_2_1.triggerName.right, false);
                        if (currTriggerRight != null)
                        {
                            currTriggerZone = GetTriggerZone(currTriggerRight, reWASDConfigXML_2_1.zoneName.low, false);
                            if (String.IsNullOrEmpty(currTriggerZone?.value))
                            {
                                values.Add(30);    
                            }
                            else
                            {
                                currTrigger = Convert.ToUInt16(currTriggerZone.value);
                                if ((currTrigger > 0) && (currTrigger <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currTrigger);    
                                }
                                else
                                {
                                    values.Add(30);    
                                }
                            }

                            currTriggerZoneMed = GetTriggerZone(currTriggerRight, reWASDConfigXML_2_1.zoneName.med, false);
                            if (!String.IsNullOrEmpty(currTriggerZoneMed?.value))
                            {
                                currTriggerMed = Convert.ToUInt16(currTriggerZoneMed.value);
                                if ((currTriggerMed > 0) && (currTriggerMed <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currTriggerMed);    
                                }
                                else
                                {
                                    values.Add(361);    
                                }
                            }
                            else
                            {
                                values.Add(361);
                            }

                            currTriggerZoneHigh =
                                GetTriggerZone(currTriggerRight, reWASDConfigXML_2_1.zoneName.high, false);
                            if (!String.IsNullOrEmpty(currTriggerZoneHigh?.value))
                            {
                                currTriggerHigh = Convert.ToUInt16(currTriggerZoneHigh.value);
                                if ((currTriggerHigh > 0) && (currTriggerHigh <= THRESHOLD_DESCRIPTIONS[i].MaxValue))
                                {
                                    values.Add(currTriggerHigh);    
                                }
                                else
                                {
                                    values.Add(692);    
                                }
                            }
                            else
                            {
                                values.Add(692);
                            }
                        }

                        // Defaults used when the right trigger element is absent.
                        if (values.Count == 0)
                        {
                            values.Add(30);
                            values.Add(361);
                            values.Add(692);
                        }
                        break;
                }

                // Each Offset has three slots per axis, so a fourth value would write into the
                // next description's slots. The whole read stops with an exception instead.
                if (values.Count > 3)
                {
                    throw new System.Exception("Too many zone limits specified for key " + THRESHOLD_DESCRIPTIONS[i].Description);
                }
                // Only the X thresholds are sorted ascending before they are written, so the X
                // slots run low to high even if the XML gives med below low. yValues keep the
                // order they were added in: low, med, high.
                values.Sort();
                foreach (ushort val in values)
                {
                    deadZoneThreshholdValues[THRESHOLD_DESCRIPTIONS[i].Offset + writeIndex] = val;
                    writeIndex = (byte)(writeIndex + 1);
                }
                // Y values go twelve slots after the same description's X values; for example,
                // Offset 0 writes X to 0-2 and Y to 12-14.
                foreach (ushort val in yValues)
                {
                    deadZoneThreshholdValues[THRESHOLD_DESCRIPTIONS[i].Offset + writeYIndex + 12] = val;
                    writeYIndex = (byte)(writeYIndex + 1);
                }
                // Runs only when fewer than three X values were written. Each pass repeats the
                // previous X slot, and the Y slot twelve further on, but only when that previous
                // slot is within MaxValue.
                while (writeIndex < 3)
                {
                    if (deadZoneThreshholdValues[THRESHOLD_DESCRIPTIONS[i].Offset + writeIndex - 1] <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
                    {
                        deadZoneThreshholdValues[THRESHOLD_DESCRIPTIONS[i].Offset + writeIndex] = deadZoneThreshholdValues[THRESHOLD_DESCRIPTIONS[i].Offset + writeIndex - 1];
                    }
                    if (deadZoneThreshholdValues[THRESHOLD_DESCRIPTIONS[i].Offset + writeIndex - 1 + 12] <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
                    {
                        deadZoneThreshholdValues[THRESHOLD_DESCRIPTIONS[i].Offset + writeIndex + 12] = deadZoneThreshholdValues[THRESHOLD_DESCRIPTIONS[i].Offset + writeIndex - 1 + 12];
                    }

                    writeIndex = (byte)(writeIndex + 1);
                }
            }

            
            
            // If any zone set differs from its defaults, as judged by the four helpers, the config
            // is marked for saving. The helpers inspect the array after every description has been
            // written.
            if (IsLeftStickZonesChanged(deadZoneThreshholdValues) || IsRightStickZonesChanged(deadZoneThreshholdValues) ||
                IsLeftTriggerZonesChanged(deadZoneThreshholdValues) || IsRightTriggerZonesChanged(deadZoneThreshholdValues))
            {
                needSaveConverted = true;
            }
            // Reads the main button layer from the common section; a true result from the helper
            // is another reason to save.
            if (ReadBaseGamepadBindingCollection(rewasdXml.common, bindings, curShiftModifierDictionary, true))
            {
                needSaveConverted = true;
            }
            // Shift layers are numbered from 1, and at most four are read; the loop breaks when
            // shiftIndex reaches 5, so XML shifts after the fourth are ignored.
            if (rewasdXml.shifts.Count > 0)
            {
                int shiftIndex = 1;
                foreach(reWASDConfigXML_2_1.shift currShift in rewasdXml.shifts)
                {
                    if (shiftIndex > 4) break;
                    
                    // The numeric button_id is matched against the Button values in
                    // GAMEPAD_BUTTON_DESCRIPTIONS. A button that cannot act as a shift modifier is
                    // stored as NotSelected.
                    if (!String.IsNullOrEmpty(currShift.button_id))
                    {
                        var GamepadButton = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, item => (int)item.Button == Convert.ToUInt16(currShift.button_id));

                        if (!GamepadButton.Button.IsShiftModifierable())
                        {
                            GamepadButton = GamepadButtonDescription.NotSelected;
                        }

                        curShiftModifierDictionary[shiftIndex].GamepadButton = GamepadButton.Button;
                    }

                    // The shift's bindings are read only when the collection already has a layer
                    // for this index; otherwise only the modifier button and the toggle flag are
                    // recorded.
                    if (bindings.IsExistShiftXBBindingCollections(shiftIndex))
                    {
                        if (ReadBaseGamepadBindingCollection(currShift, bindings.GetShiftXBBindingCollections(shiftIndex), curShiftModifierDictionary, true))
                        {
                            needSaveConverted = true;
                        }
                    }

                    // Toggle is only ever switched on here; false leaves whatever the default
                    // dictionary held.
                    if (currShift.toggle)
                    {
                        curShiftModifierDictionary[shiftIndex].IsToggle = true;
                    }

                    shiftIndex++;
                }
            }
            // Adjusts each shift layer so its stick directions follow the main layer's swap and
            // inversion settings. It changes a stick only when the stick's four directions still
            // have their default hardware remap and its click button (BUTTON_9 for left, BUTTON_10
            // for right) still maps to that same stick's click.
            foreach(ShiftXBBindingCollection direction in bindings.ShiftXBBindingCollections)
            {
                // The stick-direction and click checks are ANDed below: isLeftNoConstantRemapLeft
                // needs default directions on the left stick and BUTTON_9 mapped to
                // LeftStickClick.
                bool isLeftDefaultHwRemap = direction.LeftStickDirectionalGroup.IsStickDirectionDefaultHwRemap(Stick.Left);
                bool isRightDefaultHwRemap = direction.RightStickDirectionalGroup.IsStickDirectionDefaultHwRemap(Stick.Right);
                bool LeftStickClickReBind = Object.Equals(direction[GamepadButton.BUTTON_9].RemapedTo, GamepadButtonDescription.LeftStickClick);
                bool RightStickClickReBind = Object.Equals(direction[GamepadButton.BUTTON_10].RemapedTo, GamepadButtonDescription.RightStickClick);

                bool isLeftNoConstantRemapLeft = isLeftDefaultHwRemap && LeftStickClickReBind;
                bool isRightNoConstantRemapRight = isRightDefaultHwRemap && RightStickClickReBind;

                // When the layer's left stick is unchanged and the main layer swaps or inverts it,
                // the layer first copies the main left stick's inherited values.
                if (isLeftNoConstantRemapLeft)
                {
                    if (bindings.IsLeftStickSwapped || bindings.IsLeftStickXInverted || bindings.IsLeftStickYInverted)
                    {
                        direction.CopyInheritedValuesFromMainLeftStick();
                    }
                }

                // Same inheritance step for the right stick, keyed on the right-stick flags of the
                // main layer.
                if (isRightNoConstantRemapRight)
                {
                    if (bindings.IsRightStickSwapped || bindings.IsRightStickXInverted || bindings.IsRightStickYInverted)
                    {
                        direction.CopyInheritedValuesFromMainRightStick();
                    }
                }


                // The left stick's mappings and click are saved into locals before any write,
                // because the left-swap block overwrites them and the right-swap block needs the
                // originals.
                if (bindings.IsLeftStickSwapped || bindings.IsRightStickSwapped)
                {
  
                    LeftStickDirectionalGroup leftStick = direction.LeftStickDirectionalGroup;
                    RightStickDirectionalGroup rightStick = direction.RightStickDirectionalGroup;
                    GamepadButtonDescription leftVal       = leftStick.LeftDirectionValue.RemapedTo;
                    GamepadButtonDescription upVal         = leftStick.UpDirectionValue.RemapedTo;
                    GamepadButtonDescription rightVal      = leftStick.RightDirectionValue.RemapedTo;
                    GamepadButtonDescription downVal       = leftStick.DownDirectionValue.RemapedTo;

                    GamepadButtonDescription valueOfLeftClick = direction[GamepadButton.BUTTON_9].RemapedTo;

                    // If both sticks are unchanged, the layer swaps their current mappings. If
                    // only the left is, the left stick takes the right stick's default directions
                    // and click.
                    if (bindings.IsLeftStickSwapped && isLeftNoConstantRemapLeft)
                    {
                        if (isRightNoConstantRemapRight)
                        {
                            //Swap Values
                            leftStick.LeftDirectionValue.RemapedTo = rightStick.LeftDirectionValue.RemapedTo;
                            leftStick.UpDirectionValue.RemapedTo = rightStick.UpDirectionValue.RemapedTo;
                            leftStick.RightDirectionValue.RemapedTo = rightStick.RightDirectionValue.RemapedTo;
                            leftStick.DownDirectionValue.RemapedTo = rightStick.DownDirectionValue.RemapedTo;
                            direction[GamepadButton.BUTTON_9].RemapedTo = direction[GamepadButton.BUTTON_10].RemapedTo;
                        }
                        else
                        {
                            //Swap default values
                            leftStick.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
                            leftStick.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
                            leftStick.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
                            leftStick.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
                            direction[GamepadButton.BUTTON_9].RemapedTo = GamepadButtonDescription.RightStickClick;
                        }
                    }

                    // Mirror of the left case. With both sticks unchanged it uses the left values
                    // saved before the left block ran, so the sticks truly trade mappings rather
                    // than both ending with the right stick's. If only the right stick is
                    // unchanged, it takes the left stick's default directions and click.
                    if (bindings.IsRightStickSwapped && isRightNoConstantRemapRight)
                    {
                        if (isLeftNoConstantRemapLeft)
                        {
                            //Swap Values
                            rightStick.LeftDirectionValue.RemapedTo = leftVal;
                            rightStick.UpDirectionValue.RemapedTo = upVal;
                            rightStick.RightDirectionValue.RemapedTo = rightVal;
                            rightStick.DownDirectionValue.RemapedTo = downVal;
                            direction[GamepadButton.BUTTON_10].RemapedTo = valueOfLeftClick;
                        }
                        else
                        {
                            // Default Values
                            rightStick.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
                            rightStick.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
                            rightStick.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
                            rightStick.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
                            direction[GamepadButton.BUTTON_10].RemapedTo = GamepadButtonDescription.LeftStickClick;
                        }
                    }
                }
                // Inversion runs after any swap, so it acts on the already swapped mappings. It
                // applies to each unchanged stick whose main-layer axis is inverted; the arguments
                // (false, true) are passed straight to InvertStickX and InvertStickY.
                if (isLeftNoConstantRemapLeft)
                {
                    if (bindings.IsLeftStickXInverted|| bindings.IsLeftStickYInverted)
                    {
                        if (bindings.IsLeftStickXInverted)
                        {
                            direction.LeftStickDirectionalGroup.InvertStickX(false, true);
                        }
                        if (bindings.IsLeftStickYInverted)
                        {
                            direction.LeftStickDirectionalGroup.InvertStickY(false, true);
                        }
                    }
                }
                // Same inversion handling for the right stick.
                if (isRightNoConstantRemapRight)
                {
                    if (bindings.IsRightStickXInverted || bindings.IsRightStickYInverted)
                    {
                        if (bindings.IsRightStickXInverted)
                        {
                            direction.RightStickDirectionalGroup.InvertStickX(false, true);
                        }
                        if (bindings.IsRightStickYInverted)
                        {
                            direction.RightStickDirectionalGroup.InvertStickY(false, true);
                        }
                    }
                }
            }

            // Runs after every zone value is collected and before anything is copied out, so the
            // trigger Low values below are read from the array as
            // XBUtils.ConvertTriggerThresholdsToNewRange has rewritten it.
            XBUtils.ConvertTriggerThresholdsToNewRange(ref deadZoneThreshholdValues);

            // Copies thresholds out of the shared array: X low/med/high from a description's first
            // three slots and Y from twelve slots later. Each trigger takes only its Low value,
            // from slots 6 and 9.
            bindings.LeftStickDirectionalGroup.XLow = deadZoneThreshholdValues[0];
            bindings.LeftStickDirectionalGroup.XMed = deadZoneThreshholdValues[1];
            bindings.LeftStickDirectionalGroup.XHigh = deadZoneThreshholdValues[2];
            bindings.LeftStickDirectionalGroup.YLow = deadZoneThreshholdValues[12];
            bindings.LeftStickDirectionalGroup.YMed = deadZoneThreshholdValues[13];
            bindings.LeftStickDirectionalGroup.YHigh = deadZoneThreshholdValues[14];
            bindings.RightStickDirectionalGroup.XLow = deadZoneThreshholdValues[3];
            bindings.RightStickDirectionalGroup.XMed = deadZoneThreshholdValues[4];
            bindings.RightStickDirectionalGroup.XHigh = deadZoneThreshholdValues[5];
            bindings.RightStickDirectionalGroup.YLow = deadZoneThreshholdValues[15];
            bindings.RightStickDirectionalGroup.YMed = deadZoneThreshholdValues[16];
            bindings.RightStickDirectionalGroup.YHigh = deadZoneThreshholdValues[17];
            bindings.LeftTrigger.Low = deadZoneThreshholdValues[6];
            bindings.RightTrigger.Low = deadZoneThreshholdValues[9];



            // True means at least one of the checks above found a reason to save.
            return needSaveConverted;
        }

        /// <summary>
        /// Loads and parses the file, then converts it. This method catches nothing, so exceptions
        /// from loading, or from the number parsing inside the conversion, reach the caller.
        /// </summary>
        public bool ReadBindingsFromFile(string fileName, MainXBBindingCollection bindings)
        {
            var rewasdXml = reWASDConfigXML_2_1.rewasd.LoadFromFile(fileName);

            return ReadBindingsFromFileInternal(rewasdXml, bindings);
        }

        /// <summary>
        /// Deserialization and conversion share one try block. On any exception, the exception is
        /// returned through the out parameter and traced, and the method returns false. A false
        /// result with exception null means the conversion succeeded and found nothing to save.
        /// </summary>
        public bool ReadBindingsFromXmlContent(string xmlContent, MainXBBindingCollection bindings, out Exception exception)
        {
            exception = null;
            try
            {
                var rewasdXml = reWASDConfigXML_2_1.rewasd.Deserialize(xmlContent);

                return ReadBindingsFromFileInternal(rewasdXml, bindings);
            }
            catch (Exception ex)
            {
                exception = ex;
                // The trace records only the message; the caller gets the full exception through
                // the out parameter.
                Tracer.TraceWrite("reWASDconfigWrapper_2_1: ReadBindingsFromXmlContent: Exception: " + ex.Message, false);
            }
            return false;
        }
    }
}
