/*
 * Converts a version 2.0 controller-mapping XML profile, already parsed into a generated object
 * model, into a MainXBBindingCollection with its shift layers, and returns whether anything
 * differs from built-in defaults. The two public readers obtain the model and pass it to
 * ReadBindingsFromFileInternal. That method reads global stick, trigger and mouse settings,
 * gathers zone limits into an 18-slot thresholds array, and calls ReadBaseGamepadBindingCollection
 * for the main layer and then for each shift layer. It then applies axis remaps and shift
 * inheritance and writes the thresholds back. One ShiftModificatorDictionary per read is shared by
 * every layer read.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Utils.Wrappers;
using System.Windows;

namespace reWASDCommon.Infrastructure.XML
{
    /// <summary>
    /// Keeps no state between reads. Every reading method works on the model passed in, plus a
    /// thresholds array and a shift dictionary that each ReadBindingsFromFileInternal call creates
    /// fresh.
    /// </summary>
    public class reWASDconfigWrapper_2_0
    {
        #region local class

        /// <summary>
        /// Shift slots keyed by shift number. The bindings reader indexes it directly with numbers
        /// 1 to 4, which CreateDefaultShiftModificatorsCollection pre-populates, so those indexer
        /// lookups do not meet a missing key.
        /// </summary>
        private class ShiftModificatorDictionary : Dictionary<int, ShiftModificator>
        {
            /// <summary>
            /// Adds a one-argument lookup that returns null for an absent key, where the indexer
            /// would throw KeyNotFoundException. The base two-argument TryGetValue with an out
            /// parameter stays callable alongside it.
            /// </summary>
            public new ShiftModificator TryGetValue(int key)
            {
                if (!this.ContainsKey(key))
                {
                    return null;
                }
                return base[key];
            }
        }

        /// <summary>
        /// One shift slot. The inherited IsGamepad and GamepadButton members say which gamepad
        /// button activates the layer. ReadBindingsFromFileInternal fills them from each shift's
        /// button_id, and ReadBaseGamepadBindingCollection checks them to leave that button
        /// unmapped inside its own layer.
        /// </summary>
        private class ShiftModificator : AssociatedControllerButton
        {
            /// <summary>
            /// Shift number this slot stands for, 0 to 4 as created by
            /// CreateDefaultShiftModificatorsCollection.
            /// </summary>
            public int ShiftModificatorNum { get; set; }
            /// <summary>
            /// Back-reference to the dictionary that owns this slot, set once by the constructor.
            /// </summary>
            public ShiftModificatorDictionary HostCollection { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// Set from the shift element's toggle attribute and otherwise left false.
            /// </summary>
            public bool IsToggle { get; set; }

            public ShiftModificator(ShiftModificatorDictionary hostCollection, int shiftModificatorNum)
            {
                HostCollection = hostCollection;
                ShiftModificatorNum = shiftModificatorNum;
            }
        }

        #endregion

        #region var
        /// <summary>
        /// Model built by the constructor with default mouse values. The reading methods take their
        /// model as a parameter and do not consult this field.
        /// </summary>
        private reWASDConfigXML_2_0.rewasd _reWASDconfig;
        #endregion

        #region consts
        /// <summary>
        /// One entry per zone group, read through Offset, MaxValue and Description. Offset is where
        /// the group's three X limits start in the thresholds array, and MaxValue is the largest
        /// accepted limit. Description is the text the switch in ReadBindingsFromFileInternal
        /// matches. Stick Y limits sit at Offset plus 12, so RightStickZones at offset 3 uses X
        /// slots 3-5 and Y slots 15-17. Triggers have no Y slots.
        /// </summary>
        private XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION[] THRESHOLD_DESCRIPTIONS = new XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION[4]
        {
            new XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION(0u, 32768, "LeftStickZones"),
            new XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION(3u, 32768, "RightStickZones"),
            new XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION(6u, 1023, "LeftTriggerZones"),
            new XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION(9u, 1023, "RightTriggerZones")
        };

        #endregion

        /// <summary>
        /// Seeds _reWASDconfig with version 2.0 and the mouse defaults 4, 8, 8 and 13, the same
        /// numbers ReadBindingsFromFileInternal assigns before parsing. The values are stored as
        /// text because the model keeps these settings as strings.
        /// </summary>
        public reWASDconfigWrapper_2_0()
        {
            // Eighteen slots in the shared layout: left stick X 0-2, right stick X 3-5, left
            // trigger 6-8, right trigger 9-11, left stick Y 12-14 and right stick Y 15-17. The
            // numbers assigned below are the defaults the IsXxxZonesChanged checks compare
            // against.
            ushort[] thresholds = new ushort[18];
            _reWASDconfig = new reWASDConfigXML_2_0.rewasd();
            _reWASDconfig.version = 2.0m;
            _reWASDconfig.config.mouse_sensitivity.value = ((ushort)4).ToString();
            _reWASDconfig.config.mouse_deflection.value = ((ushort)8).ToString();
            _reWASDconfig.config.mouse_acceleration.value = ((ushort)8).ToString();
            _reWASDconfig.config.wheel_deflection.value = ((ushort)13).ToString();
            thresholds[0] = 7849;
            thresholds[1] = 16155;
            thresholds[2] = 24461;
            thresholds[3] = 8689;
            thresholds[4] = 16715;
            thresholds[5] = 24741;
            thresholds[6] = 30;
            thresholds[7] = 361;
            thresholds[8] = 692;
            thresholds[9] = 30;
            thresholds[10] = 361;
            thresholds[11] = 692;
            thresholds[12] = 7849;
            thresholds[13] = 16155;
            thresholds[14] = 24461;
            thresholds[15] = 8689;
            thresholds[16] = 16715;
            thresholds[17] = 24741;
        }

        /// <summary>
        /// Creates slots 0 through 4, five in all, each pointing back at the new dictionary. Layer
        /// reads use numbers 1 to 4 through the indexer, which throws for a missing key, so every
        /// number they can use exists here.
        /// </summary>
        private ShiftModificatorDictionary CreateDefaultShiftModificatorsCollection()
        {
            ShiftModificatorDictionary collection = new ShiftModificatorDictionary();
            for (int i = 0; i <= 4; i++)
            {
                collection.Add(i, new ShiftModificator(collection, i));
            }
            return collection;
        }

        /// <summary>
        /// Maps an activator key's action attribute to a macro key type. Any action other than
        /// down, up and single_down yields InvalidType, which the activator readers skip instead of
        /// adding a key event.
        /// </summary>
        private MacroKeyType ConvertActivatorKeyAction(reWASDConfigXML_2_0.activatorKeyAction action)
        {
            switch (action)
            {
                case reWASDConfigXML_2_0.activatorKeyAction.down:
                    return MacroKeyType.Down;
                case reWASDConfigXML_2_0.activatorKeyAction.up:
                    return MacroKeyType.Up;
                case reWASDConfigXML_2_0.activatorKeyAction.single_down:
                    return MacroKeyType.SingleDown;
                // InvalidType is a sentinel: callers compare against it and drop the step rather
                // than failing the whole activator.
                default:
                    return MacroKeyType.InvalidType;
            }
        }

        /// <summary>
        /// Parses an activator's mode and timing attributes. The return value only separates
        /// HoldUntilRelease from Onetime; turbo, toggle and repeat come back through the ref flags
        /// and counters. The flags are only ever set to true, never cleared, so callers pass them
        /// in initialised. Example: mode repeat, times 12000, pause1 300 and delay 7 give
        /// repeatCount 9999, repeatInterval 255 and keyDelay 7, and the call returns Onetime.
        /// Non-numeric text makes Convert.ToInt32 throw, and negative numbers pass the upper clamps
        /// unchanged.
        /// </summary>
        private MacroSequenceType ConvertToMacroSequenceType(string xmlMode, string xmlRepeatCount, string xmlRepeatInterval, string xmlKeyDelay, ref bool isTurbo, ref bool isToggle, ref int repeatCount, ref int repeatInterval, ref int keyDelay)
        {
            // An empty or missing mode returns before any attribute is parsed, so all ref outputs
            // keep the caller's values.
            if (string.IsNullOrEmpty(xmlMode))
            {
                return MacroSequenceType.Onetime;
            }
            // The three mode tests exclude each other: turbo is checked first, then toggle, then
            // repeat. Only the repeat mode reads the times attribute.
            if (this.IsTurboMacroSequenceType(xmlMode))
            {
                isTurbo = true;
            }
            else if (this.IsToggleMacroSequenceType(xmlMode))
            {
                isToggle = true;
            }
            else if (this.IsRepeatMacroSequenceType(xmlMode))
            {
                if (!string.IsNullOrEmpty(xmlRepeatCount))
                {
                    // Counts above 9999 are clamped to 9999; zero or negative counts are kept as
                    // given.
                    repeatCount = Convert.ToInt32(xmlRepeatCount);
                    if (repeatCount > 9999)
                    {
                        repeatCount = 9999;
                    }
                }
            }
            // Interval and key delay are parsed for every non-empty mode, not only repeat. Callers
            // multiply both by ten, so the clamps of 255 and 50 cap them at 2550 and 500 after
            // scaling.
            if (!string.IsNullOrEmpty(xmlRepeatInterval))
            {
                repeatInterval = Convert.ToInt32(xmlRepeatInterval);
                if (repeatInterval > 255)
                {
                    repeatInterval = 255;
                }
            }
            if (!string.IsNullOrEmpty(xmlKeyDelay))
            {
                keyDelay = Convert.ToInt32(xmlKeyDelay);
                if (keyDelay > 50)
                {
                    keyDelay = 50;
                }
            }
            // Only this exact mode text changes the sequence type; turbo, toggle and repeat modes
            // still come back as Onetime.
            if (xmlMode == "hold_until_release")
            {
                return MacroSequenceType.HoldUntilRelease;
            }
            return MacroSequenceType.Onetime;
        }

        /// <summary>
        /// Case-sensitive exact match on the mode text. The toggle and turbo tests below follow the
        /// same rule, so Repeat or TURBO match none of them.
        /// </summary>
        private bool IsRepeatMacroSequenceType(string xmlMacroSequenceType)
        {
            if (xmlMacroSequenceType == "repeat")
            {
                return true;
            }
            return false;
        }

        private bool IsToggleMacroSequenceType(string xmlMacroSequenceType)
        {
            if (xmlMacroSequenceType == "toggle")
            {
                return true;
            }
            return false;
        }

        private bool IsTurboMacroSequenceType(string xmlMacroSequenceType)
        {
            if (xmlMacroSequenceType == "turbo")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A stick counts as radial when each X limit equals its Y partner twelve slots later, here
        /// slots 0, 1 and 2 against 12, 13 and 14. Any mismatch makes ReadBindingsFromFileInternal
        /// switch the stick to elliptic zoning and flag the profile as changed. The array is only
        /// read, despite the ref parameter.
        /// </summary>
        private bool IsLeftStickZonesRadial(ref ushort[] thresholds)
        {
            if ((((thresholds[0] != thresholds[12]) || (thresholds[1] != thresholds[13])) || (thresholds[2] != thresholds[14])))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same test for the right stick: slots 3, 4 and 5 against 15, 16 and 17.
        /// </summary>
        private bool IsRightStickZonesRadial(ref ushort[] thresholds)
        {
            if ((((thresholds[3] != thresholds[15]) || (thresholds[4] != thresholds[16])) || (thresholds[5] != thresholds[17])))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when any left stick limit differs from the defaults 7849, 16155 and 24461,
        /// checking X in slots 0-2 and Y in slots 12-14. The threshold loop falls back to these
        /// same defaults.
        /// </summary>
        private bool IsLeftStickZonesChanged(ushort[] thresholds)
        {
            if (thresholds[0] != 7849)
            {
                return true;
            }
            if (thresholds[1] != 16155)
            {
                return true;
            }
            if (thresholds[2] != 24461)
            {
                return true;
            }
            if (thresholds[12] != 7849)
            {
                return true;
            }
            if (thresholds[13] != 16155)
            {
                return true;
            }
            if (thresholds[14] != 24461)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Right stick counterpart, comparing slots 3-5 and 15-17 with 8689, 16715 and 24741.
        /// </summary>
        private bool IsRightStickZonesChanged(ushort[] thresholds)
        {
            if (thresholds[3] != 8689)
            {
                return true;
            }
            if (thresholds[4] != 16715)
            {
                return true;
            }
            if (thresholds[5] != 24741)
            {
                return true;
            }
            if (thresholds[15] != 8689)
            {
                return true;
            }
            if (thresholds[16] != 16715)
            {
                return true;
            }
            if (thresholds[17] != 24741)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Triggers have no Y limits, so only slots 6-8 are compared with 30, 361 and 692.
        /// </summary>
        private bool IsLeftTriggerZonesChanged(ushort[] thresholds)
        {
            if (thresholds[6] != 30)
            {
                return true;
            }
            if (thresholds[7] != 361)
            {
                return true;
            }
            if (thresholds[8] != 692)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Right trigger: slots 9-11 against the same defaults as the left trigger.
        /// </summary>
        private bool IsRightTriggerZonesChanged(ushort[] thresholds)
        {
            if (thresholds[9] != 30)
            {
                return true;
            }
            if (thresholds[10] != 361)
            {
                return true;
            }
            if (thresholds[11] != 692)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns an axis-mapping enum value into the literal id text stored in an axis mapping's
        /// hardware id. The remap checks in ReadBindingsFromFileInternal can then compare plain
        /// strings.
        /// </summary>
        private string GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList stickAxisMappingId)
        {
            switch (stickAxisMappingId)
            {
                case reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_x:
                    return "stick_left_x";
                case reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_x:
                    return "stick_right_x";
                case reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_y:
                    return "stick_left_y";
                case reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_y:
                    return "stick_right_y";
                case reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_invert_x:
                    return "stick_left_invert_x";
                case reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_invert_x:
                    return "stick_right_invert_x";
                case reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_invert_y:
                    return "stick_left_invert_y";
                case reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_invert_y:
                    return "stick_right_invert_y";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds a four-point response curve per axis from curve points with ids 1 to 4. Point 1
        /// fills slot 0. Point 2 fills slot 1 when point 3 exists; otherwise slot 1 copies slot 0
        /// and point 2 fills slot 2. Point 3 fills slot 2, slot 3 copies slot 2, and point 4 then
        /// overwrites slot 3. Example: horizontal points 1 and 2 only give slots p1, p1, p2, p2. An
        /// axis without points keeps the blank instance's values, apart from slot 3 copying slot 2.
        /// Convert.ToUInt16 throws on values outside 0-65535.
        /// </summary>
        private JALRALIA_GAMEPAD_STICK_DEFLECTION GetStickDeflection(reWASDConfigXML_2_0.stick currStick)
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            // When neither axis has any point, both axes get the same fixed curve. Slots 0 and 1
            // share one travel/value pair and slots 2 and 3 share another.
            if ((currStick.curves.horizontal.Count == 0) && (currStick.curves.vertical.Count == 0))
            {
                deflection.HorizontalPoint[0].TravelDistance = 8190;
                deflection.HorizontalPoint[0].NewValue = 8195;
                deflection.HorizontalPoint[1] = deflection.HorizontalPoint[0];
                deflection.HorizontalPoint[2].TravelDistance = 24575;
                deflection.HorizontalPoint[2].NewValue = 24575;
                deflection.HorizontalPoint[3] = deflection.HorizontalPoint[2];
                deflection.VerticalPoint[0] = deflection.HorizontalPoint[0];
                deflection.VerticalPoint[1] = deflection.HorizontalPoint[1];
                deflection.VerticalPoint[2] = deflection.HorizontalPoint[2];
                deflection.VerticalPoint[3] = deflection.HorizontalPoint[3];
                return deflection;
            }
            if (currStick.curves.horizontal.Exists(x => x.id == "1"))
            {
                reWASDConfigXML_2_0.point p1X = currStick.curves.horizontal.Find(x => x.id == "1");
                deflection.HorizontalPoint[0].TravelDistance = Convert.ToUInt16(p1X.travel);
                deflection.HorizontalPoint[0].NewValue = Convert.ToUInt16(p1X.value);
            }
            // What point 2 means depends on whether point 3 is present, so this branch has to look
            // ahead before point 3 itself is read.
            if (currStick.curves.horizontal.Exists(x => x.id == "2"))
            {
                if (currStick.curves.horizontal.Exists(x => x.id == "3") == false)
                {
                    deflection.HorizontalPoint[1] = deflection.HorizontalPoint[0];
                    reWASDConfigXML_2_0.point p2X1 = currStick.curves.horizontal.Find(x => x.id == "2");
                    deflection.HorizontalPoint[2].TravelDistance = Convert.ToUInt16(p2X1.travel);
                    deflection.HorizontalPoint[2].NewValue = Convert.ToUInt16(p2X1.value);
                }
                else
                {
                    // With point 3 present, point 2 becomes the second of four distinct points
                    // instead of the upper step.
                    reWASDConfigXML_2_0.point p2X2 = currStick.curves.horizontal.Find(x => x.id == "2");
                    deflection.HorizontalPoint[1].TravelDistance = Convert.ToUInt16(p2X2.travel);
                    deflection.HorizontalPoint[1].NewValue = Convert.ToUInt16(p2X2.value);
                }
            }
            if (currStick.curves.horizontal.Exists(x => x.id == "3"))
            {
                reWASDConfigXML_2_0.point p2X3 = currStick.curves.horizontal.Find(x => x.id == "3");
                deflection.HorizontalPoint[2].TravelDistance = Convert.ToUInt16(p2X3.travel);
                deflection.HorizontalPoint[2].NewValue = Convert.ToUInt16(p2X3.value);
            }
            // Done before point 4 is read, so a missing point 4 leaves slot 3 equal to the last
            // lower point.
            deflection.HorizontalPoint[3] = deflection.HorizontalPoint[2];
            if (currStick.curves.horizontal.Exists(x => x.id == "4"))
            {
                reWASDConfigXML_2_0.point p3X = currStick.curves.horizontal.Find(x => x.id == "4");
                deflection.HorizontalPoint[3].TravelDistance = Convert.ToUInt16(p3X.travel);
                deflection.HorizontalPoint[3].NewValue = Convert.ToUInt16(p3X.value);
            }
            // The vertical axis repeats the horizontal procedure independently, so the two axes
            // can have different point counts.
            if (currStick.curves.vertical.Exists(x => x.id == "1"))
            {
                reWASDConfigXML_2_0.point p1Y = currStick.curves.vertical.Find(x => x.id == "1");
                deflection.VerticalPoint[0].TravelDistance = Convert.ToUInt16(p1Y.travel);
                deflection.VerticalPoint[0].NewValue = Convert.ToUInt16(p1Y.value);
            }
            if (currStick.curves.vertical.Exists(x => x.id == "2"))
            {
                if (currStick.curves.vertical.Exists(x => x.id == "3") == false)
                {
                    deflection.VerticalPoint[1] = deflection.VerticalPoint[0];
                    reWASDConfigXML_2_0.point p2Y1 = currStick.curves.vertical.Find(x => x.id == "2");
                    deflection.VerticalPoint[2].TravelDistance = Convert.ToUInt16(p2Y1.travel);
                    deflection.VerticalPoint[2].NewValue = Convert.ToUInt16(p2Y1.value);
                }
                else
                {
                    reWASDConfigXML_2_0.point p2Y2 = currStick.curves.vertical.Find(x => x.id == "2");
                    deflection.VerticalPoint[1].TravelDistance = Convert.ToUInt16(p2Y2.travel);
                    deflection.VerticalPoint[1].NewValue = Convert.ToUInt16(p2Y2.value);
                }
            }

            if (currStick.curves.vertical.Exists(x => x.id == "3"))
            {
                reWASDConfigXML_2_0.point p2Y3 = currStick.curves.vertical.Find(x => x.id == "3");
                deflection.VerticalPoint[2].TravelDistance = Convert.ToUInt16(p2Y3.travel);
                deflection.VerticalPoint[2].NewValue = Convert.ToUInt16(p2Y3.value);
            }
            deflection.VerticalPoint[3] = deflection.VerticalPoint[2];
            if (currStick.curves.vertical.Exists(x => x.id == "4"))
            {
                reWASDConfigXML_2_0.point p3Y = currStick.curves.vertical.Find(x => x.id == "4");
                deflection.VerticalPoint[3].TravelDistance = Convert.ToUInt16(p3Y.travel);
                deflection.VerticalPoint[3].NewValue = Convert.ToUInt16(p3Y.value);
            }
            return deflection;
        }

        /// <summary>
        /// Copies raw zone limits from each stick's low, med and high zones into the thresholds
        /// array, without creating elements. X comes from value and Y from y_value. An absent stick
        /// element leaves its six slots untouched. Whenever y_value is absent, including when the
        /// whole zone is absent, the Y slot takes the current X slot, so such a pair reads as
        /// radial.
        /// </summary>
        private void GetStickZones(reWASDConfigXML_2_0.common currNode, ref ushort[] thresholds)
        {
            reWASDConfigXML_2_0.stick currStick = this.GetStick(currNode, reWASDConfigXML_2_0.stickName.left, false);
            if (currStick != null)
            {
                reWASDConfigXML_2_0.zone currStickZone = this.GetStickZone(currStick, reWASDConfigXML_2_0.zoneName.low, false);
                // The null-conditional access lets a missing zone skip the X assignment without a
                // separate null check.
                if (!string.IsNullOrEmpty(currStickZone?.value))
                {
                    thresholds[0] = Convert.ToUInt16(currStickZone.value);
                }
                if (!string.IsNullOrEmpty(currStickZone?.y_value))
                {
                    thresholds[0 + 12] = Convert.ToUInt16(currStickZone.y_value);
                }
                else
                {
                    // Runs after the X slot is set, so Y mirrors the value just read rather than
                    // an older one.
                    thresholds[0 + 12] = thresholds[0];
                }
                currStickZone = this.GetStickZone(currStick, reWASDConfigXML_2_0.zoneName.med, false);
                if (!string.IsNullOrEmpty(currStickZone?.value))
                {
                    thresholds[1] = Convert.ToUInt16(currStickZone.value);
                }
                if (!string.IsNullOrEmpty(currStickZone?.y_value))
                {
                    thresholds[1 + 12] = Convert.ToUInt16(currStickZone.y_value);
                }
                else
                {
                    thresholds[1 + 12] = thresholds[1];
                }
                currStickZone = this.GetStickZone(currStick, reWASDConfigXML_2_0.zoneName.high, false);
                if (!string.IsNullOrEmpty(currStickZone?.value))
                {
                    thresholds[2] = Convert.ToUInt16(currStickZone.value);
                }
                if (!string.IsNullOrEmpty(currStickZone?.y_value))
                {
                    thresholds[2 + 12] = Convert.ToUInt16(currStickZone.y_value);
                }
                else
                {
                    thresholds[2 + 12] = thresholds[2];
                }
            }
            // The right stick uses X slots 3-5 and Y slots 15-17 under the same rules.
            currStick = this.GetStick(currNode, reWASDConfigXML_2_0.stickName.right, false);
            if (currStick != null)
            {
                reWASDConfigXML_2_0.zone currStickZone = this.GetStickZone(currStick, reWASDConfigXML_2_0.zoneName.low, false);
                if (!string.IsNullOrEmpty(currStickZone?.value))
                {
                    thresholds[3] = Convert.ToUInt16(currStickZone.value);
                }
                if (!string.IsNullOrEmpty(currStickZone?.y_value))
                {
                    thresholds[3 + 12] = Convert.ToUInt16(currStickZone.y_value);
                }
                else
                {
                    thresholds[3 + 12] = thresholds[3];
                }
                currStickZone = this.GetStickZone(currStick, reWASDConfigXML_2_0.zoneName.med, false);
                if (!string.IsNullOrEmpty(currStickZone?.value))
                {
                    thresholds[4] = Convert.ToUInt16(currStickZone.value);
                }
                if (!string.IsNullOrEmpty(currStickZone?.y_value))
                {
                    thresholds[4 + 12] = Convert.ToUInt16(currStickZone.y_value);
                }
                else
                {
                    thresholds[4 + 12] = thresholds[4];
                }
                currStickZone = this.GetStickZone(currStick, reWASDConfigXML_2_0.zoneName.high, false);
                if (!string.IsNullOrEmpty(currStickZone?.value))
                {
                    thresholds[5] = Convert.ToUInt16(currStickZone.value);
                }
                if (!string.IsNullOrEmpty(currStickZone?.y_value))
                {
                    thresholds[5 + 12] = Convert.ToUInt16(currStickZone.y_value);
                }
                else
                {
                    thresholds[5 + 12] = thresholds[5];
                }
            }
        }

        /// <summary>
        /// Copies low, med and high trigger zone values into slots 6-8 for the left trigger and
        /// 9-11 for the right. There is no Y handling. Absent triggers, zones or values leave their
        /// slots unchanged.
        /// </summary>
        private void GetTriggerZones(reWASDConfigXML_2_0.common currNode, ref ushort[] thresholds)
        {
            reWASDConfigXML_2_0.trigger currTrigger = this.GetTrigger(currNode, reWASDConfigXML_2_0.triggerName.left, false);
            if (currTrigger != null)
            {
                reWASDConfigXML_2_0.zone currTriggerZone = this.GetTriggerZone(currTrigger, reWASDConfigXML_2_0.zoneName.low, false);
                if (!string.IsNullOrEmpty(currTriggerZone?.value))
                {
                    thresholds[6] = Convert.ToUInt16(currTriggerZone.value);
                }
                currTriggerZone = this.GetTriggerZone(currTrigger, reWASDConfigXML_2_0.zoneName.med, false);
                if (!string.IsNullOrEmpty(currTriggerZone?.value))
                {
                    thresholds[7] = Convert.ToUInt16(currTriggerZone.value);
                }
                currTriggerZone = this.GetTriggerZone(currTrigger, reWASDConfigXML_2_0.zoneName.high, false);
                if (!string.IsNullOrEmpty(currTriggerZone?.value))
                {
                    thresholds[8] = Convert.ToUInt16(currTriggerZone.value);
                }
            }
            currTrigger = this.GetTrigger(currNode, reWASDConfigXML_2_0.triggerName.right, false);
            if (currTrigger != null)
            {
                reWASDConfigXML_2_0.zone currTriggerZone = this.GetTriggerZone(currTrigger, reWASDConfigXML_2_0.zoneName.low, false);
                if (!string.IsNullOrEmpty(currTriggerZone?.value))
                {
                    thresholds[9] = Convert.ToUInt16(currTriggerZone.value);
                }
                currTriggerZone = this.GetTriggerZone(currTrigger, reWASDConfigXML_2_0.zoneName.med, false);
                if (!string.IsNullOrEmpty(currTriggerZone?.value))
                {
                    thresholds[10] = Convert.ToUInt16(currTriggerZone.value);
                }
                currTriggerZone = this.GetTriggerZone(currTrigger, reWASDConfigXML_2_0.zoneName.high, false);
                if (!string.IsNullOrEmpty(currTriggerZone?.value))
                {
                    thresholds[11] = Convert.ToUInt16(currTriggerZone.value);
                }
            }
        }

        /// <summary>
        /// Find-or-create lookup by name. With createIfNotExist true, a missing trigger is appended
        /// to the loaded model, so the lookup changes that model; with false it returns null
        /// instead. If duplicates exist, List.Find returns the first one. The stick, axis, zone and
        /// direction lookups below follow the same pattern.
        /// </summary>
        private reWASDConfigXML_2_0.trigger GetTrigger(reWASDConfigXML_2_0.common currNode, reWASDConfigXML_2_0.triggerName eTriggerName, bool createIfNotExist = true)
        {
            if (currNode.trigger.Exists(x => x.name == eTriggerName) == false)
            {
                if (createIfNotExist)
                {
                    currNode.trigger.Add(new reWASDConfigXML_2_0.trigger() { name = eTriggerName });
                }
                else
                {
                    return null;
                }
            }
            return currNode.trigger.Find(x => x.name == eTriggerName);
        }

        /// <summary>
        /// Zone lookup inside one trigger, under the same find-or-create rule; duplicates resolve
        /// to the first match.
        /// </summary>
        private reWASDConfigXML_2_0.zone GetTriggerZone(reWASDConfigXML_2_0.trigger currTrigger, reWASDConfigXML_2_0.zoneName eZoneName, bool createIfNotExist = true)
        {
            if (currTrigger.zones.Exists(x => x.name == eZoneName) == false)
            {
                if (createIfNotExist)
                {
                    currTrigger.zones.Add(new reWASDConfigXML_2_0.zone() { name = eZoneName });
                }
                else
                {
                    return null;
                }
            }
            return currTrigger.zones.Find(x => x.name == eZoneName);
        }

        /// <summary>
        /// Stick lookup by name. Every call in this class passes false, so stick lookups never add
        /// elements and null means the stick is not configured.
        /// </summary>
        private reWASDConfigXML_2_0.stick GetStick(reWASDConfigXML_2_0.common currNode, reWASDConfigXML_2_0.stickName eStickName, bool createIfNotExist = true)
        {
            if (currNode.stick.Exists(x => x.name == eStickName) == false)
            {
                if (createIfNotExist)
                {
                    currNode.stick.Add(new reWASDConfigXML_2_0.stick() { name = eStickName });
                }
                else
                {
                    return null;
                }
            }
            return currNode.stick.Find(x => x.name == eStickName);
        }

        /// <summary>
        /// Axis lookup under the stick's analog element. ReadBaseGamepadBindingCollection calls it
        /// with create enabled, which adds any missing x or y axis to the model. The later
        /// non-creating lookups in ReadBindingsFromFileInternal then find those added axes.
        /// </summary>
        private reWASDConfigXML_2_0.stickAxis GetStickAxis(reWASDConfigXML_2_0.stick currStick, reWASDConfigXML_2_0.axisName eAxisName, bool createIfNotExist = true)
        {
            if (currStick.analog.axis.Exists(x => x.name == eAxisName) == false)
            {
                if (createIfNotExist)
                {
                    currStick.analog.axis.Add(new reWASDConfigXML_2_0.stickAxis() { name = eAxisName });
                }
                else
                {
                    return null;
                }
            }
            return currStick.analog.axis.Find(x => x.name == eAxisName);
        }

        /// <summary>
        /// Zone lookup on a stick; every call in this class passes false.
        /// </summary>
        private reWASDConfigXML_2_0.zone GetStickZone(reWASDConfigXML_2_0.stick currStick, reWASDConfigXML_2_0.zoneName eZoneName, bool createIfNotExist = true)
        {
            if (currStick.zones.Exists(x => x.name == eZoneName) == false)
            {
                if (createIfNotExist)
                {
                    currStick.zones.Add(new reWASDConfigXML_2_0.zone() { name = eZoneName });
                }
                else
                {
                    return null;
                }
            }
            return currStick.zones.Find(x => x.name == eZoneName);
        }

        /// <summary>
        /// Direction lookup under the stick's analog element; its only call here passes false.
        /// </summary>
        private reWASDConfigXML_2_0.direction GetStickDirection(reWASDConfigXML_2_0.stick currStick, reWASDConfigXML_2_0.directionName eDirectionName, bool createIfNotExist = true)
        {
            if (currStick.analog.direction.Exists(x => x.name == eDirectionName) == false)
            {
                if (createIfNotExist)
                {
                    currStick.analog.direction.Add(new reWASDConfigXML_2_0.direction() { name = eDirectionName });
                }
                else
                {
                    return null;
                }
            }
            return currStick.analog.direction.Find(x => x.name == eDirectionName);
        }

        /// <summary>
        /// Returns null for a missing rumble or an empty amplitude list. Otherwise it returns the
        /// first amplitude with the requested name, or null if none has it.
        /// </summary>
        private reWASDConfigXML_2_0.rumbleAmplitude GetRumbleAmplitude(reWASDConfigXML_2_0.rumble currRumble, reWASDConfigXML_2_0.rumbleAmplitudeName eRumbleAmplitudeName)
        {
            if (currRumble == null)
            {
                return null;
            }
            if (currRumble.amplitude.Count == 0)
            {
                return null;
            }
            return currRumble.amplitude.Find(x => x.name == eRumbleAmplitudeName);
        }

        /// <summary>
        /// True when the target description differs from the button's own. For a paddle, a
        /// differing target counts only when IsPaddleRemaped agrees; otherwise the pair returns
        /// false. Descriptions equal by Equals return false.
        /// </summary>
        private bool IsHardwareRemap(XBEliteWPF.Infrastructure.GamepadButtonDescription curButtonDescription, XBEliteWPF.Infrastructure.GamepadButtonDescription remappedToButtonDescription)
        {
            if (Equals(curButtonDescription, remappedToButtonDescription) == false)
            {
                if (curButtonDescription.IsPaddle())
                {
                    if (!curButtonDescription.IsPaddleRemaped(remappedToButtonDescription))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Activator elements carry their position as an order string, compared with the decimal
        /// form of the index, so order 3 matches only the text 3 and not 03. For a null list the
        /// Count test compares null with 0, which is false, and the null-conditional Find then
        /// returns null. A null list therefore behaves like an empty one. The pause and key lookups
        /// below work the same way.
        /// </summary>
        private reWASDConfigXML_2_0.activatorRumble GetRumbleInActivator(int order, List<reWASDConfigXML_2_0.activatorRumble> rumbleList)
        {
            if (rumbleList?.Count == 0)
            {
                return null;
            }
            return rumbleList?.Find(x => x.order == order.ToString());
        }

        private reWASDConfigXML_2_0.activatorPause GetPauseInActivator(int order, List<reWASDConfigXML_2_0.activatorPause> pauseList)
        {
            if (pauseList?.Count == 0)
            {
                return null;
            }
            return pauseList?.Find(x => x.order == order.ToString());
        }

        private reWASDConfigXML_2_0.activatorKey GetKeyInActivator(int order, List<reWASDConfigXML_2_0.activatorKey> keyList)
        {
            if (keyList?.Count == 0)
            {
                return null;
            }
            return keyList?.Find(x => x.order == order.ToString());
        }

        /// <summary>
        /// Existence checks matching the lookups above: false for a null or empty list, or when no
        /// element has that order. ReadSingleActivator and ReadOtherActivators test each position
        /// in the order rumble, break, pause, key.
        /// </summary>
        private bool IsRumbleInActivatorExist(int order, List<reWASDConfigXML_2_0.activatorRumble> rumbleList)
        {
            if (rumbleList?.Count == 0)
            {
                return false;
            }
            return rumbleList?.Find(x => x.order == order.ToString()) != null;
        }

        private bool IsBreakInActivatorExist(int order, List<reWASDConfigXML_2_0.activatorBreak> breakList)
        {
            if (breakList?.Count == 0)
            {
                return false;
            }
            return breakList?.Find(x => x.order == order.ToString()) != null;
        }

        private bool IsPauseInActivatorExist(int order, List<reWASDConfigXML_2_0.activatorPause> pauseList)
        {
            if (pauseList?.Count == 0)
            {
                return false;
            }
            return pauseList?.Find(x => x.order == order.ToString()) != null;
        }

        private bool IsKeyInActivatorExist(int order, List<reWASDConfigXML_2_0.activatorKey> keyList)
        {
            if (keyList?.Count == 0)
            {
                return false;
            }
            return keyList?.Find(x => x.order == order.ToString()) != null;
        }

        /// <summary>
        /// Loads a whole XML file and returns the inner text of the first element with the given
        /// tag name anywhere in the document. A missing element gives false. Any exception while
        /// loading, such as a missing file or malformed XML, is swallowed and also gives false,
        /// with value left empty.
        /// </summary>
        public bool GetNodeValue(string fileName, string nodeName, out string value)
        {
            value = "";
            try
            {
                XmlDocument xmlFile = new XmlDocument();
                xmlFile.Load(fileName);
                XmlNodeList nodeList = xmlFile.GetElementsByTagName(nodeName);
                if (nodeList.Count > 0)
                {
                    value = nodeList[0].InnerText;
                    return true;
                }
            }
            catch (Exception){}
            return false;
        }

        /// <summary>
        /// Converts up to four mapping key names into scan-code table indexes, matching either
        /// Description or AltDescription, with the first matching entry winning. Keys beyond the
        /// fourth are ignored, so keyBytes must have at least four slots.
        /// </summary>
        private void ReadAnalogKeyBytes(ref byte[] keyBytes, List<reWASDConfigXML_2_0.mappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; i++)
            {
                if (i < 4)
                {
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (KeyScanCodeV2 item) => item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString()));
                }
            }
        }

        /// <summary>
        /// Same conversion for a trigger's analog mapping keys, whose element type differs.
        /// </summary>
        private void ReadTriggerAnalogKeyBytes(ref byte[] keyBytes, List<reWASDConfigXML_2_0.triggerAnalogMappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; i++)
            {
                if (i < 4)
                {
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (KeyScanCodeV2 item) => item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString()));
                }
            }
        }

        /// <summary>
        /// Same conversion for zone mapping keys, used by both stick and trigger zones.
        /// </summary>
        private void ReadZoneKeyBytes(ref byte[] keyBytes, List<reWASDConfigXML_2_0.zoneMappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; i++)
            {
                if (i < 4)
                {
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (KeyScanCodeV2 item) => item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString()));
                }
            }
        }

        /// <summary>
        /// Fills keyBytes for one stick direction. If the direction's mapping sets disable_copying
        /// and lists no keys, the marker value 85 goes into slot 0;
        /// ReadBaseGamepadBindingCollection excludes that marker from its change test. Otherwise
        /// the listed keys are converted. A missing stick or direction leaves both outputs
        /// untouched.
        /// </summary>
        private void ReadStickDirectionKeyBytes(ref byte[] keyBytes, reWASDConfigXML_2_0.common currNode, reWASDConfigXML_2_0.stickName eStickName, reWASDConfigXML_2_0.directionName eDirectionName, ref string mappingDescription)
        {
            reWASDConfigXML_2_0.stick currStick = this.GetStick(currNode, eStickName, false);
            if (currStick != null)
            {
                reWASDConfigXML_2_0.direction currDirection = this.GetStickDirection(currStick, eDirectionName, false);
                if (currDirection != null)
                {
                    // Both conditions are needed: disable_copying with keys present still converts
                    // those keys normally.
                    if (currDirection.mapping.disable_copying && (currDirection.mapping.key.Count == 0))
                    {
                        keyBytes[0] = 85;
                    }
                    else
                    {
                        this.ReadAnalogKeyBytes(ref keyBytes, currDirection.mapping.key);
                    }
                    // Copied after either branch, so a marker entry still carries its description.
                    // A null description replaces the caller's text too.
                    mappingDescription = currDirection.mapping.description;
                }
            }
        }

        /// <summary>
        /// Stick zone counterpart of ReadStickDirectionKeyBytes, with the same marker rule for
        /// disable_copying without keys.
        /// </summary>
        private void ReadStickZoneKeyBytes(ref byte[] keyBytes, reWASDConfigXML_2_0.common currNode, reWASDConfigXML_2_0.stickName eStickName, reWASDConfigXML_2_0.zoneName eZoneName, ref string mappingDescription)
        {
            reWASDConfigXML_2_0.stick currStick = this.GetStick(currNode, eStickName, false);
            if (currStick != null)
            {
                reWASDConfigXML_2_0.zone currZone = this.GetStickZone(currStick, eZoneName, false);
                if (currZone != null)
                {
                    if (currZone.mapping.disable_copying && (currZone.mapping.key.Count == 0))
                    {
                        keyBytes[0] = 85;
                    }
                    else
                    {
                        this.ReadZoneKeyBytes(ref keyBytes, currZone.mapping.key);
                    }
                    mappingDescription = currZone.mapping.description;
                }
            }
        }

        /// <summary>
        /// Trigger zone counterpart, reading the zone under the named trigger.
        /// </summary>
        private void ReadTriggerZoneKeyBytes(ref byte[] keyBytes, reWASDConfigXML_2_0.common currNode, reWASDConfigXML_2_0.triggerName eTriggerName, reWASDConfigXML_2_0.zoneName eZoneName, ref string mappingDescription)
        {
            reWASDConfigXML_2_0.trigger currTrigger = this.GetTrigger(currNode, eTriggerName, false);
            if (currTrigger != null)
            {
                reWASDConfigXML_2_0.zone currZone = this.GetTriggerZone(currTrigger, eZoneName, false);
                if (currZone != null)
                {
                    if (currZone.mapping.disable_copying && (currZone.mapping.key.Count == 0))
                    {
                        keyBytes[0] = 85;
                    }
                    else
                    {
                        this.ReadZoneKeyBytes(ref keyBytes, currZone.mapping.key);
                    }
                    mappingDescription = currZone.mapping.description;
                }
            }
        }

        /// <summary>
        /// Resolves the button a button is hardware-remapped to. Without a hardware id the button
        /// keeps its own description, and the text unmap gives Unmapped whatever mainBinding is. A
        /// numeric id is looked up among the known descriptions only when mainBinding is true.
        /// Every call in this class ends up with mainBinding true, shift layers included. A
        /// non-numeric id other than unmap can make Convert.ToUInt16 throw.
        /// </summary>
        private XBEliteWPF.Infrastructure.GamepadButtonDescription ReadButtonHardwareRemap(XBEliteWPF.Infrastructure.GamepadButtonDescription currDescr, reWASDConfigXML_2_0.button currButton, bool mainBinding = true)
        {
            XBEliteWPF.Infrastructure.GamepadButtonDescription hardwareRemapButtonDescription = currDescr;
            if (!string.IsNullOrEmpty(currButton.mapping.hardware.id))
            {
                if (currButton.mapping.hardware.id == "unmap")
                {
                    hardwareRemapButtonDescription = XBEliteWPF.Infrastructure.GamepadButtonDescription.Unmapped;
                }
                else if (mainBinding)
                {
                    // The id is compared as the numeric value of GamepadButton against each
                    // description's Button.
                    hardwareRemapButtonDescription = Array.Find(XBEliteWPF.Infrastructure.GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, (XBEliteWPF.Infrastructure.GamepadButtonDescription item) => (GamepadButton)Convert.ToUInt16(currButton.mapping.hardware.id) == item.Button);
                }
            }
            return hardwareRemapButtonDescription;
        }

        /// <summary>
        /// Reads one rumble element into a duration and four speeds, after first resetting every
        /// output to zero. Values are taken only when a duration element exists and at least one
        /// amplitude is listed. isZeroRumble ends true only for order 0 with a non-zero duration
        /// and at least one non-zero speed. Example: order 0, duration 300 and motor_left 150 give
        /// duration 255, left motor 100, the other speeds 0 and isZeroRumble true.
        /// </summary>
        private void ReadRumble(reWASDConfigXML_2_0.activatorRumble rumble, ref bool isZeroRumble, ref uint rumbleDuration, ref byte rumbleLeftMotorSpeed, ref byte rumbleRightMotorSpeed, ref byte rumbleLeftTriggerSpeed, ref byte rumbleRightTriggerSpeed)
        {
            rumbleLeftTriggerSpeed = 0;
            rumbleRightTriggerSpeed = 0;
            rumbleLeftMotorSpeed = 0;
            rumbleRightMotorSpeed = 0;
            rumbleDuration = 0;
            isZeroRumble = false;
            if (rumble?.duration != null)
            {
                if (rumble.amplitude?.Count > 0)
                {
                    // Order 0 marks the rumble tied to the button itself rather than a macro step.
                    // The checks below can still clear the flag.
                    if (rumble.order == "0")
                    {
                        isZeroRumble = true;
                    }
                    // Convert.ToUInt32 throws on negative or non-numeric duration text before the
                    // clamp is reached.
                    rumbleDuration = Convert.ToUInt32(rumble.duration.value);
                    if (rumbleDuration == 0)
                    {
                        isZeroRumble = false;
                    }
                    // Duration is capped at 255 units; callers scale it by ten.
                    if (rumbleDuration > 255)
                    {
                        rumbleDuration = 255;
                    }
                    reWASDConfigXML_2_0.rumbleAmplitude amplitude = this.GetRumbleAmplitude(rumble, reWASDConfigXML_2_0.rumbleAmplitudeName.motor_left);
                    if (amplitude != null)
                    {
                        // Convert.ToByte throws above 255, so only values 101 to 255 reach the
                        // clamp to 100.
                        rumbleLeftMotorSpeed = Convert.ToByte(amplitude.value);
                        if (rumbleLeftMotorSpeed > 100)
                        {
                            rumbleLeftMotorSpeed = 100;
                        }
                    }
                    amplitude = this.GetRumbleAmplitude(rumble, reWASDConfigXML_2_0.rumbleAmplitudeName.motor_right);
                    if (amplitude != null)
                    {
                        rumbleRightMotorSpeed = Convert.ToByte(amplitude.value);
                        if (rumbleRightMotorSpeed > 100)
                        {
                            rumbleRightMotorSpeed = 100;
                        }
                    }
                    amplitude = this.GetRumbleAmplitude(rumble, reWASDConfigXML_2_0.rumbleAmplitudeName.trigger_left);
                    if (amplitude != null)
                    {
                        rumbleLeftTriggerSpeed = Convert.ToByte(amplitude.value);
                        if (rumbleLeftTriggerSpeed > 100)
                        {
                            rumbleLeftTriggerSpeed = 100;
                        }
                    }
                    amplitude = this.GetRumbleAmplitude(rumble, reWASDConfigXML_2_0.rumbleAmplitudeName.trigger_right);
                    if (amplitude != null)
                    {
                        rumbleRightTriggerSpeed = Convert.ToByte(amplitude.value);
                        if (rumbleRightTriggerSpeed > 100)
                        {
                            rumbleRightTriggerSpeed = 100;
                        }
                    }
                    // A rumble with every speed at zero is not reported, even at order 0.
                    if ((((rumbleLeftTriggerSpeed == 0) && (rumbleRightTriggerSpeed == 0)) && (rumbleLeftMotorSpeed == 0)) && (rumbleRightMotorSpeed == 0))
                    {
                        isZeroRumble = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the single-press macro for a button from its single activator, or does nothing if
        /// the activator is absent. Timing comes from ConvertToMacroSequenceType, and each event
        /// position from 0 to the total element count is then resolved by order attribute. A single
        /// key, or a down/up pair on one key, is returned through firstMappedKeyByte with an early
        /// return rather than as macro events.
        /// </summary>
        private void ReadSingleActivator(reWASDConfigXML_2_0.activatorSingle single, GamepadButton currButton, ref MacroSequence macroSequence, ref byte firstMappedKeyByte, ref bool isTurbo, ref bool isToggle, ref string mappingDescription)
        {
            if (single == null)
            {
                return;
            }
            // Defaults used when the mode leaves them alone: one run, no interval and no key
            // delay.
            int macroSequenceRepeatCount = 1;
            int macroSequenceRepeatInterval = 0;
            int macroSequenceKeyDelay = 0;
            // An empty activator description leaves the caller's button-level description in
            // place.
            if (!string.IsNullOrEmpty(single.description))
            {
                mappingDescription = single.description;
            }
            MacroSequenceType macroSequenceType = this.ConvertToMacroSequenceType(single.mode, single.times, single.pause1, single.delay, ref isTurbo, ref isToggle, ref macroSequenceRepeatCount, ref macroSequenceRepeatInterval, ref macroSequenceKeyDelay);
            // A new sequence is created for every present activator, replacing whatever the caller
            // passed in.
            macroSequence = new MacroSequence(currButton, macroSequenceType, ActivatorType.Single);
            macroSequence.RepeatCount = macroSequenceRepeatCount;
            // Interval units are scaled by ten, and turbo reuses the same scaled value as its
            // delay.
            macroSequence.RepeatInterval = macroSequenceRepeatInterval * 10;
            if (isTurbo)
            {
                macroSequence.TurboDelay = macroSequenceRepeatInterval * 10;
            }

            // A delay attribute sets the per-key delay to ten times its clamped value, so 5
            // becomes 50. Without one, the delay is 10.
            if (!string.IsNullOrEmpty(single.delay) && (macroSequenceKeyDelay <= 50))
            {
                macroSequence.KeyDelaySilentChange = macroSequenceKeyDelay * 10;
            }
            else
            {
                macroSequence.KeyDelaySilentChange = 10;
            }
            // Positions are numbered across all four element kinds together: a key with order 0, a
            // pause with order 1 and a key with order 2 give three positions. Orders at or beyond
            // the total count are never visited.
            int macroEventsCount = single.key.Count + single.rumble.Count + single.pause.Count + single.@break.Count;
            // An activator with no elements keeps the new empty sequence, and firstMappedKeyByte
            // stays as passed.
            if (macroEventsCount == 0)
            {
                return;
            }
            for (int i = 0; i < macroEventsCount; i++)
            {
                // A rumble at position 0 is not a macro step, because
                // ReadBaseGamepadBindingCollection reads the first rumble element as the button's
                // own rumble. At position 0 the same index is still tested for break, pause and
                // key.
                if (IsRumbleInActivatorExist(i, single.rumble) && i > 0)
                {
                    bool isZeroRumble = false;
                    uint rumbleDuration = 0;
                    byte rumbleLeftTriggerSpeed = 0;
                    byte rumbleRightTriggerSpeed = 0;
                    byte rumbleLeftMotorSpeed = 0;
                    byte rumbleRightMotorSpeed = 0;
                    this.ReadRumble(GetRumbleInActivator(i, single.rumble), ref isZeroRumble, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
                    // Duration units scale by ten as elsewhere; the speeds arrive already capped
                    // at 100.
                    macroSequence.Add(new MacroRumble(rumbleDuration * 10, rumbleLeftMotorSpeed, rumbleRightMotorSpeed, rumbleLeftTriggerSpeed, rumbleRightTriggerSpeed));
                }
                else if (IsBreakInActivatorExist(i, single.@break))
                {
                    // A break ends turbo and toggle handling. Both flags clear and the repeat
                    // settings return to one run with no interval, so the caller stores the
                    // activator without those modes.
                    if (isTurbo | isToggle)
                    {
                        isTurbo = false;
                        isToggle = false;
                        macroSequence.RepeatCount = 1;
                        macroSequence.RepeatInterval = 0;
                    }
                    // The break itself is still recorded as a macro step.
                    macroSequence.Add(new MacroBreak());
                }
                else if (IsPauseInActivatorExist(i, single.pause))
                {
                    // The value must parse as an unsigned integer; Convert.ToUInt32 throws on
                    // negative or non-numeric text. Pauses of zero are dropped.
                    uint pauseDuration = Convert.ToUInt32(GetPauseInActivator(i, single.pause).value);
                    if (pauseDuration > 0)
                    {
                        // Pauses on consecutive positions merge into the last event when that
                        // event is a pause. Values 5 then 7 become one MacroPause of 120 instead
                        // of two.
                        if ((i > 0) && (IsPauseInActivatorExist(i - 1, single.pause)))
                        {
                            BaseMacro lastMacro = macroSequence.LastOrDefault();
                            if (lastMacro != null)
                            {
                                if (lastMacro.IsPause)
                                {
                                    ((MacroPause)lastMacro).Duration += pauseDuration * 10;
                                }
                            }
                        }
                        else
                        {
                            // Pause units scale by ten, like rumble durations and intervals.
                            macroSequence.Add(new MacroPause(pauseDuration * 10));
                        }
                    }
                }
                else if (IsKeyInActivatorExist(i, single.key))
                {
                    reWASDConfigXML_2_0.activatorKey keyItem = GetKeyInActivator(i, single.key);
                    // Key names match a scan-code entry by Description or AltDescription, with the
                    // first match winning.
                    byte newFirstMappedKeyByte = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (KeyScanCodeV2 item) => item.Description == keyItem.name || item.AltDescription == keyItem.name));
                    // A lone key becomes a plain key mapping, as does a lone key after a
                    // position-0 rumble that the loop skips. Its index goes to firstMappedKeyByte
                    // and the sequence stays empty.
                    if (((i == 0) && (macroEventsCount == 1)) || ((i == 1) && (macroEventsCount == 2) && IsRumbleInActivatorExist(0, single.rumble)))
                    {
                        firstMappedKeyByte = newFirstMappedKeyByte;
                        return;
                    }
                    // Two events where the second releases the same key the first presses collapse
                    // into a hold-until-release key mapping.
                    if ((i == 0) && (macroEventsCount == 2))
                    {
                        reWASDConfigXML_2_0.activatorKey keyItem1 = GetKeyInActivator(1, single.key);
                        if (keyItem1 != null)
                        {
                            byte rowFirstMappedKeyByte1 = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (KeyScanCodeV2 item) => item.Description == keyItem1.name || item.AltDescription == keyItem1.name));
                            // The repeat test uses the count from the mode parse, so a repeat
                            // activator with times of 2 or more keeps both key events as an
                            // explicit macro.
                            if ((((newFirstMappedKeyByte == rowFirstMappedKeyByte1) && (keyItem.action == reWASDConfigXML_2_0.activatorKeyAction.down)) && (keyItem1.action == reWASDConfigXML_2_0.activatorKeyAction.up)) && (macroSequence.RepeatCount < 2))
                            {
                                macroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                firstMappedKeyByte = newFirstMappedKeyByte;
                                return;
                            }
                        }
                    }
                    // The same collapse applies when a position-0 rumble precedes the down/up pair
                    // at positions 1 and 2.
                    if ((i == 1) && (macroEventsCount == 3) && IsRumbleInActivatorExist(0, single.rumble))
                    {
                        reWASDConfigXML_2_0.activatorKey keyItem1 = GetKeyInActivator(2, single.key);
                        if (keyItem1 != null)
                        {
                            byte rowFirstMappedKeyByte1 = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (KeyScanCodeV2 item) => item.Description == keyItem1.name || item.AltDescription == keyItem1.name));
                            if (((newFirstMappedKeyByte == rowFirstMappedKeyByte1) && (keyItem.action == reWASDConfigXML_2_0.activatorKeyAction.down)) && ((keyItem1.action == reWASDConfigXML_2_0.activatorKeyAction.up) && (macroSequence.RepeatCount < 2)))
                            {
                                macroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                firstMappedKeyByte = newFirstMappedKeyByte;
                                return;
                            }
                        }
                    }
                    // Any other key step is appended with its action; a step with an unrecognised
                    // action is dropped without stopping the loop.
                    MacroKeyType macroKeyType = ConvertActivatorKeyAction(keyItem.action);
                    if (macroKeyType != MacroKeyType.InvalidType)
                    {
                        macroSequence.Add(new MacroKeyBinding(newFirstMappedKeyByte, macroKeyType));
                    }
                }
            }
        }

        /// <summary>
        /// Reads the single activator of one XML button into bindings[button], which the caller has
        /// already created. A binding is stored when a plain key came back or the fixed-up sequence
        /// is valid. A plain key with an empty sequence is stored as hold-until-release. Turbo and
        /// toggle flags go to both the local setters and the compiler flags, and either mode forces
        /// one run with no interval.
        /// </summary>
        private void ReadButtonSingleActivator(ref BaseXBBindingCollection bindings, reWASDConfigXML_2_0.button buttomItem, GamepadButton button, XBEliteWPF.Infrastructure.GamepadButtonDescription curButtonDescription, XBEliteWPF.Infrastructure.GamepadButtonDescription remappedToButtonDescription, string mappingDescription)
        {
            byte firstMappedKeyByte = 0;
            MacroSequence macroSequence = null;
            bool isTurbo = false;
            bool isToggle = false;
            // Because mappingDescription is passed by ref, a non-empty single-activator
            // description overrides the button-level one for the rest of this method.
            this.ReadSingleActivator(buttomItem.mapping.activators?.single, button, ref macroSequence, ref firstMappedKeyByte, ref isTurbo, ref isToggle, ref mappingDescription);

            // FixMacroSequenceKeys runs before the validity check, so the check sees the adjusted
            // sequence.
            macroSequence?.FixMacroSequenceKeys();

            // A plain key alone is enough to store the activator; otherwise the sequence must pass
            // IsMacroSequenceValid.
            if ((firstMappedKeyByte != 0) || ((macroSequence != null) && macroSequence.IsMacroSequenceValid(false)))
            {

                // The key index goes through GetKeyScanCodeByIndex even when it is 0, so every
                // stored activator carries that result alongside its sequence.
                bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single] = new ActivatorXBBinding(curButtonDescription.Button, ActivatorType.Single, macroSequence, KeyScanCodeV2.GetKeyScanCodeByIndex(firstMappedKeyByte), mappingDescription);
                // A plain key arrives with the empty sequence ReadSingleActivator created before
                // its early return. That sequence is given HoldUntilRelease, the same type the
                // down/up collapse sets.
                if ((firstMappedKeyByte != 0) && (macroSequence?.Count == 0))
                {
                    bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single].MacroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                }
                // The local setters and the compiler flags get the same values, and both pairs are
                // set on every stored single activator.
                bindings[button].SingleActivator.SetIsTurboLocal(isTurbo);
                bindings[button].SingleActivator.SetIsToggleLocal(isToggle);
                bindings[button].SingleActivator.turboFlagForCompiler = isTurbo;
                bindings[button].SingleActivator.toggleFlagForCompiler = isToggle;
                // The turbo delay is copied only for turbo. For either mode, the stored sequence
                // is reset to one run with no interval.
                if (isTurbo | isToggle)
                {
                    if (isTurbo && macroSequence != null)
                    {
                        bindings[button].SingleActivator.TurboDelay = (uint)macroSequence.TurboDelay;
                    }
                    bindings[button].SingleActivator.MacroSequence.RepeatCount = 1;
                    bindings[button].SingleActivator.MacroSequence.RepeatInterval = 0;
                }
            }
            // Applied whether or not an activator binding was stored above.
            if (!string.IsNullOrEmpty(mappingDescription))
            {
                bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single].Description = mappingDescription;
            }
        }

        /// <summary>
        /// Builds the macro for one activator other than single: long, double, triple, start or
        /// release. It uses the same event walk and key shortcuts as ReadSingleActivator. It
        /// returns without a sequence when the mode is empty, when start or release ask for
        /// hold_until_release, or when start or release end up in turbo. In those cases the caller
        /// finds nothing to store.
        /// </summary>
        private void ReadOtherActivators(ActivatorType activatorType, reWASDConfigXML_2_0.activator refActivator, GamepadButton currButton, ref MacroSequence macroSequence, ref byte firstMappedKeyByte, ref bool isTurbo, ref bool isToggle, ref string mappingDescription)
        {
            // A missing activator leaves every ref output as the caller initialised it.
            if (refActivator == null)
            {
                return;
            }
            int macroSequenceRepeatCount = 1;
            int macroSequenceRepeatInterval = 0;
            int macroSequenceKeyDelay = 0;
            // Each activator subtype keeps its own mode member. Start and release hold a
            // non-string mode, converted with ToString before the same text comparisons.
            string xmlActivatorMode;
            switch (activatorType)
            {
                case ActivatorType.Long:
                    xmlActivatorMode = (refActivator as reWASDConfigXML_2_0.activatorLong).mode;
                    break;
                case ActivatorType.Double:
                    xmlActivatorMode = (refActivator as reWASDConfigXML_2_0.activatorDouble).mode;
                    break;
                case ActivatorType.Triple:
                    xmlActivatorMode = (refActivator as reWASDConfigXML_2_0.activatorTriple).mode;
                    break;
                case ActivatorType.Start:
                    xmlActivatorMode = (refActivator as reWASDConfigXML_2_0.activatorStart).mode.ToString();
                    break;
                case ActivatorType.Release:
                    xmlActivatorMode = (refActivator as reWASDConfigXML_2_0.activatorRelease).mode.ToString();
                    break;
                default:
                    return;
            }
            // The hold_until_release mode is honoured only for long, double and triple activators.
            if ((xmlActivatorMode == "") || ((xmlActivatorMode == "hold_until_release") && (((activatorType != ActivatorType.Long) && (activatorType != ActivatorType.Double)) && (activatorType != ActivatorType.Triple))))
            {
                return;
            }
            // The ref flags serve both the parse and the type checks below, so isTurbo here is the
            // freshly parsed value.
            MacroSequenceType macroSequenceType = this.ConvertToMacroSequenceType(xmlActivatorMode, refActivator.times, refActivator.pause1, refActivator.delay, ref isTurbo, ref isToggle, ref macroSequenceRepeatCount, ref macroSequenceRepeatInterval, ref macroSequenceKeyDelay);
            // Start and release never keep toggle; the flag set by the mode parse is cleared here.
            if ((activatorType == ActivatorType.Start) || (activatorType == ActivatorType.Release))
            {
                isToggle = false;
            }
            // Turbo is likewise limited to long, double and triple. The early return leaves
            // macroSequence null, so nothing is stored for this activator.
            if (isTurbo && (((activatorType != ActivatorType.Long) && (activatorType != ActivatorType.Double)) && (activatorType != ActivatorType.Triple)))
            {
                return;
            }
            // Unlike the single activator, a missing description clears mappingDescription rather
            // than keeping the caller's text.
            mappingDescription = !string.IsNullOrEmpty(refActivator.description) ? refActivator.description : "";
            macroSequence = new MacroSequence(currButton, macroSequenceType, activatorType);
            macroSequence.RepeatCount = macroSequenceRepeatCount;
            macroSequence.RepeatInterval = macroSequenceRepeatInterval * 10;
            if (isTurbo)
            {
                macroSequence.TurboDelay = macroSequenceRepeatInterval * 10;
            }
            if (!string.IsNullOrEmpty(refActivator.delay) && (macroSequenceKeyDelay <= 50))
            {
                macroSequence.KeyDelaySilentChange = macroSequenceKeyDelay * 10;
            }
            else
            {
                macroSequence.KeyDelaySilentChange = 10;
            }
            // Event positions, rumble, break, pause merging and key shortcuts below match
            // ReadSingleActivator step for step, including the skipped rumble at position 0.
            int macroEventsCount = refActivator.key.Count + refActivator.rumble.Count + refActivator.pause.Count + refActivator.@break.Count;
            if (macroEventsCount == 0)
            {
                return;
            }
            for (int i = 0; i < macroEventsCount; i++)
            {
                if ((this.IsRumbleInActivatorExist(i, refActivator.rumble) && (i > 0)))
                {
                    bool isZeroRumble = false;
                    uint rumbleDuration = 0;
                    byte rumbleLeftTriggerSpeed = 0;
                    byte rumbleRightTriggerSpeed = 0;
                    byte rumbleLeftMotorSpeed = 0;
                    byte rumbleRightMotorSpeed = 0;
                    this.ReadRumble(this.GetRumbleInActivator(i, refActivator.rumble), ref isZeroRumble, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
                    macroSequence.Add(new MacroRumble(rumbleDuration * 10, rumbleLeftMotorSpeed, rumbleRightMotorSpeed, rumbleLeftTriggerSpeed, rumbleRightTriggerSpeed));
                }
                else if (this.IsBreakInActivatorExist(i, refActivator.@break))
                {
                    if (isTurbo | isToggle)
                    {
                        isTurbo = false;
                        isToggle = false;
                        macroSequence.RepeatCount = 1;
                        macroSequence.RepeatInterval = 0;
                    }
                    macroSequence.Add(new MacroBreak());
                }
                else if (this.IsPauseInActivatorExist(i, refActivator.pause))
                {
                    uint pauseDuration = Convert.ToUInt32(this.GetPauseInActivator(i, refActivator.pause).value);
                    if (pauseDuration > 0)
                    {
                        if ((i > 0) && (IsPauseInActivatorExist(i - 1, refActivator.pause)))
                        {
                            BaseMacro lastMacro = macroSequence.LastOrDefault();
                            if (lastMacro != null)
                            {
                                if (lastMacro.IsPause)
                                {
                                    ((MacroPause)lastMacro).Duration += pauseDuration * 10;
                                }
                            }
                        }
                        else
                        {
                            macroSequence.Add(new MacroPause(pauseDuration * 10));
                        }
                    }
                }
                else if (this.IsKeyInActivatorExist(i, refActivator.key))
                {
                    reWASDConfigXML_2_0.activatorKey keyItem = this.GetKeyInActivator(i, refActivator.key);
                    byte newFirstMappedKeyByte = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (KeyScanCodeV2 item) => ((item.Description == keyItem.name) || (item.AltDescription == keyItem.name))));
                    // Same lone-key shortcut as for the single activator: the key index is
                    // returned with an empty sequence.
                    if (((i == 0) && (macroEventsCount == 1)) || ((i == 1) && (macroEventsCount == 2) && IsRumbleInActivatorExist(0, refActivator.rumble)))
                    {
                        firstMappedKeyByte = newFirstMappedKeyByte;
                        return;
                    }
                    // Down/up collapse into HoldUntilRelease, also blocked by a repeat count of 2
                    // or more.
                    if ((i == 0) && (macroEventsCount == 2))
                    {
                        reWASDConfigXML_2_0.activatorKey keyItem1 = this.GetKeyInActivator(1, refActivator.key);
                        if (keyItem1 != null)
                        {
                            byte rowFirstMappedKeyByte1 = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (KeyScanCodeV2 item) => ((item.Description == keyItem1.name) || (item.AltDescription == keyItem1.name))));
                            if ((((newFirstMappedKeyByte == rowFirstMappedKeyByte1) && (keyItem.action == reWASDConfigXML_2_0.activatorKeyAction.down)) && (keyItem1.action == reWASDConfigXML_2_0.activatorKeyAction.up)) && (macroSequence.RepeatCount < 2))
                            {
                                macroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                firstMappedKeyByte = newFirstMappedKeyByte;
                                return;
                            }
                        }
                    }
                    if ((i == 1) && (macroEventsCount == 3) && IsRumbleInActivatorExist(0, refActivator.rumble))
                    {
                        reWASDConfigXML_2_0.activatorKey keyItem1 = this.GetKeyInActivator(2, refActivator.key);
                        if (keyItem1 != null)
                        {
                            byte rowFirstMappedKeyByte1 = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (KeyScanCodeV2 item) => ((item.Description == keyItem1.name) || (item.AltDescription == keyItem1.name))));
                            if ((((newFirstMappedKeyByte == rowFirstMappedKeyByte1) && (keyItem.action == reWASDConfigXML_2_0.activatorKeyAction.down)) && (keyItem1.action == reWASDConfigXML_2_0.activatorKeyAction.up)) && (macroSequence.RepeatCount < 2))
                            {
                                macroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                firstMappedKeyByte = newFirstMappedKeyByte;
                                return;
                            }
                        }
                    }
                    MacroKeyType macroKeyType = this.ConvertActivatorKeyAction(keyItem.action);
                    if (macroKeyType != MacroKeyType.InvalidType)
                    {
                        macroSequence.Add(new MacroKeyBinding(newFirstMappedKeyByte, macroKeyType));
                    }
                }
            }
        }

        /// <summary>
        /// Runs ReadOtherActivators once for each activator type that has an element on the XML
        /// button, and stores each result in bindings[button] under that type. Flags, turbo delay
        /// and the repeat reset follow the single-activator rules, with the turbo delay copied only
        /// for long, double and triple. mappingDescription is reset for each type, so one
        /// activator's description does not carry into the next.
        /// </summary>
        private void ReadButtonOtherActivators(ref BaseXBBindingCollection bindings, reWASDConfigXML_2_0.button buttomItem, GamepadButton button, XBEliteWPF.Infrastructure.GamepadButtonDescription curButtonDescription, string mappingDescription)
        {
            // Enum.GetValues also yields Single and any other types; they find no element below
            // and are skipped by the null check.
            foreach (ActivatorType activatorType in Enum.GetValues(typeof(ActivatorType)))
            {
                byte firstMappedKeyByte = 0;
                MacroSequence macroSequence = null;
                bool isTurbo = false;
                bool isToggle = false;
                reWASDConfigXML_2_0.activator refActivator = null;
                mappingDescription = "";
                if (activatorType == ActivatorType.Long)
                {
                    if (buttomItem.mapping.activators?.@long != null)
                    {
                        refActivator = buttomItem.mapping.activators?.@long;
                    }
                }
                if (activatorType == ActivatorType.Double)
                {
                    if (buttomItem.mapping.activators?.@double != null)
                    {
                        refActivator = buttomItem.mapping.activators?.@double;
                    }
                }
                if (activatorType == ActivatorType.Triple)
                {
                    if (buttomItem.mapping.activators?.triple != null)
                    {
                        refActivator = buttomItem.mapping.activators?.triple;
                    }
                }
                if (activatorType == ActivatorType.Start)
                {
                    if (buttomItem.mapping.activators?.start != null)
                    {
                        refActivator = buttomItem.mapping.activators?.start;
                    }
                }
                if (activatorType == ActivatorType.Release)
                {
                    if (buttomItem.mapping.activators?.release != null)
                    {
                        refActivator = buttomItem.mapping.activators?.release;
                    }
                }
                // Activator types without an element on this button store nothing.
                if (refActivator == null)
                {
                    continue;
                }
                if (activatorType != ActivatorType.Single)
                {
                    this.ReadOtherActivators(activatorType, refActivator, button, ref macroSequence, ref firstMappedKeyByte, ref isTurbo, ref isToggle, ref mappingDescription);

                    // Fixed up before validation, as for the single activator.
                    macroSequence?.FixMacroSequenceKeys();

                    if ((firstMappedKeyByte != 0) || ((macroSequence != null) && macroSequence.IsMacroSequenceValid(false)))
                    {
                        bindings[button].ActivatorXBBindingDictionary[activatorType] = new ActivatorXBBinding(curButtonDescription.Button, activatorType, macroSequence, KeyScanCodeV2.GetKeyScanCodeByIndex(firstMappedKeyByte), mappingDescription);
                        bindings[button].ActivatorXBBindingDictionary[activatorType].SetIsTurboLocal(isTurbo);
                        bindings[button].ActivatorXBBindingDictionary[activatorType].SetIsToggleLocal(isToggle);
                        bindings[button].ActivatorXBBindingDictionary[activatorType].turboFlagForCompiler = isTurbo;
                        bindings[button].ActivatorXBBindingDictionary[activatorType].toggleFlagForCompiler = isToggle;
                        if (isTurbo | isToggle)
                        {
                            // ReadOtherActivators only lets turbo through for these three types,
                            // and it creates the sequence before any later return. macroSequence
                            // is therefore non-null whenever this branch copies TurboDelay.
                            if (isTurbo && ((activatorType == ActivatorType.Long) || (activatorType == ActivatorType.Double) || (activatorType == ActivatorType.Triple)))
                            {
                                bindings[button].ActivatorXBBindingDictionary[activatorType].TurboDelay = (uint)macroSequence.TurboDelay;
                            }
                            bindings[button].ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatCount = 1;
                            bindings[button].ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatInterval = 0;
                        }
                    }
                    if (!string.IsNullOrEmpty(mappingDescription))
                    {
                        bindings[button].ActivatorXBBindingDictionary[activatorType].Description = mappingDescription;
                    }
                }
            }
        }

        /// <summary>
        /// Fills one binding layer, main or shift, from a node of the common shape. It returns true
        /// when the layer holds anything beyond defaults: a real key byte, a hardware remap, a
        /// virtual activator mapping, an unmapped stick, a hardware dead zone or a custom curve.
        /// Stick directions, clicks and zones come from stick elements, triggers and trigger zones
        /// from trigger elements, and other buttons from button elements matched by numeric id.
        /// Each described button except a shift's own button ends up with an XBBinding.
        /// </summary>
        private bool ReadBaseGamepadBindingCollection(reWASDConfigXML_2_0.common currNode, BaseXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators, bool mainBinding = true)
        {
            bool result = false;
            // The shift number is read only for shift collections, to find this layer's shift
            // slot; the 1 set for the main layer is never used for a lookup.
            bool isShiftedCollection = bindings.IsShiftCollection;
            int shiftModificatorNum = 1;
            if (isShiftedCollection)
            {
                shiftModificatorNum = (bindings as ShiftXBBindingCollection).ShiftModificatorNum;
            }
            // Both sticks start on the global mouse sensitivity. The per-stick reads after the
            // loop switch this off only for a valid value that differs from the global one.
            bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
            bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
            foreach (GamepadButton button in Enum.GetValues(typeof(GamepadButton)))
            {
                if (button != GamepadButton.BTN_EMPTY)
                {
                    // Per-button state. The rumble values come from the button's first rumble
                    // element. isMacroSetted records whether an activator-based binding replaced
                    // the raw key-byte path.
                    bool isRumbleSet = false;
                    uint rumbleDuration = 0;
                    byte rumbleLeftTriggerSpeed = 0;
                    byte rumbleRightTriggerSpeed = 0;
                    byte rumbleLeftMotorSpeed = 0;
                    byte rumbleRightMotorSpeed = 0;
                    bool isMacroSetted = false;
                    string currNodeActivatorsSingleMode = "";
                    string currNodeActivatorsSingleRepeatCount = "";
                    string currNodeActivatorsSingleRepeatInterval = "";
                    string currNodeActivatorsSingleKeyDelay = "";
                    // Buttons without a description entry are skipped entirely and get no binding.
                    XBEliteWPF.Infrastructure.GamepadButtonDescription curButtonDescription = Array.Find(XBEliteWPF.Infrastructure.GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, x => x.Button == button);
                    if (curButtonDescription != null)
                    {
                        string mappingDescription = "";
                        // Up to four raw key indexes. A zero slot means no key; 85 is the
                        // disable_copying marker written by the key-byte helpers.
                        byte[] keyBytes = new byte[4];
                        // Starts as the button itself and changes only when a hardware remap is
                        // read. It is compared with the original for the result flag.
                        XBEliteWPF.Infrastructure.GamepadButtonDescription btnDescriptionTarged = curButtonDescription;
                        // Inside a shift layer, the gamepad button that activates the shift is not
                        // mapped. Only a non-empty single-activator description from its XML
                        // button is kept, and continue skips rumble, key bytes and the fallback
                        // binding.
                        if (isShiftedCollection && (shiftModificators[shiftModificatorNum].IsGamepad && Equals(shiftModificators[shiftModificatorNum].GamepadButton, curButtonDescription.Button)))
                        {
                            // Looks up the XML button by the decimal form of the enum value. A
                            // missing button leaves the shift button without a binding in this
                            // layer.
                            reWASDConfigXML_2_0.button currButton = currNode.button.Find(x => x.id == ((ushort)curButtonDescription.Button).ToString());
                            if (!string.IsNullOrEmpty(currButton?.mapping.activators?.single?.description))
                            {
                                bindings[button] = new XBBinding(bindings, curButtonDescription, btnDescriptionTarged);
                                bindings[button].SingleActivator.Description = currButton.mapping.activators?.single?.description;
                            }
                            continue;
                        }
                        // Stick directions, stick clicks (BUTTON_9 and BUTTON_10) and stick zones
                        // are read from the stick element, not from the generic button list. This
                        // relies on the enum ranges UP..RIGHT and LOW..HIGH being contiguous.
                        if ((((((curButtonDescription.Button >= GamepadButton.BTN_LEFT_THUMBSTICK_UP) && (curButtonDescription.Button <= GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)) || ((curButtonDescription.Button >= GamepadButton.BTN_RIGHT_THUMBSTICK_UP) && (curButtonDescription.Button <= GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT))) || ((curButtonDescription.Button == GamepadButton.BUTTON_9) || (curButtonDescription.Button == GamepadButton.BUTTON_10))) || (((curButtonDescription.Button >= GamepadButton.BTN_LEFT_THUMBSTICK_LOW) && (curButtonDescription.Button <= GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH)))))
                        {
                            // Stick clicks read the stick element's button child under the
                            // ordinary button rules: hardware remap, description, the marker for
                            // disable_copying without keys, or else the single and other
                            // activators.
                            if (curButtonDescription.Button == GamepadButton.BUTTON_9)
                            {
                                reWASDConfigXML_2_0.stick currStick = this.GetStick(currNode, reWASDConfigXML_2_0.stickName.left, false);
                                if (currStick != null)
                                {
                                    // The hardware remap is resolved before the marker test, so a
                                    // stick click can be remapped even when its mapping is
                                    // otherwise empty.
                                    btnDescriptionTarged = this.ReadButtonHardwareRemap(curButtonDescription, currStick.button, mainBinding);
                                    mappingDescription = currStick.button.mapping.description;
                                    // For a null activator chain the Count test compares null with
                                    // 0, which is false. disable_copying therefore writes the
                                    // marker only when a single activator exists with an empty key
                                    // list; in every other case the activators are read.
                                    if (currStick.button.mapping.disable_copying && (currStick.button.mapping.activators?.single?.key?.Count == 0))
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        // The binding is created before the activator readers run,
                                        // because they write into bindings[button].
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, btnDescriptionTarged);
                                        isMacroSetted = true;
                                        this.ReadButtonSingleActivator(ref bindings, currStick.button, button, curButtonDescription, btnDescriptionTarged, mappingDescription);
                                        // Passing an empty description lets
                                        // ReadButtonOtherActivators use each activator's own
                                        // description.
                                        this.ReadButtonOtherActivators(ref bindings, currStick.button, button, curButtonDescription, "");
                                    }
                                    // The first rumble element becomes the button rumble.
                                    // ReadRumble sets isRumbleSet only for order 0 with a non-zero
                                    // duration and speed.
                                    if (currStick.button.mapping.activators?.single?.rumble?.Count > 0)
                                    {
                                        this.ReadRumble(currStick.button.mapping.activators.single.rumble[0], ref isRumbleSet, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
                                    }
                                }
                            }
                            // Right stick click, mirroring the left one with the right stick
                            // element.
                            if (curButtonDescription.Button == GamepadButton.BUTTON_10)
                            {
                                reWASDConfigXML_2_0.stick currStick = this.GetStick(currNode, reWASDConfigXML_2_0.stickName.right, false);
                                if (currStick != null)
                                {
                                    btnDescriptionTarged = this.ReadButtonHardwareRemap(curButtonDescription, currStick.button, mainBinding);
                                    mappingDescription = currStick.button.mapping.description;
                                    if (currStick.button.mapping.disable_copying && (currStick.button.mapping.activators?.single?.key?.Count == 0))
                                    {
                                        keyBytes[0] = 85;
                                    }
                                    else
                                    {
                                        bindings[button] = new XBBinding(bindings, curButtonDescription, btnDescriptionTarged);
                                        isMacroSetted = true;
                                        this.ReadButtonSingleActivator(ref bindings, currStick.button, button, curButtonDescription, btnDescriptionTarged, mappingDescription);
                                        this.ReadButtonOtherActivators(ref bindings, currStick.button, button, curButtonDescription, "");
                                    }
                                    if (currStick.button.mapping.activators?.single?.rumble?.Count > 0)
                                    {
                                        this.ReadRumble(currStick.button.mapping.activators.single.rumble[0], ref isRumbleSet, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
                                    }
                                }
                            }
                            // Zone and direction entries only fill keyBytes and
                            // mappingDescription; their XBBinding is built by the fallback after
                            // the branches.
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LOW)
                            {
                                this.ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.left, reWASDConfigXML_2_0.zoneName.low, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_MED)
                            {
                                this.ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.left, reWASDConfigXML_2_0.zoneName.med, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH)
                            {
                                this.ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.left, reWASDConfigXML_2_0.zoneName.high, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW)
                            {
                                this.ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.right, reWASDConfigXML_2_0.zoneName.low, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_MED)
                            {
                                this.ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.right, reWASDConfigXML_2_0.zoneName.med, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH)
                            {
                                this.ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.right, reWASDConfigXML_2_0.zoneName.high, ref mappingDescription);
                            }
                            // Directions convert keys with ReadAnalogKeyBytes while stick and
                            // trigger zones use ReadZoneKeyBytes, but all fill the same four
                            // slots.
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_UP)
                            {
                                this.ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.left, reWASDConfigXML_2_0.directionName.up, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                            {
                                this.ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.left, reWASDConfigXML_2_0.directionName.down, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT)
                            {
                                this.ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.left, reWASDConfigXML_2_0.directionName.left, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
                            {
                                this.ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.left, reWASDConfigXML_2_0.directionName.right, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_UP)
                            {
                                this.ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.right, reWASDConfigXML_2_0.directionName.up, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                            {
                                this.ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.right, reWASDConfigXML_2_0.directionName.down, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT)
                            {
                                this.ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.right, reWASDConfigXML_2_0.directionName.left, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                            {
                                this.ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.stickName.right, reWASDConfigXML_2_0.directionName.right, ref mappingDescription);
                            }
                        }
                        else if (((curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER) || (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER)) || (((curButtonDescription.Button >= GamepadButton.BTN_LEFT_TRIGGER_LOW) && (curButtonDescription.Button <= GamepadButton.BTN_RIGHT_TRIGGER_HIGH))))
                        {
                            // For the two trigger buttons, keys on the analog mapping win over the
                            // trigger's button mapping. In that case no activators are read and
                            // the key bytes go through the fallback.
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER)
                            {
                                reWASDConfigXML_2_0.trigger currTrigger = this.GetTrigger(currNode, reWASDConfigXML_2_0.triggerName.left, false);
                                if (currTrigger != null)
                                {
                                    btnDescriptionTarged = this.ReadButtonHardwareRemap(curButtonDescription, currTrigger.button, mainBinding);
                                    // Any analog key means the button-level description, marker
                                    // and activators of this trigger are not consulted.
                                    if (currTrigger.analog.mapping.key.Count > 0)
                                    {
                                        this.ReadTriggerAnalogKeyBytes(ref keyBytes, currTrigger.analog.mapping.key);
                                        mappingDescription = currTrigger.analog.mapping.description;
                                    }
                                    else
                                    {
                                        mappingDescription = currTrigger.button.mapping.description;
                                        if (currTrigger.button.mapping.disable_copying && (currTrigger.button.mapping.activators?.single?.key?.Count == 0))
                                        {
                                            keyBytes[0] = 85;
                                        }
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, btnDescriptionTarged);
                                            isMacroSetted = true;
                                            this.ReadButtonSingleActivator(ref bindings, currTrigger.button, button, curButtonDescription, btnDescriptionTarged, mappingDescription);
                                            this.ReadButtonOtherActivators(ref bindings, currTrigger.button, button, curButtonDescription, "");
                                        }
                                    }
                                }
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                            {
                                reWASDConfigXML_2_0.trigger currTrigger = this.GetTrigger(currNode, reWASDConfigXML_2_0.triggerName.right, false);
                                if (currTrigger != null)
                                {
                                    btnDescriptionTarged = this.ReadButtonHardwareRemap(curButtonDescription, currTrigger.button, mainBinding);
                                    if (currTrigger.analog.mapping.key.Count > 0)
                                    {
                                        this.ReadTriggerAnalogKeyBytes(ref keyBytes, currTrigger.analog.mapping.key);
                                        mappingDescription = currTrigger.analog.mapping.description;
                                    }
                                    else
                                    {
                                        mappingDescription = currTrigger.button.mapping.description;
                                        if (currTrigger.button.mapping.disable_copying && (currTrigger.button.mapping.activators?.single?.key?.Count == 0))
                                        {
                                            keyBytes[0] = 85;
                                        }
                                        else
                                        {
                                            bindings[button] = new XBBinding(bindings, curButtonDescription, btnDescriptionTarged);
                                            isMacroSetted = true;
                                            this.ReadButtonSingleActivator(ref bindings, currTrigger.button, button, curButtonDescription, btnDescriptionTarged, mappingDescription);
                                            this.ReadButtonOtherActivators(ref bindings, currTrigger.button, button, curButtonDescription, "");
                                        }
                                    }
                                }
                            }
                            // Trigger zones use the trigger's zone elements and fill keyBytes like
                            // stick zones.
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_LOW)
                            {
                                this.ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.triggerName.left, reWASDConfigXML_2_0.zoneName.low, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_MED)
                            {
                                this.ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.triggerName.left, reWASDConfigXML_2_0.zoneName.med, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_HIGH)
                            {
                                this.ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.triggerName.left, reWASDConfigXML_2_0.zoneName.high, ref mappingDescription);
                            }


                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_LOW)
                            {
                                this.ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.triggerName.right, reWASDConfigXML_2_0.zoneName.low, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_MED)
                            {
                                this.ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.triggerName.right, reWASDConfigXML_2_0.zoneName.med, ref mappingDescription);
                            }
                            if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
                            {
                                this.ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_2_0.triggerName.right, reWASDConfigXML_2_0.zoneName.high, ref mappingDescription);
                            }
                        }
                        else if (currNode.button.Exists(x => x.id == ((ushort)curButtonDescription.Button).ToString()))
                        {
                            // Generic buttons match the XML button id against the decimal form of
                            // their enum value.
                            reWASDConfigXML_2_0.button currButton = currNode.button.Find(x => x.id == ((ushort)curButtonDescription.Button).ToString());
                            // Read before the remap here, while stick clicks read it afterwards.
                            // The two steps write different variables, so the order does not
                            // change the outcome.
                            if (currButton.mapping.activators?.single?.rumble?.Count > 0)
                            {
                                this.ReadRumble(currButton.mapping.activators.single.rumble[0], ref isRumbleSet, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
                            }
                            btnDescriptionTarged = this.ReadButtonHardwareRemap(curButtonDescription, currButton, mainBinding);
                            mappingDescription = currButton.mapping.description;
                            // Same marker rule as the stick clicks: disable_copying with an empty
                            // single key list writes 85 and reads no activators.
                            if (currButton.mapping.disable_copying && (currButton.mapping.activators?.single?.key?.Count == 0))
                            {
                                keyBytes[0] = 85;
                            }
                            else
                            {
                                bindings[button] = new XBBinding(bindings, curButtonDescription, btnDescriptionTarged);
                                isMacroSetted = true;
                                this.ReadButtonSingleActivator(ref bindings, currButton, button, curButtonDescription, btnDescriptionTarged, mappingDescription);
                                this.ReadButtonOtherActivators(ref bindings, currButton, button, curButtonDescription, "");
                            }
                        }
                        // Slot 0 counts only when it holds a real key index, not 0 and not the
                        // marker. A hardware remap also counts, as does a stored activator with a
                        // virtual mapping. isMacroSetted is tested first, so
                        // IsAnyActivatorVirtualMappingPresent is only read from a binding created
                        // above.
                        if ((((keyBytes[0] != 0) && (keyBytes[0] != 85)) || this.IsHardwareRemap(curButtonDescription, btnDescriptionTarged)) || ((isMacroSetted && bindings[button].IsAnyActivatorVirtualMappingPresent)))
                        {
                            result = true;
                        }
                        // Fallback for every button whose XML produced no activator binding: raw
                        // key bytes, the marker, or nothing at all. One key becomes a plain key
                        // mapping with no sequence, and two or more keys become a macro of Down
                        // events. No keys give an empty Onetime sequence with key index 0. A lone
                        // marker passes through as key index 85.
                        if (!isMacroSetted)
                        {
                            MacroSequence macroSequence = null;
                            bool isTurbo = false;
                            bool isToggle = false;
                            int macroSequenceRepeatCount = 1;
                            int macroSequenceRepeatInterval = 0;
                            int macroSequenceKeyDelay = 0;
                            byte firstMappedKeyByte = keyBytes[0];
                            // With a second key present, the first key is not used on its own;
                            // keys A and B give the sequence Down A, Down B.
                            if (keyBytes[1] != 0)
                            {
                                firstMappedKeyByte = 0;
                            }
                            // Zero here covers both no keys and several keys, so both cases build
                            // a sequence.
                            if (firstMappedKeyByte == 0)
                            {
                                MacroSequenceType macroSequenceType = MacroSequenceType.Onetime;
                                if (currNodeActivatorsSingleMode != "")
                                {
                                    macroSequenceType = this.ConvertToMacroSequenceType(currNodeActivatorsSingleMode, currNodeActivatorsSingleRepeatCount, currNodeActivatorsSingleRepeatInterval, currNodeActivatorsSingleKeyDelay, ref isTurbo, ref isToggle, ref macroSequenceRepeatCount, ref macroSequenceRepeatInterval, ref macroSequenceKeyDelay);
                                }
                                // The sequence type is Onetime unless a mode text was parsed
                                // above.
                                macroSequence = new MacroSequence(button, macroSequenceType, ActivatorType.Single);
                                // Keys are added in slot order, all as MacroKeyType.Down; empty
                                // slots are skipped.
                                for (int i = 0; i < 4; i++)
                                {
                                    if (keyBytes[i] != 0)
                                    {
                                        macroSequence.Add(new MacroKeyBinding(keyBytes[i], MacroKeyType.Down));
                                    }
                                }
                                // Repeat values come from the same parse; with no mode they stay
                                // at one run and no interval.
                                macroSequence.RepeatCount = macroSequenceRepeatCount;
                                macroSequence.RepeatInterval = macroSequenceRepeatInterval * 10;
                                if (!string.IsNullOrEmpty(currNodeActivatorsSingleKeyDelay) && (macroSequenceKeyDelay <= 50))
                                {
                                    macroSequence.KeyDelaySilentChange = macroSequenceKeyDelay * 10;
                                }
                            }
                            // The new binding carries the hardware-remap target and a single
                            // activator built from the key index and the sequence. For one key,
                            // the sequence is null.
                            bindings[button] = new XBBinding(bindings, curButtonDescription, btnDescriptionTarged)
                            {
                                ActivatorXBBindingDictionary =
                                        {
                                            [ActivatorType.Single] = new ActivatorXBBinding(curButtonDescription.Button, ActivatorType.Single, macroSequence, KeyScanCodeV2.GetKeyScanCodeByIndex(firstMappedKeyByte), mappingDescription)
                                        }
                            };
                            // The mode flags are whatever the parse above left, so they stay false
                            // when no mode was given.
                            bindings[button].SingleActivator.SetIsTurboLocal(isTurbo);
                            bindings[button].SingleActivator.SetIsToggleLocal(isToggle);
                            bindings[button].SingleActivator.turboFlagForCompiler = isTurbo;
                            bindings[button].SingleActivator.toggleFlagForCompiler = isToggle;
                        }
                        // Applied after either path, so the button rumble reaches the single
                        // activator whether the binding came from activators or raw keys. Each
                        // channel is enabled when its speed is 1 to 100.
                        if (isRumbleSet)
                        {
                            bindings[button].SingleActivator.SetIsRumbleLocal((rumbleLeftMotorSpeed > 0) && (rumbleLeftMotorSpeed <= 100), (rumbleRightMotorSpeed > 0) && (rumbleRightMotorSpeed <= 100), (rumbleLeftTriggerSpeed > 0) && (rumbleLeftTriggerSpeed <= 100), (rumbleRightTriggerSpeed > 0) && (rumbleRightTriggerSpeed <= 100));
                            // Duration units scale by ten, so 25 becomes 250; the largest scaled
                            // value, 2550, fits a ushort.
                            bindings[button].SingleActivator.RumbleDuration = (ushort)(rumbleDuration * 10);
                            bindings[button].SingleActivator.RumbleLeftMotorSpeed = rumbleLeftMotorSpeed;
                            bindings[button].SingleActivator.RumbleRightMotorSpeed = rumbleRightMotorSpeed;
                            bindings[button].SingleActivator.RumbleLeftTriggerSpeed = rumbleLeftTriggerSpeed;
                            bindings[button].SingleActivator.RumbleRightTriggerSpeed = rumbleRightTriggerSpeed;
                        }
                    }
                }
            }
            // Per-stick settings follow the button loop: full unmap, hardware dead zone, curve and
            // mouse sensitivity.
            reWASDConfigXML_2_0.stick currStickleft = this.GetStick(currNode, reWASDConfigXML_2_0.stickName.left, false);
            if (currStickleft != null)
            {
                // Create is enabled, so a missing x or y axis is added to the model here. The
                // added axes are what the later non-creating remap lookups in
                // ReadBindingsFromFileInternal find.
                reWASDConfigXML_2_0.stickAxis currLeftStickAxisX = this.GetStickAxis(currStickleft, reWASDConfigXML_2_0.axisName.x, true);
                reWASDConfigXML_2_0.stickAxis currLeftStickAxisY = this.GetStickAxis(currStickleft, reWASDConfigXML_2_0.axisName.y, true);

                // Both axes must carry unmap for the stick to be unmapped; one axis alone changes
                // nothing here.
                if ((currLeftStickAxisX != null) && (currLeftStickAxisY != null) && (currLeftStickAxisX.mapping.hardware.id == "unmap") && (currLeftStickAxisY.mapping.hardware.id == "unmap"))
                {
                    bindings.LeftStickDirectionalGroup.Unmap();
                    result = true;
                }

                // A first curve point with non-zero travel but an output of 0 is read as a
                // hardware dead zone: travel 3000 with value 0 sets XLow to 3000. For the main
                // layer, ReadBindingsFromFileInternal assigns XLow again from the zone thresholds
                // after this call.
                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflectionLeft = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(this.GetStickDeflection(currStickleft));
                if (deflectionLeft.HorizontalPoint[0].TravelDistance != 0 && deflectionLeft.HorizontalPoint[0].NewValue == 0)
                {
                    bindings.LeftStickDirectionalGroup.XLow = Convert.ToUInt16(deflectionLeft.HorizontalPoint[0].TravelDistance);
                    bindings.LeftStickDirectionalGroup.IsHardwareDeadzone = true;
                    result = true;
                }

                // A second curve is built because IsStickCurveDeflectionCustom takes its argument
                // by ref. A custom curve marks the layer as changed.
                JALRALIA_GAMEPAD_STICK_DEFLECTION deflectionLeftTemp = this.GetStickDeflection(currStickleft);
                if (XBUtils.IsStickCurveDeflectionCustom( ref deflectionLeftTemp))
                {
                    result = true;
                }

                // The curve is stored whether or not it counts as custom.
                bindings.LeftStickDirectionalGroup.Sensitivity = deflectionLeft;
                if (!string.IsNullOrEmpty(currStickleft.mouse_sensitivity.value))
                {
                    ushort mouseSensitivity = Convert.ToUInt16(currStickleft.mouse_sensitivity.value);
                    // Accepted only in 1 to 100 and when it differs from the global value;
                    // otherwise the stick stays on the global setting.
                    if ((mouseSensitivity != bindings.LeftStickDirectionalGroup.GlobalMouseSensitivity) && (mouseSensitivity > 0) && (mouseSensitivity <= 100))
                    {
                        bindings.LeftStickDirectionalGroup.MouseSensitivity = mouseSensitivity;
                        bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
                    }
                }
            }
            else
            {
                // Without a stick element, the stick gets XBUtils' default curve rather than the
                // fixed curve GetStickDeflection uses for a stick with no points.
                JALRALIA_GAMEPAD_STICK_DEFLECTION deflectionDefault = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref deflectionDefault);
                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(deflectionDefault);
                bindings.LeftStickDirectionalGroup.Sensitivity = deflection;
            }

            // Right stick, with the same steps as the left.
            reWASDConfigXML_2_0.stick currStickright = this.GetStick(currNode, reWASDConfigXML_2_0.stickName.right, false);
            if (currStickright != null)
            {
                reWASDConfigXML_2_0.stickAxis currRightStickAxisX = this.GetStickAxis(currStickright, reWASDConfigXML_2_0.axisName.x, true);
                reWASDConfigXML_2_0.stickAxis currRightStickAxisY = this.GetStickAxis(currStickright, reWASDConfigXML_2_0.axisName.y, true);

                if ((currRightStickAxisX != null) && (currRightStickAxisY != null) && (currRightStickAxisX.mapping.hardware.id == "unmap") && (currRightStickAxisY.mapping.hardware.id == "unmap"))
                {
                    bindings.RightStickDirectionalGroup.Unmap();
                    result = true;
                }

                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflectionRight = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(this.GetStickDeflection(currStickright));
                if (deflectionRight.HorizontalPoint[0].TravelDistance != 0 && deflectionRight.HorizontalPoint[0].NewValue == 0)
                {
                    bindings.RightStickDirectionalGroup.XLow = Convert.ToUInt16(deflectionRight.HorizontalPoint[0].TravelDistance);
                    bindings.RightStickDirectionalGroup.IsHardwareDeadzone = true;
                    result = true;
                }

                JALRALIA_GAMEPAD_STICK_DEFLECTION deflectionRightTemp = this.GetStickDeflection(currStickright);
                if (XBUtils.IsStickCurveDeflectionCustom(ref deflectionRightTemp))
                {
                    result = true;
                }

                bindings.RightStickDirectionalGroup.Sensitivity = deflectionRight;
                if (!string.IsNullOrEmpty(currStickright.mouse_sensitivity.value))
                {
                    ushort mouseSensitivity = Convert.ToUInt16(currStickright.mouse_sensitivity.value);
                    if ((mouseSensitivity != bindings.RightStickDirectionalGroup.GlobalMouseSensitivity) && (mouseSensitivity > 0) && (mouseSensitivity <= 100))
                    {
                        bindings.RightStickDirectionalGroup.MouseSensitivity = mouseSensitivity;
                        bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
                    }
                }
            }
            else
            {
                JALRALIA_GAMEPAD_STICK_DEFLECTION deflectionDefault = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBUtils.SetStickCurveDeflectionDefault(ref deflectionDefault);
                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(deflectionDefault);
                bindings.RightStickDirectionalGroup.Sensitivity = deflection;
            }
            return result;
        }

        /// <summary>
        /// Fills the main collection and its shift layers from a loaded model, returning true when
        /// any setting, zone or mapping departs from defaults. Zones are gathered before layers are
        /// read, and the main layer is read before the axis remaps inspect the axes it may have
        /// added. Each shift's button is assigned before that shift layer is read, and stick
        /// inheritance runs after all layers exist. Exceptions from number parsing or the
        /// zone-count check propagate to the caller.
        /// </summary>
        private bool ReadBindingsFromFileInternal(reWASDConfigXML_2_0.rewasd rewasdXml, MainXBBindingCollection bindings)
        {
            bool isProfileDataChanged = false;
            // Slots 0-4 are shared by every layer read; the shift loop fills slot n's button
            // before reading layer n.
            ShiftModificatorDictionary shiftModificators = CreateDefaultShiftModificatorsCollection();

            // Starts at zero in every slot. GetStickZones and GetTriggerZones overwrite the
            // configured slots, and the threshold loop then rewrites all twelve X slots and the
            // six stick Y slots.
            ushort[] thresholds = new ushort[18];
            // 13573 is the default sensitivity on both axes of both sticks; any accepted value
            // other than that marks the profile as changed.
            bindings.LeftStickDirectionalGroup.XSensitivity = 13573;
            bindings.LeftStickDirectionalGroup.YSensitivity = 13573;
            bindings.RightStickDirectionalGroup.XSensitivity = 13573;
            bindings.RightStickDirectionalGroup.YSensitivity = 13573;

            // Looked up without creating; an absent stick skips its sensitivity reads.
            reWASDConfigXML_2_0.stick currStickleft = this.GetStick(rewasdXml.common, reWASDConfigXML_2_0.stickName.left, false);
            reWASDConfigXML_2_0.stick currStickright = this.GetStick(rewasdXml.common, reWASDConfigXML_2_0.stickName.right, false);

            if (currStickleft != null)
            {
                if (!string.IsNullOrEmpty(currStickleft.x_sensitivity))
                {
                    ushort sensitivity = Convert.ToUInt16(currStickleft.x_sensitivity);
                    // The accepted range is 1 to 32768; other values leave the default in place.
                    // Text above 65535, or non-numeric text, makes Convert.ToUInt16 throw.
                    if ((sensitivity > 0) && (sensitivity <= 32768))
                    {
                        bindings.LeftStickDirectionalGroup.XSensitivity = sensitivity;
                        if (sensitivity != 13573)
                        {
                            isProfileDataChanged = true;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(currStickleft.y_sensitivity))
                {
                    ushort sensitivity = Convert.ToUInt16(currStickleft.y_sensitivity);
                    if ((sensitivity > 0) && (sensitivity <= 32768))
                    {
                        bindings.LeftStickDirectionalGroup.YSensitivity = sensitivity;
                        if (sensitivity != 13573)
                        {
                            isProfileDataChanged = true;
                        }
                    }
                }
            }
            // Right stick sensitivities, with the same range and default.
            if (currStickright != null)
            {
                if (!string.IsNullOrEmpty(currStickright.x_sensitivity))
                {
                    ushort sensitivity = Convert.ToUInt16(currStickright.x_sensitivity);
                    if ((sensitivity > 0) && (sensitivity <= 32768))
                    {
                        bindings.RightStickDirectionalGroup.XSensitivity = sensitivity;
                        if (sensitivity != 13573)
                        {
                            isProfileDataChanged = true;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(currStickright.y_sensitivity))
                {
                    ushort sensitivity = Convert.ToUInt16(currStickright.y_sensitivity);
                    if ((sensitivity > 0) && (sensitivity <= 32768))
                    {
                        bindings.RightStickDirectionalGroup.YSensitivity = sensitivity;
                        if (sensitivity != 13573)
                        {
                            isProfileDataChanged = true;
                        }
                    }
                }
            }

            reWASDConfigXML_2_0.trigger currTriggerleft = this.GetTrigger(rewasdXml.common, reWASDConfigXML_2_0.triggerName.left, false);
            reWASDConfigXML_2_0.trigger currTriggerright = this.GetTrigger(rewasdXml.common, reWASDConfigXML_2_0.triggerName.right, false);
            if (currTriggerleft != null)
            {
                // A trigger with hardware_apply set turns on the collection's hardware dead zone
                // for that side and counts as a change.
                if (currTriggerleft.hardware_apply)
                {
                    bindings.IsHardwareDeadzoneLeftTrigger = true;
                    isProfileDataChanged = true;
                }
                // max is accepted from 1 to 1022 and scaled by 32 into RightDeadZone, so 1000
                // becomes 32000. A value of 0, or 1023 and above, leaves the dead zone unassigned.
                // This setting does not mark a change.
                if (!string.IsNullOrEmpty(currTriggerleft.max))
                {
                    ushort deadZone = Convert.ToUInt16(currTriggerleft.max);
                    if ((deadZone > 0) && (deadZone < 1023))
                    {
                        bindings.LeftTrigger.RightDeadZone = (ushort)(deadZone * 32);
                    }
                }
            }
            if (currTriggerright != null)
            {
                if (currTriggerright.hardware_apply)
                {
                    bindings.IsHardwareDeadzoneRightTrigger = true;
                    isProfileDataChanged = true;
                }
                if (!string.IsNullOrEmpty(currTriggerright.max))
                {
                    ushort deadZone = Convert.ToUInt16(currTriggerright.max);
                    if ((deadZone > 0) && (deadZone < 1023))
                    {
                        bindings.RightTrigger.RightDeadZone = (ushort)(deadZone * 32);
                    }
                }
            }
            // Mouse defaults are set first and replaced only by valid config values: sensitivity
            // 1-100, mouse and wheel deflection 1-16, acceleration 0-16. None of these mark the
            // profile as changed.
            bindings.MouseSensitivity = 4;
            bindings.MouseDeflection = 8;
            bindings.MouseAcceleration = 8;
            bindings.WheelDeflection = 13;
            if (!string.IsNullOrEmpty(rewasdXml.config.mouse_sensitivity?.value))
            {
                ushort mouseSensitivity = Convert.ToUInt16(rewasdXml.config.mouse_sensitivity.value);
                if ((mouseSensitivity > 0) && (mouseSensitivity <= 100))
                {
                    bindings.MouseSensitivity = mouseSensitivity;
                }
            }
            if (!string.IsNullOrEmpty(rewasdXml.config.mouse_deflection?.value))
            {
                ushort mouseDeflection = Convert.ToUInt16(rewasdXml.config.mouse_deflection.value);
                if ((mouseDeflection > 0) && (mouseDeflection <= 16))
                {
                    bindings.MouseDeflection = mouseDeflection;
                }
            }
            if (!string.IsNullOrEmpty(rewasdXml.config.wheel_deflection?.value))
            {
                ushort wheelDeflection = Convert.ToUInt16(rewasdXml.config.wheel_deflection.value);
                if ((wheelDeflection > 0) && (wheelDeflection <= 16))
                {
                    bindings.WheelDeflection = wheelDeflection;
                }
            }
            if (!string.IsNullOrEmpty(rewasdXml.config.mouse_acceleration?.value))
            {
                ushort mouseAcceleration = Convert.ToUInt16(rewasdXml.config.mouse_acceleration.value);
                // Acceleration alone accepts 0, because only its upper bound is checked.
                if (mouseAcceleration <= 16)
                {
                    bindings.MouseAcceleration = mouseAcceleration;
                }
            }
            // Process names are rebuilt from scratch on every read, so names from a previous
            // profile do not survive.
            if (bindings.ProcessNames == null)
            {
                bindings.ProcessNames = new List<string>();
            }
            bindings.ProcessNames.Clear();
            // Null-conditional access treats a missing process_name element like an empty one.
            if (!string.IsNullOrEmpty(rewasdXml.config.process_name?.Value))
            {
                string processName = rewasdXml.config.process_name.Value;
                int splitPosition;
                int splitPos = 0;
                // Splits the process_name text on semicolons and trims each piece: "a.exe; b.exe"
                // gives a.exe and b.exe, and a trailing semicolon adds nothing. The loop continues
                // while the last semicolon found is past index 0. Text that starts with a
                // semicolon therefore yields a single empty name and stops. Empty pieces between
                // two semicolons are kept.
                do
                {
                    // Searches from the current start; -1 means no further semicolon.
                    splitPosition = processName.IndexOf(';', splitPos);
                    if (splitPosition >= 0)
                    {
                        bindings.ProcessNames.Add(processName.Substring(splitPos, splitPosition - splitPos).Trim());
                        splitPos = splitPosition + 1;
                    }
                    else if (splitPos < processName.Length)
                    {
                        // The tail is added whenever it has any length, so whitespace after the
                        // last semicolon becomes an empty name after trimming.
                        bindings.ProcessNames.Add(processName.Substring(splitPos, processName.Length - splitPos).Trim());
                    }
                }
                while (splitPosition > 0);
            }
            // Comment and Author keep their previous values when absent, unlike AppName, which
            // always receives a value.
            if (!string.IsNullOrEmpty(rewasdXml.config.comment?.Value))
            {
                bindings.Comment = rewasdXml.config.comment.Value;
            }
            // The app name comes from app_name if present. Otherwise a comment starting with the
            // fixed prefix has that prefix removed, so "Custom configuration to play Foo" gives
            // Foo. Failing both, the name is Game.
            if (!string.IsNullOrEmpty(rewasdXml.config.app_name?.Value))
            {
                bindings.AppName = rewasdXml.config.app_name.Value;
            }
            else if (!string.IsNullOrEmpty(bindings.Comment) && bindings.Comment.StartsWith("Custom configuration to play "))
            {
                string _comment = bindings.Comment;
                bindings.AppName = _comment.Remove(0, "Custom configuration to play ".Length);
            }
            else
            {
                bindings.AppName = "Game";
            }
            if (!string.IsNullOrEmpty(rewasdXml.config.author?.Value))
            {
                bindings.Author = rewasdXml.config.author.Value;
            }

            // Raw zone values are gathered first, so the radial tests see the unvalidated X and Y
            // limits, including Y copies of X where y_value is absent.
            this.GetStickZones(rewasdXml.common, ref thresholds);
            this.GetTriggerZones(rewasdXml.common, ref thresholds);
            // Equal X and Y limits select radial zoning; any difference selects elliptic zoning
            // and marks a change.
            if (IsLeftStickZonesRadial(ref thresholds))
            {
                bindings.LeftStickDirectionalGroup.IsEllipticZoning = false;
                bindings.LeftStickDirectionalGroup.IsRadialZoning = true;
            }
            else
            {
                bindings.LeftStickDirectionalGroup.IsRadialZoning = false;
                bindings.LeftStickDirectionalGroup.IsEllipticZoning = true;
                isProfileDataChanged = true;
            }

            if (this.IsRightStickZonesRadial(ref thresholds))
            {
                bindings.RightStickDirectionalGroup.IsEllipticZoning = false;
                bindings.RightStickDirectionalGroup.IsRadialZoning = true;
            }
            else
            {
                bindings.RightStickDirectionalGroup.IsRadialZoning = false;
                bindings.RightStickDirectionalGroup.IsEllipticZoning = true;
                isProfileDataChanged = true;
            }
            // Rebuilds each zone group's limits with validation. Every limit must lie in 1 to
            // MaxValue. A missing or out-of-range X falls back to that slot's default for both
            // axes, while a missing or out-of-range Y falls back to the accepted X. Example: left
            // stick low 9000, no med and high 40000 give 9000, 16155 and 24461. X values are
            // sorted before being written; Y values keep low, med, high order.
            int thresholdDescriptionIndex;
            // Three limits per group: low, med and high.
            const int triplet = 3;
            for (thresholdDescriptionIndex = 0; thresholdDescriptionIndex < this.THRESHOLD_DESCRIPTIONS.Length; thresholdDescriptionIndex++)
            {
                int currentXThreshold = 0;
                int currentYThreshold = 0;
                List<ushort> xCurveThresholds = new List<ushort>(triplet);
                List<ushort> yCurveThresholds = new List<ushort>(triplet);
                string currThresholdDescr = this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Description;
                switch (currThresholdDescr)
                {
                    case "LeftStickZones":
                        // Looked up again here; the result matches the earlier lookup of the same
                        // stick.
                        currStickleft = this.GetStick(rewasdXml.common, reWASDConfigXML_2_0.stickName.left, false);
                        if (currStickleft != null)
                        {
                            reWASDConfigXML_2_0.zone lowThreshold = this.GetStickZone(currStickleft, reWASDConfigXML_2_0.zoneName.low, false);
                            if (!string.IsNullOrEmpty(lowThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(lowThreshold.value);
                                // MaxValue is 32768 for sticks and 1023 for triggers, taken from
                                // THRESHOLD_DESCRIPTIONS.
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                    // y_value is only considered alongside an accepted X value, so
                                    // a valid y_value whose X is missing or out of range is
                                    // discarded.
                                    if (!string.IsNullOrEmpty(lowThreshold?.y_value))
                                    {
                                        ushort currYZoneLimit = Convert.ToUInt16(lowThreshold.y_value);
                                        if ((currYZoneLimit > 0) && (currYZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                        {
                                            yCurveThresholds.Add(currYZoneLimit);
                                        }
                                        else
                                        {
                                            yCurveThresholds.Add(currZoneLimit);
                                        }
                                    }
                                    else
                                    {
                                        yCurveThresholds.Add(currZoneLimit);
                                    }
                                }
                                else
                                {
                                    // An out-of-range low value falls back to the default on both
                                    // axes, ignoring any y_value.
                                    xCurveThresholds.Add(7849);
                                    yCurveThresholds.Add(7849);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(7849);
                                yCurveThresholds.Add(7849);
                            }
                            reWASDConfigXML_2_0.zone medThreshold = this.GetStickZone(currStickleft, reWASDConfigXML_2_0.zoneName.med, false);
                            if (!string.IsNullOrEmpty(medThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(medThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                    if (!string.IsNullOrEmpty(medThreshold?.y_value))
                                    {
                                        ushort currYZoneLimit = Convert.ToUInt16(medThreshold.y_value);
                                        if ((currYZoneLimit > 0) && (currYZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                        {
                                            yCurveThresholds.Add(currYZoneLimit);
                                        }
                                        else
                                        {
                                            yCurveThresholds.Add(currZoneLimit);
                                        }
                                    }
                                    else
                                    {
                                        yCurveThresholds.Add(currZoneLimit);
                                    }
                                }
                                else
                                {
                                    xCurveThresholds.Add(16155);
                                    yCurveThresholds.Add(16155);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(16155);
                                yCurveThresholds.Add(16155);
                            }
                            reWASDConfigXML_2_0.zone highThreshold = this.GetStickZone(currStickleft, reWASDConfigXML_2_0.zoneName.high, false);
                            if (!string.IsNullOrEmpty(highThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(highThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                    if (!string.IsNullOrEmpty(highThreshold?.y_value))
                                    {
                                        ushort currYZoneLimit = Convert.ToUInt16(highThreshold.y_value);
                                        if ((currYZoneLimit > 0) && (currYZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                        {
                                            yCurveThresholds.Add(currYZoneLimit);
                                        }
                                        else
                                        {
                                            yCurveThresholds.Add(currZoneLimit);
                                        }
                                    }
                                    else
                                    {
                                        yCurveThresholds.Add(currZoneLimit);
                                    }
                                }
                                else
                                {
                                    xCurveThresholds.Add(24461);
                                    yCurveThresholds.Add(24461);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(24461);
                                yCurveThresholds.Add(24461);
                            }
                        }
                        // A missing stick element yields the full default triple for each axis.
                        if (xCurveThresholds.Count == 0)
                        {
                            xCurveThresholds.Add(7849);
                            xCurveThresholds.Add(16155);
                            xCurveThresholds.Add(24461);
                        }
                        if (yCurveThresholds.Count == 0)
                        {
                            yCurveThresholds.Add(7849);
                            yCurveThresholds.Add(16155);
                            yCurveThresholds.Add(24461);
                        }
                        break;
                    // Right stick group, with the same rules and the defaults 8689, 16715 and
                    // 24741.
                    case "RightStickZones":
                        currStickright = this.GetStick(rewasdXml.common, reWASDConfigXML_2_0.stickName.right, false);
                        if (currStickright != null)
                        {
                            reWASDConfigXML_2_0.zone lowThreshold = this.GetStickZone(currStickright, reWASDConfigXML_2_0.zoneName.low, false);
                            if (!string.IsNullOrEmpty(lowThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(lowThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                    if (!string.IsNullOrEmpty(lowThreshold?.y_value))
                                    {
                                        ushort currYZoneLimit = Convert.ToUInt16(lowThreshold.y_value);
                                        if ((currYZoneLimit > 0) && (currYZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                        {
                                            yCurveThresholds.Add(currYZoneLimit);
                                        }
                                        else
                                        {
                                            yCurveThresholds.Add(currZoneLimit);
                                        }
                                    }
                                    else
                                    {
                                        yCurveThresholds.Add(currZoneLimit);
                                    }
                                }
                                else
                                {
                                    xCurveThresholds.Add(8689);
                                    yCurveThresholds.Add(8689);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(8689);
                                yCurveThresholds.Add(8689);
                            }
                            reWASDConfigXML_2_0.zone medThreshold = this.GetStickZone(currStickright, reWASDConfigXML_2_0.zoneName.med, false);
                            if (!string.IsNullOrEmpty(medThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(medThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                    if (!string.IsNullOrEmpty(medThreshold?.y_value))
                                    {
                                        ushort currYZoneLimit = Convert.ToUInt16(medThreshold.y_value);
                                        if ((currYZoneLimit > 0) && (currYZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                        {
                                            yCurveThresholds.Add(currYZoneLimit);
                                        }
                                        else
                                        {
                                            yCurveThresholds.Add(currZoneLimit);
                                        }
                                    }
                                    else
                                    {
                                        yCurveThresholds.Add(currZoneLimit);
                                    }
                                }
                                else
                                {
                                    xCurveThresholds.Add(16715);
                                    yCurveThresholds.Add(16715);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(16715);
                                yCurveThresholds.Add(16715);
                            }
                            reWASDConfigXML_2_0.zone highThreshold = this.GetStickZone(currStickright, reWASDConfigXML_2_0.zoneName.high, false);
                            if (!string.IsNullOrEmpty(highThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(highThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                    if (!string.IsNullOrEmpty(highThreshold?.y_value))
                                    {
                                        ushort currYZoneLimit = Convert.ToUInt16(highThreshold.y_value);
                                        if ((currYZoneLimit > 0) && (currYZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                        {
                                            yCurveThresholds.Add(currYZoneLimit);
                                        }
                                        else
                                        {
                                            yCurveThresholds.Add(currZoneLimit);
                                        }
                                    }
                                    else
                                    {
                                        yCurveThresholds.Add(currZoneLimit);
                                    }
                                }
                                else
                                {
                                    xCurveThresholds.Add(24741);
                                    yCurveThresholds.Add(24741);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(24741);
                                yCurveThresholds.Add(24741);
                            }
                        }
                        if (xCurveThresholds.Count == 0)
                        {
                            xCurveThresholds.Add(8689);
                            xCurveThresholds.Add(16715);
                            xCurveThresholds.Add(24741);
                        }
                        if (yCurveThresholds.Count == 0)
                        {
                            yCurveThresholds.Add(8689);
                            yCurveThresholds.Add(16715);
                            yCurveThresholds.Add(24741);
                        }
                        break;
                    // Trigger groups fill only the X list. The empty Y list keeps the Y write loop
                    // from running, which matters because offset plus 12 for triggers, 18 and up,
                    // lies past the 18-slot array.
                    case "LeftTriggerZones":
                        reWASDConfigXML_2_0.trigger currTriggerLeft = this.GetTrigger(rewasdXml.common, reWASDConfigXML_2_0.triggerName.left, false);
                        if (currTriggerLeft != null)
                        {
                            // Trigger zone values have no Y counterpart; each slot falls back to
                            // 30, 361 or 692.
                            reWASDConfigXML_2_0.zone lowThreshold = this.GetTriggerZone(currTriggerLeft, reWASDConfigXML_2_0.zoneName.low, false);
                            if (!string.IsNullOrEmpty(lowThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(lowThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                }
                                else
                                {
                                    xCurveThresholds.Add(30);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(30);
                            }
                            reWASDConfigXML_2_0.zone medThreshold = this.GetTriggerZone(currTriggerLeft, reWASDConfigXML_2_0.zoneName.med, false);
                            if (!string.IsNullOrEmpty(medThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(medThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                }
                                else
                                {
                                    xCurveThresholds.Add(361);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(361);
                            }
                            reWASDConfigXML_2_0.zone highThreshold = this.GetTriggerZone(currTriggerLeft, reWASDConfigXML_2_0.zoneName.high, false);
                            if (!string.IsNullOrEmpty(highThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(highThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                }
                                else
                                {
                                    xCurveThresholds.Add(692);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(692);
                            }
                        }
                        // A missing trigger element yields the full default triple.
                        if (xCurveThresholds.Count == 0)
                        {
                            xCurveThresholds.Add(30);
                            xCurveThresholds.Add(361);
                            xCurveThresholds.Add(692);
                        }
                        break;
                    // Right trigger group, with the same defaults as the left.
                    case "RightTriggerZones":
                        reWASDConfigXML_2_0.trigger currTriggerRight = this.GetTrigger(rewasdXml.common, reWASDConfigXML_2_0.triggerName.right, false);
                        if (currTriggerRight != null)
                        {
                            reWASDConfigXML_2_0.zone lowThreshold = this.GetTriggerZone(currTriggerRight, reWASDConfigXML_2_0.zoneName.low, false);
                            if (!string.IsNullOrEmpty(lowThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(lowThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                }
                                else
                                {
                                    xCurveThresholds.Add(30);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(30);
                            }
                            reWASDConfigXML_2_0.zone medThreshold = this.GetTriggerZone(currTriggerRight, reWASDConfigXML_2_0.zoneName.med, false);
                            if (!string.IsNullOrEmpty(medThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(medThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                }
                                else
                                {
                                    xCurveThresholds.Add(361);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(361);
                            }
                            reWASDConfigXML_2_0.zone highThreshold = this.GetTriggerZone(currTriggerRight, reWASDConfigXML_2_0.zoneName.high, false);
                            if (!string.IsNullOrEmpty(highThreshold?.value))
                            {
                                ushort currZoneLimit = Convert.ToUInt16(highThreshold.value);
                                if ((currZoneLimit > 0) && (currZoneLimit <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue))
                                {
                                    xCurveThresholds.Add(currZoneLimit);
                                }
                                else
                                {
                                    xCurveThresholds.Add(692);
                                }
                            }
                            else
                            {
                                xCurveThresholds.Add(692);
                            }
                        }
                        if (xCurveThresholds.Count == 0)
                        {
                            xCurveThresholds.Add(30);
                            xCurveThresholds.Add(361);
                            xCurveThresholds.Add(692);
                        }
                        break;
                }
                // A group may not supply more than three X limits; the exception propagates out of
                // the whole read.
                if (xCurveThresholds.Count > triplet)
                {
                    throw new Exception("Too many zone limits specified for key " + this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Description);
                }
                // Only X is sorted, so limits given as 20000, 10000, 30000 are stored ascending
                // while their Y partners stay in the order given.
                xCurveThresholds.Sort();
                foreach (ushort value in xCurveThresholds)
                {
                    thresholds[this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Offset + currentXThreshold] = value;
                    currentXThreshold++;
                }
                // Y limits go twelve slots after their X partners.
                foreach (ushort value in yCurveThresholds)
                {
                    thresholds[this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Offset + currentYThreshold + 12] = value;
                    currentYThreshold++;
                }
                // When fewer than three X limits were written, the group is padded by repeating
                // the previous slot, for X and Y alike, provided that slot is within MaxValue.
                for (; currentXThreshold < triplet; currentXThreshold++)
                {
                    if (thresholds[this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Offset + currentXThreshold - 1] <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue)
                    {
                        thresholds[this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Offset + currentXThreshold] = thresholds[this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Offset + currentXThreshold - 1];
                    }
                    if (thresholds[this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Offset + currentXThreshold - 1 + 12] <= this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].MaxValue)
                    {
                        thresholds[this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Offset + currentXThreshold + 12] = thresholds[this.THRESHOLD_DESCRIPTIONS[thresholdDescriptionIndex].Offset + currentXThreshold - 1 + 12];
                    }
                }
            }

            // Compares the validated limits with the defaults; any difference marks a change.
            if (this.IsLeftStickZonesChanged(thresholds) || this.IsRightStickZonesChanged(thresholds) || this.IsLeftTriggerZonesChanged(thresholds) || this.IsRightTriggerZonesChanged(thresholds))
            {
                isProfileDataChanged = true;
            }
            // Main layer read. It also adds any missing x and y axis elements to present sticks,
            // which the remap checks below then find.
            if (ReadBaseGamepadBindingCollection(rewasdXml.common, bindings, shiftModificators))
            {
                isProfileDataChanged = true;
            }
            // Axis hardware ids express inversion and stick swaps. On the left stick's Y axis,
            // stick_left_invert_y flips up and down, stick_right_y takes the right stick's
            // vertical directions, and stick_right_invert_y takes them flipped. Any recognised id
            // marks a change; other ids leave the directions alone.
            if (currStickleft != null)
            {
                reWASDConfigXML_2_0.stickAxis currAxis = this.GetStickAxis(currStickleft, reWASDConfigXML_2_0.axisName.y, false);
                if (currAxis != null)
                {
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_invert_y))
                    {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickDown;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickUp;
                        isProfileDataChanged = true;
                    }
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_y))
                    {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickUp;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickDown;
                        isProfileDataChanged = true;
                    }
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_invert_y))
                    {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickDown;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickUp;
                        isProfileDataChanged = true;
                    }
                }
                // The X axis follows the same pattern with the left and right directions.
                currAxis = this.GetStickAxis(currStickleft, reWASDConfigXML_2_0.axisName.x, false);
                if (currAxis != null)
                {
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_invert_x))
                    {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickRight;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickLeft;
                        isProfileDataChanged = true;
                    }
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_x))
                    {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickLeft;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickRight;
                        isProfileDataChanged = true;
                    }
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_invert_x))
                    {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickRight;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickLeft;
                        isProfileDataChanged = true;
                    }
                }
            }
            // Right stick axes mirror the left-stick checks with the stick roles exchanged.
            if (currStickright != null)
            {
                reWASDConfigXML_2_0.stickAxis currAxis = this.GetStickAxis(currStickright, reWASDConfigXML_2_0.axisName.y, false);
                if (currAxis != null)
                {
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_invert_y))
                    {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickDown;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickUp;
                        isProfileDataChanged = true;
                    }
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_y))
                    {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickUp;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickDown;
                        isProfileDataChanged = true;
                    }
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_invert_y))
                    {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickDown;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickUp;
                        isProfileDataChanged = true;
                    }
                }
                currAxis = this.GetStickAxis(currStickright, reWASDConfigXML_2_0.axisName.x, false);
                if (currAxis != null)
                {
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_right_invert_x))
                    {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickRight;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickLeft;
                        isProfileDataChanged = true;
                    }
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_x))
                    {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickLeft;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickRight;
                        isProfileDataChanged = true;
                    }
                    if (currAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_0.stickAxisMappingHardwareIdList.stick_left_invert_x))
                    {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickRight;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickLeft;
                        isProfileDataChanged = true;
                    }
                }
            }
            // Shift elements are numbered 1 to 4 in document order.
            if (rewasdXml.shifts.Count > 0)
            {
                int shiftModificatorNum = 1;
                foreach (reWASDConfigXML_2_0.shift currShift in rewasdXml.shifts)
                {
                    // Tested before a shift is processed, so the fifth and later shifts leave no
                    // trace.
                    if (shiftModificatorNum > 4)
                    {
                        break;
                    }
                    if (!string.IsNullOrEmpty(currShift.button_id))
                    {
                        // button_id is a numeric GamepadButton value. A button that cannot act as
                        // a shift modifier is stored as NotSelected.
                        XBEliteWPF.Infrastructure.GamepadButtonDescription gamepadButtonDescription = Array.Find(XBEliteWPF.Infrastructure.GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, (XBEliteWPF.Infrastructure.GamepadButtonDescription item) => (GamepadButton)Convert.ToUInt16(currShift.button_id) == item.Button);
                        if (!gamepadButtonDescription.Button.IsShiftModifierable())
                        {
                            gamepadButtonDescription = XBEliteWPF.Infrastructure.GamepadButtonDescription.NotSelected;
                        }
                        // Assigned before the layer read, so ReadBaseGamepadBindingCollection can
                        // leave this button unmapped in its own layer.
                        shiftModificators[shiftModificatorNum].GamepadButton = gamepadButtonDescription.Button;
                    }
                    // Layers missing from the collection are not read, but the shift button and
                    // toggle flag are still recorded and the number still advances.
                    if (bindings.IsExistShiftXBBindingCollections(shiftModificatorNum) && this.ReadBaseGamepadBindingCollection(currShift, bindings.GetShiftXBBindingCollections(shiftModificatorNum), shiftModificators))
                    {
                        isProfileDataChanged = true;
                    }
                    // Toggle is only ever set to true, on top of the fresh dictionary's default of
                    // false.
                    if (currShift.toggle)
                    {
                        shiftModificators[shiftModificatorNum].IsToggle = true;
                    }
                    shiftModificatorNum++;
                }
            }

            // For each shift layer whose stick still carries its default hardware targets,
            // main-layer swaps and inversions are copied in so the layer inherits them. A stick
            // counts as inherited only when both its directions and its click are at their
            // defaults.
            foreach (ShiftXBBindingCollection collection in bindings.ShiftXBBindingCollections)
            {
                bool leftStickInherited = XBUtils.IsStickDirectionDefaultHwRemap(collection.LeftStickDirectionalGroup, Stick.Left);
                bool rightStickInherited = XBUtils.IsStickDirectionDefaultHwRemap(collection.RightStickDirectionalGroup, Stick.Right);
                // Stick clicks are BUTTON_9 for the left stick and BUTTON_10 for the right, as in
                // ReadBaseGamepadBindingCollection.
                bool leftStickClickInherited = Equals(collection[GamepadButton.BUTTON_9].RemapedTo, XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickClick);
                bool rightStickClickInherited = Equals(collection[GamepadButton.BUTTON_10].RemapedTo, XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickClick);

                bool isInheritedLeftStickMap = leftStickInherited && leftStickClickInherited;
                bool isInheritedRightStickMap = rightStickInherited && rightStickClickInherited;

                if(isInheritedLeftStickMap)
                {
                    // The CopyInheritedValuesFromMain calls run before the swap and inversion
                    // steps below, which then act on the copied values.
                    if (bindings.IsLeftStickSwapped || bindings.IsLeftStickXInverted || bindings.IsLeftStickYInverted)
                    {
                        collection.CopyInheritedValuesFromMainLeftStick();
                    }
                }
                if (isInheritedRightStickMap)
                {
                    if (bindings.IsRightStickSwapped || bindings.IsRightStickXInverted || bindings.IsRightStickYInverted)
                    {
                        collection.CopyInheritedValuesFromMainRightStick();
                    }
                }

                // Swap handling needs both groups together, so it runs when either main stick is
                // swapped.
                if (bindings.IsLeftStickSwapped || bindings.IsRightStickSwapped)
                {
                    LeftStickDirectionalGroup owns_group = collection.LeftStickDirectionalGroup;
                    RightStickDirectionalGroup another_group = collection.RightStickDirectionalGroup;

                    // The left stick's targets are saved before being overwritten, so the right
                    // stick can take the originals if both sticks swap.
                    XBEliteWPF.Infrastructure.GamepadButtonDescription own_remaped_left = owns_group.LeftDirectionValue.RemapedTo;
                    XBEliteWPF.Infrastructure.GamepadButtonDescription own_remaped_up = owns_group.UpDirectionValue.RemapedTo;
                    XBEliteWPF.Infrastructure.GamepadButtonDescription own_remaped_right = owns_group.RightDirectionValue.RemapedTo;
                    XBEliteWPF.Infrastructure.GamepadButtonDescription own_remaped_down = owns_group.DownDirectionValue.RemapedTo;
                    XBEliteWPF.Infrastructure.GamepadButtonDescription own_remaped_click = collection[GamepadButton.BUTTON_9].RemapedTo;

                    if (bindings.IsLeftStickSwapped && isInheritedLeftStickMap)
                    {
                        // If both sticks are inherited, they exchange their current targets. If
                        // only the left one is, it points at the right stick's default directions
                        // and click, because the right stick of this layer has its own mapping.
                        if (isInheritedRightStickMap)
                        {
                            owns_group.LeftDirectionValue.RemapedTo = another_group.LeftDirectionValue.RemapedTo;
                            owns_group.UpDirectionValue.RemapedTo = another_group.UpDirectionValue.RemapedTo;
                            owns_group.RightDirectionValue.RemapedTo = another_group.RightDirectionValue.RemapedTo;
                            owns_group.DownDirectionValue.RemapedTo = another_group.DownDirectionValue.RemapedTo;
                            collection[GamepadButton.BUTTON_9].RemapedTo = collection[GamepadButton.BUTTON_10].RemapedTo;
                        }
                        else
                        {
                            owns_group.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickLeft;
                            owns_group.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickRight;
                            owns_group.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickUp;
                            owns_group.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickDown;
                            collection[GamepadButton.BUTTON_9].RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.RightStickClick;
                        }
                    }
                    // The right side uses the saved left values, so a double swap exchanges the
                    // two sticks instead of copying one onto both.
                    if (bindings.IsRightStickSwapped && isInheritedRightStickMap)
                    {
                        if (isInheritedLeftStickMap)
                        {
                            another_group.LeftDirectionValue.RemapedTo = own_remaped_left;
                            another_group.UpDirectionValue.RemapedTo = own_remaped_up;
                            another_group.RightDirectionValue.RemapedTo = own_remaped_right;
                            another_group.DownDirectionValue.RemapedTo = own_remaped_down;
                            collection[GamepadButton.BUTTON_10].RemapedTo = own_remaped_click;
                        }
                        else
                        {
                            // Only the right stick is inherited here, so it takes the left stick's
                            // default directions and click.
                            another_group.LeftDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickLeft;
                            another_group.RightDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickRight;
                            another_group.UpDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickUp;
                            another_group.DownDirectionValue.RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickDown;
                            collection[GamepadButton.BUTTON_10].RemapedTo = XBEliteWPF.Infrastructure.GamepadButtonDescription.LeftStickClick;
                        }
                    }
                }

                // Inversions apply only to inherited sticks, with for_nested_collection set
                // because these are shift layers.
                if (isInheritedLeftStickMap)
                {
                    if (bindings.IsLeftStickXInverted || bindings.IsLeftStickYInverted)
                    {
                        // X and Y inversions are independent; both may apply to the same stick.
                        if (bindings.IsLeftStickXInverted) collection.LeftStickDirectionalGroup.InvertStickX(inverse: false, for_nested_collection: true);
                        if (bindings.IsLeftStickYInverted) collection.LeftStickDirectionalGroup.InvertStickY(inverse: false, for_nested_collection: true);
                    }
                }
                if (isInheritedRightStickMap)
                {
                    if (bindings.IsRightStickXInverted || bindings.IsRightStickYInverted)
                    {
                        if (bindings.IsRightStickXInverted) collection.RightStickDirectionalGroup.InvertStickX(inverse: false, for_nested_collection: true);
                        if (bindings.IsRightStickYInverted) collection.RightStickDirectionalGroup.InvertStickY(inverse: false, for_nested_collection: true);
                    }
                }
            }

            // XBUtils converts the array in place before its slots are copied into the main
            // layer's groups.
            XBUtils.ConvertTriggerThresholdsToNewRange(ref thresholds);
            // Replaces any XLow set from a hardware dead-zone curve earlier in the main layer
            // read.
            bindings.LeftStickDirectionalGroup.XLow = thresholds[0];
            bindings.LeftStickDirectionalGroup.XMed = thresholds[1];
            bindings.LeftStickDirectionalGroup.XHigh = thresholds[2];
            bindings.LeftStickDirectionalGroup.YLow = thresholds[0 + 12];
            bindings.LeftStickDirectionalGroup.YMed = thresholds[1 + 12];
            bindings.LeftStickDirectionalGroup.YHigh = thresholds[2 + 12];
            bindings.RightStickDirectionalGroup.XLow = thresholds[3];
            bindings.RightStickDirectionalGroup.XMed = thresholds[4];
            bindings.RightStickDirectionalGroup.XHigh = thresholds[5];
            bindings.RightStickDirectionalGroup.YLow = thresholds[3 + 12];
            bindings.RightStickDirectionalGroup.YMed = thresholds[4 + 12];
            bindings.RightStickDirectionalGroup.YHigh = thresholds[5 + 12];
            // Only each trigger's low slot is copied; the med and high slots are not assigned to
            // the triggers here.
            bindings.LeftTrigger.Low = thresholds[6];
            bindings.RightTrigger.Low = thresholds[9];

            return isProfileDataChanged;
        }

        /// <summary>
        /// Loads the model from a file and reads it. Unlike the content variant, load, parse and
        /// range exceptions propagate to the caller.
        /// </summary>
        public bool ReadBindingsFromFile(string fileName, XBEliteWPF.Infrastructure.KeyBindingsModel.MainXBBindingCollection bindings)
        {
            reWASDConfigXML_2_0.rewasd rewasdXml = reWASDConfigXML_2_0.rewasd.LoadFromFile(fileName);
            return this.ReadBindingsFromFileInternal(rewasdXml, bindings);
        }

        /// <summary>
        /// Deserializes XML text and reads it. Any exception from deserialization or from the read,
        /// such as an overflowing number, is caught and returned through exception, and the method
        /// returns false. bindings may then be partly filled.
        /// </summary>
        public bool ReadBindingsFromXmlContent(string xmlContent, XBEliteWPF.Infrastructure.KeyBindingsModel.MainXBBindingCollection bindings, out Exception exception)
        {
            exception = null;
            try
            {
                reWASDConfigXML_2_0.rewasd rewasdXml = reWASDConfigXML_2_0.rewasd.Deserialize(xmlContent);
                return this.ReadBindingsFromFileInternal(rewasdXml, bindings);
            }
            catch (Exception ex)
            {
                exception = ex;
                // The trace records only the message; the full exception goes back through the out
                // parameter.
                Tracer.TraceWrite($"reWASDconfigWrapper_2_0: ReadBindingsFromXmlContent: Exception: {ex.Message}", false);
            }
            return false;
        }
    }
}
