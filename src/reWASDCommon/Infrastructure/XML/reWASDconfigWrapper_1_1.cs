/*
 * Turns a version 1.1 XML gamepad configuration into a MainXBBindingCollection.
 * ReadBindingsFromFile and ReadBindingsFromXmlContent both load the XML model and hand it to
 * ReadBindingsFromFileInternal. That method sets mouse, process-name and metadata values, fills an
 * 18-slot threshold array with validated stick and trigger zone limits, and calls
 * ReadBaseGamepadBindingCollection for the main layer and then for up to four shift layers. It
 * then applies axis inversions, copies the main stick swap and invert settings into shift layers,
 * and writes the thresholds last. GetNodeValue is a separate raw lookup of one XML element's text.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Utils.Extensions;
using JalraLia.NET.Common.Utils;
using ActivatorXB = XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using MacroBinding = XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using BelsaZo;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using reWASDCommon.Infrastructure.Enums;
using System.Security;

namespace reWASDCommon.Infrastructure.XML
{
    /// <summary>
    /// Keeps no per-read state: each read builds its own threshold array and shift dictionary, and
    /// only reads the descriptor table on the instance.
    /// </summary>
    public class reWASDconfigWrapper_1_1
    {
        /// <summary>
        /// Shift slots keyed by shift number; the read path creates keys 0–4 and writes to keys 1–4
        /// as shift nodes are processed.
        /// </summary>
        private class ShiftModificatorDictionary : Dictionary<int, ShiftModificator>
        {
            /// <summary>
            /// Hides the base TryGetValue with a lookup that returns null for a missing key instead
            /// of throwing or using an out parameter.
            /// </summary>
            public new ShiftModificator TryGetValue(int key)
            {
                if (!this.ContainsKey(key)) return null;
                else return this[key];
            }
        }

        /// <summary>
        /// One shift slot; the GamepadButton it inherits is set from a shift node's button id while
        /// reading shifts.
        /// </summary>
        private class ShiftModificator : AssociatedControllerButton
        {
            #region Properties
            public int ShiftModificatorNum { get; set; }
            /// <summary>
            /// Back-reference to the dictionary that owns this entry, passed in by
            /// CreateDefaultShiftModificatorsCollection.
            /// </summary>
            public ShiftModificatorDictionary HostCollection { get; set; }
            public string Description { get; set; }
            public bool IsToggle { get; set; }
            #endregion Properties

            #region Constructors
            /// <summary>
            /// Sets only the owner and number; the inherited button, Description and IsToggle keep
            /// their defaults until set elsewhere.
            /// </summary>
            public ShiftModificator(ShiftModificatorDictionary hostCollection, int shiftModificatorNum)
            {
                this.HostCollection = hostCollection;
                this.ShiftModificatorNum = shiftModificatorNum;
            }
            #endregion Constructors
        }

        /// <summary>
        /// Model built by the constructor with version 1.1 and default mouse values; the read
        /// methods work on the model they are handed, not on this field.
        /// </summary>
        private reWASDConfigXML_1_1.rewasd _reWASDconfig;
        /// <summary>
        /// Each entry gives the first slot of a three-value group in the 18-slot threshold array,
        /// the largest value accepted for that group, and the key that picks the switch case in
        /// ReadBindingsFromFileInternal. Stick groups sit at 0 and 3, trigger groups at 6 and 9,
        /// and the loop handles them in this order.
        /// </summary>
        private THRESHOLD_DESCRIPTION[] THRESHOLD_DESCRIPTIONS = new THRESHOLD_DESCRIPTION[] {
            new THRESHOLD_DESCRIPTION(0, 32768, "LeftStickZones"),
            new THRESHOLD_DESCRIPTION(3, 32768, "RightStickZones"),
            new THRESHOLD_DESCRIPTION(6, 1023, "LeftTriggerZones"),
            new THRESHOLD_DESCRIPTION(9, 1023, "RightTriggerZones"),
        };

        /// <summary>
        /// Mouse defaults are stored as strings because the model keeps them as text; 4, 8, 8 and
        /// 13 match the values ReadBindingsFromFileInternal starts from before reading the file.
        /// </summary>
        public reWASDconfigWrapper_1_1()
        {
            // Same 18-slot layout the reader uses: slots 0–2 and 3–5 for the left and right stick
            // X, 6–8 and 9–11 for the triggers, 12–14 and 15–17 repeating the stick values for Y.
            var newThresholdLimits = GeneratorUtils.CreateInitializedArray<ushort>(18);
            this._reWASDconfig = new reWASDConfigXML_1_1.rewasd();
            this._reWASDconfig.version = 1.1M;
            this._reWASDconfig.config.mouse_sensitivity.value = 4.ToString();
            this._reWASDconfig.config.mouse_deflection.value = 8.ToString();
            this._reWASDconfig.config.mouse_acceleration.value = 8.ToString();
            this._reWASDconfig.config.wheel_deflection.value = 13.ToString();

            // The left stick's three defaults go into both its X slots (0–2) and its Y slots
            // (12–14); the reader's fallbacks use these same numbers.
            newThresholdLimits[0] = 7849; newThresholdLimits[1] = 16155; newThresholdLimits[2] = 24461;
            newThresholdLimits[12] = 7849; newThresholdLimits[13] = 16155; newThresholdLimits[14] = 24461;

            newThresholdLimits[3] = 8689; newThresholdLimits[4] = 16715; newThresholdLimits[5] = 24741;
            newThresholdLimits[15] = 8689; newThresholdLimits[16] = 16715; newThresholdLimits[17] = 24741;

            // Both triggers use the same three defaults, each at most 1023, the trigger limit in
            // THRESHOLD_DESCRIPTIONS.
            newThresholdLimits[6] = 30; newThresholdLimits[7] = 361; newThresholdLimits[8] = 692;
            newThresholdLimits[9] = 30; newThresholdLimits[10] = 361; newThresholdLimits[11] = 692;
        }


        /// <summary>
        /// Builds a fresh five-entry dictionary for each read, so shift settings from one file do
        /// not carry over to the next.
        /// </summary>
        private ShiftModificatorDictionary CreateDefaultShiftModificatorsCollection()
        {
            ShiftModificatorDictionary shiftCollection = new reWASDconfigWrapper_1_1.ShiftModificatorDictionary();
            // Inclusive bound: keys 0, 1, 2, 3 and 4 are created, and the shift loop only writes
            // to 1 through 4.
            for (int i = 0; i <= 4; i++)
            {
                shiftCollection.Add(i, new ShiftModificator(shiftCollection, i));
            }
            return shiftCollection;
        }
        /// <summary>
        /// Returns the text the model uses for a stick-axis hardware id, so the reader can compare
        /// it with mapping.hardware.id; for example stick_left_invert_y gives
        /// "stick_left_invert_y".
        /// </summary>
        private string GetStickAxisMappingHardwareIdString(reWASDConfigXML_1_1.stickAxisMappingHardwareIdList stickAxisMappingId)
        {
            switch (stickAxisMappingId)
            {
                case reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_left_x: return "stick_left_x";
                case reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_right_x: return "stick_right_x";
                case reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_left_y: return "stick_left_y";
                case reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_right_y: return "stick_right_y";

                case reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_left_invert_x: return "stick_left_invert_x";
                case reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_right_invert_x: return "stick_right_invert_x";
                case reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_left_invert_y: return "stick_left_invert_y";
                case reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_right_invert_y: return "stick_right_invert_y";

                // Any other value gives an empty string.
                default: return "";
            }
        }

        /// <summary>
        /// Builds a four-point deflection value per axis from the stick's curve points; only points
        /// with id "1" and "2" are read, into slots 0 and 2, and slots 1 and 3 are then set equal
        /// to them.
        /// </summary>
        private JALRALIA_GAMEPAD_STICK_DEFLECTION GetStickDeflection(reWASDConfigXML_1_1.stick currStick)
        {
            var deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();

            // With no curve points on either axis, both axes get the fixed default pair (8190→8195
            // and 24575→24575) and the method returns early.
            if (currStick.curves.horizontal.Count == 0
                && currStick.curves.vertical.Count == 0)
            {
                deflection.HorizontalPoint[0].TravelDistance = 8190;
                deflection.HorizontalPoint[0].NewValue = 8195;
                deflection.HorizontalPoint[2].TravelDistance = 24575;
                deflection.HorizontalPoint[2].NewValue = 24575;

                // Slots 1 and 3 take the values of 0 and 2 here too, and the vertical axis is set
                // from the horizontal one, so both axes end up the same.
                deflection.HorizontalPoint[1] = deflection.HorizontalPoint[0];
                deflection.HorizontalPoint[3] = deflection.HorizontalPoint[2];

                deflection.VerticalPoint[0] = deflection.HorizontalPoint[0];
                deflection.VerticalPoint[1] = deflection.HorizontalPoint[1];
                deflection.VerticalPoint[2] = deflection.HorizontalPoint[2];
                deflection.VerticalPoint[3] = deflection.HorizontalPoint[3];
                return deflection;
            }

            // A missing id leaves that slot as created by CreateBlankInstance, so a file with only
            // vertical points keeps blank horizontal points. Convert.ToUInt16 throws on text that
            // is not a number from 0 to 65535.
            if (currStick.curves.horizontal.Exists(x => x.id == "1"))
            {
                var point = currStick.curves.horizontal.Find(x => (x.id == "1"));
                deflection.HorizontalPoint[0].TravelDistance = Convert.ToUInt16(point.travel);
                deflection.HorizontalPoint[0].NewValue = Convert.ToUInt16(point.value);
            }

            if (currStick.curves.horizontal.Exists(x => x.id == "2"))
            {
                var point = currStick.curves.horizontal.Find(x => (x.id == "2"));
                deflection.HorizontalPoint[2].TravelDistance = Convert.ToUInt16(point.travel);
                deflection.HorizontalPoint[2].NewValue = Convert.ToUInt16(point.value);
            }

            if (currStick.curves.vertical.Exists(x => x.id == "1"))
            {
                var point = currStick.curves.vertical.Find(x => (x.id == "1"));
                deflection.VerticalPoint[0].TravelDistance = Convert.ToUInt16(point.travel);
                deflection.VerticalPoint[0].NewValue = Convert.ToUInt16(point.value);
            }

            if (currStick.curves.vertical.Exists(x => x.id == "2"))
            {
                var point = currStick.curves.vertical.Find(x => (x.id == "2"));
                deflection.VerticalPoint[2].TravelDistance = Convert.ToUInt16(point.travel);
                deflection.VerticalPoint[2].NewValue = Convert.ToUInt16(point.value);
            }

            // Whatever was read, point 1 repeats point 0 and point 3 repeats point 2 on each axis.
            deflection.HorizontalPoint[1] = deflection.HorizontalPoint[0];
            deflection.HorizontalPoint[3] = deflection.HorizontalPoint[2];

            deflection.VerticalPoint[1] = deflection.VerticalPoint[0];
            deflection.VerticalPoint[3] = deflection.VerticalPoint[2];

            return deflection;
        }

        /// <summary>
        /// Writes the low, med and high zone values of each stick into threshold slots 0–2 (left)
        /// and 3–5 (right). A missing stick, missing zone or empty value leaves the slot as it was.
        /// The descriptor loop in ReadBindingsFromFileInternal then writes range-checked, sorted
        /// values into these groups.
        /// </summary>
        private void GetStickZones(reWASDConfigXML_1_1.common currNode, ref ushort[] thresholds)
        {
            var currStick = GetStick(currNode, reWASDConfigXML_1_1.stickName.left, false);
            if (currStick != null)
            {
                var low = GetStickZone(currStick, reWASDConfigXML_1_1.zoneName.low, false);
                // The null-conditional covers a missing zone node; the value is converted only
                // when there is text.
                if (!String.IsNullOrEmpty(low?.value))
                    thresholds[0] = Convert.ToUInt16(low.value);

                var medium = GetStickZone(currStick, reWASDConfigXML_1_1.zoneName.med, false);
                if (!String.IsNullOrEmpty(medium?.value))
                    thresholds[1] = Convert.ToUInt16(medium.value);

                var high = GetStickZone(currStick, reWASDConfigXML_1_1.zoneName.high, false);
                if (!String.IsNullOrEmpty(high?.value))
                    thresholds[2] = Convert.ToUInt16(high.value);
            }

            currStick = GetStick(currNode, reWASDConfigXML_1_1.stickName.right, false);
            if (currStick != null)
            {
                var low = GetStickZone(currStick, reWASDConfigXML_1_1.zoneName.low, false);
                if (!String.IsNullOrEmpty(low?.value))
                    thresholds[3] = Convert.ToUInt16(low.value);

                var medium = GetStickZone(currStick, reWASDConfigXML_1_1.zoneName.med, false);
                if (!String.IsNullOrEmpty(medium?.value))
                    thresholds[4] = Convert.ToUInt16(medium.value);

                var high = GetStickZone(currStick, reWASDConfigXML_1_1.zoneName.high, false);
                if (!String.IsNullOrEmpty(high?.value))
                    thresholds[5] = Convert.ToUInt16(high.value);
            }
        }
        /// <summary>
        /// Trigger counterpart of GetStickZones: left trigger zones go to slots 6–8 and right
        /// trigger zones to 9–11, with the same skip-if-missing rule.
        /// </summary>
        private void GetTriggerZones(reWASDConfigXML_1_1.common currNode, ref ushort[] thresholds)
        {
            var currTrigger = GetTrigger(currNode, reWASDConfigXML_1_1.triggerName.left, false);
            if (currTrigger != null)
            {
                var low = GetTriggerZone(currTrigger, reWASDConfigXML_1_1.zoneName.low, false);
                if (!String.IsNullOrEmpty(low?.value))
                    thresholds[6] = Convert.ToUInt16(low.value);

                var medium = GetTriggerZone(currTrigger, reWASDConfigXML_1_1.zoneName.med, false);
                if (!String.IsNullOrEmpty(medium?.value))
                    thresholds[7] = Convert.ToUInt16(medium.value);

                var high = GetTriggerZone(currTrigger, reWASDConfigXML_1_1.zoneName.high, false);
                if (!String.IsNullOrEmpty(high?.value))
                    thresholds[8] = Convert.ToUInt16(high.value);
            }

            currTrigger = GetTrigger(currNode, reWASDConfigXML_1_1.triggerName.right, false);
            if (currTrigger != null)
            {
                var low = GetTriggerZone(currTrigger, reWASDConfigXML_1_1.zoneName.low, false);
                if (!String.IsNullOrEmpty(low?.value))
                    thresholds[9] = Convert.ToUInt16(low.value);

                var medium = GetTriggerZone(currTrigger, reWASDConfigXML_1_1.zoneName.med, false);
                if (!String.IsNullOrEmpty(medium?.value))
                    thresholds[10] = Convert.ToUInt16(medium.value);

                var high = GetTriggerZone(currTrigger, reWASDConfigXML_1_1.zoneName.high, false);
                if (!String.IsNullOrEmpty(high?.value))
                    thresholds[11] = Convert.ToUInt16(high.value);
            }
        }

        /// <summary>
        /// Find-or-create lookup by trigger name. With createIfNotExist false a missing trigger
        /// gives null and the model is left unchanged. Every call in this file passes false, so
        /// reading never adds nodes to the model.
        /// </summary>
        private reWASDConfigXML_1_1.trigger GetTrigger(reWASDConfigXML_1_1.common currNode, reWASDConfigXML_1_1.triggerName eTriggerName, bool createIfNotExist = true)
        {
            // The else belongs to the inner if: when the node is missing it is either appended or
            // the method returns null, and the Find below then returns the node that exists or was
            // just added.
            if (!currNode.trigger.Exists(x => x.name == eTriggerName))
                if (createIfNotExist)
                    currNode.trigger.Add(new reWASDConfigXML_1_1.trigger() { name = eTriggerName });
                else
                    return null;

            return currNode.trigger.Find(x => (x.name == eTriggerName));
        }
        /// <summary>
        /// Same find-or-create rule for a zone inside one trigger's zone list.
        /// </summary>
        private reWASDConfigXML_1_1.zone GetTriggerZone(reWASDConfigXML_1_1.trigger currTrigger, reWASDConfigXML_1_1.zoneName eZoneName, bool createIfNotExist = true)
        {
            if (!currTrigger.zones.Exists(x => x.name == eZoneName))
                if (createIfNotExist)
                    currTrigger.zones.Add(new reWASDConfigXML_1_1.zone() { name = eZoneName });
                else
                    return null;

            return currTrigger.zones.Find(x => (x.name == eZoneName));
        }
        /// <summary>
        /// Same find-or-create rule for a stick in the common node, matched by stick name.
        /// </summary>
        private reWASDConfigXML_1_1.stick GetStick(reWASDConfigXML_1_1.common currNode, reWASDConfigXML_1_1.stickName eStickName, bool createIfNotExist = true)
        {
            if (!currNode.stick.Exists(x => x.name == eStickName))
                if (createIfNotExist)
                    currNode.stick.Add(new reWASDConfigXML_1_1.stick() { name = eStickName });
                else
                    return null;

            return currNode.stick.Find(x => (x.name == eStickName));
        }
        /// <summary>
        /// Same rule for an axis entry under the stick's analog section, matched by axis name.
        /// </summary>
        private reWASDConfigXML_1_1.stickAxis GetStickAxis(reWASDConfigXML_1_1.stick currStick, reWASDConfigXML_1_1.axisName eAxisName, bool createIfNotExist = true)
        {
            if (!currStick.analog.axis.Exists(x => x.name == eAxisName))
                if (createIfNotExist)
                    currStick.analog.axis.Add(new reWASDConfigXML_1_1.stickAxis() { name = eAxisName });
                else
                    return null;

            return currStick.analog.axis.Find(x => (x.name == eAxisName));
        }
        /// <summary>
        /// Same rule for a stick zone, matched by zone name.
        /// </summary>
        private reWASDConfigXML_1_1.zone GetStickZone(reWASDConfigXML_1_1.stick currStick, reWASDConfigXML_1_1.zoneName eZoneName, bool createIfNotExist = true)
        {
            if (!currStick.zones.Exists(x => x.name == eZoneName))
                if (createIfNotExist)
                    currStick.zones.Add(new reWASDConfigXML_1_1.zone() { name = eZoneName });
                else
                    return null;

            return currStick.zones.Find(x => (x.name == eZoneName));
        }
        /// <summary>
        /// Same rule for a direction entry under the stick's analog section, matched by direction
        /// name.
        /// </summary>
        private reWASDConfigXML_1_1.direction GetStickDirection(reWASDConfigXML_1_1.stick currStick, reWASDConfigXML_1_1.directionName eDirectionName, bool createIfNotExist = true)
        {
            if (!currStick.analog.direction.Exists(x => x.name == eDirectionName))
                if (createIfNotExist)
                    currStick.analog.direction.Add(new reWASDConfigXML_1_1.direction() { name = eDirectionName });
                else
                    return null;

            return currStick.analog.direction.Find(x => (x.name == eDirectionName));
        }

        /// <summary>
        /// Turns each key name into the index of the scan-code table entry whose Description or
        /// AltDescription equals the name's string form. At most four keys are used; with fewer,
        /// the remaining bytes keep the value they had.
        /// </summary>
        private void ReadAnalogKeyBytes(ref byte[] keyBytes, List<reWASDConfigXML_1_1.mappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; i++)
            {
                // Keys after the fourth are skipped because keyBytes has four slots; a fifth key
                // would be out of range.
                if (i < 4)
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (item) => (item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString())));
            }
        }
        /// <summary>
        /// Same conversion for a trigger's analog mapping keys, which use their own key type.
        /// </summary>
        private void ReadTriggerAnalogKeyBytes(ref byte[] keyBytes, List<reWASDConfigXML_1_1.triggerAnalogMappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; i++)
            {
                if (i < 4)
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (item) => (item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString())));
            }
        }
        /// <summary>
        /// Same conversion for zone mapping keys, shared by stick and trigger zones.
        /// </summary>
        private void ReadZoneKeyBytes(ref byte[] keyBytes, List<reWASDConfigXML_1_1.zoneMappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; i++)
            {
                if (i < 4)
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (item) => (item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString())));
            }
        }
        /// <summary>
        /// Same conversion for button mapping keys, used for ordinary buttons, stick clicks and
        /// trigger button mappings.
        /// </summary>
        private void ReadButtonKeyBytes(ref byte[] keyBytes, List<reWASDConfigXML_1_1.mappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; i++)
            {
                if (i < 4)
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, (item) => (item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString())));
            }
        }

        /// <summary>
        /// Fills keyBytes and the description from one stick direction's mapping; if the stick or
        /// direction node is missing, both ref arguments stay as they were.
        /// </summary>
        private void ReadStickDirectionKeyBytes(ref byte[] keyBytes, reWASDConfigXML_1_1.common currNode, reWASDConfigXML_1_1.stickName eStickName, reWASDConfigXML_1_1.directionName eDirectionName, ref string mappingDescription)
        {
            var currStick = GetStick(currNode, eStickName, false);
            if (currStick != null)
            {
                var currDirection = GetStickDirection(currStick, eDirectionName, false);
                if (currDirection != null)
                {
                    ReadAnalogKeyBytes(ref keyBytes, currDirection.mapping.key);
                    mappingDescription = currDirection.mapping.description;
                }
            }
        }
        /// <summary>
        /// Same as ReadStickDirectionKeyBytes but for a stick zone (low, med or high).
        /// </summary>
        private void ReadStickZoneKeyBytes(ref byte[] keyBytes, reWASDConfigXML_1_1.common currNode, reWASDConfigXML_1_1.stickName eStickName, reWASDConfigXML_1_1.zoneName eZoneName, ref string mappingDescription)
        {
            var currStick = GetStick(currNode, eStickName, false);
            if (currStick != null)
            {
                var currZone = GetStickZone(currStick, eZoneName, false);
                if (currZone != null)
                {
                    ReadZoneKeyBytes(ref keyBytes, currZone.mapping.key);
                    mappingDescription = currZone.mapping.description;
                }
            }
        }
        /// <summary>
        /// Same as ReadStickZoneKeyBytes but for a trigger zone.
        /// </summary>
        private void ReadTriggerZoneKeyBytes(ref byte[] keyBytes, reWASDConfigXML_1_1.common currNode, reWASDConfigXML_1_1.triggerName eTriggerName, reWASDConfigXML_1_1.zoneName eZoneName, ref string mappingDescription)
        {
            var currTrigger = GetTrigger(currNode, eTriggerName, false);
            if (currTrigger != null)
            {
                var currZone = GetTriggerZone(currTrigger, eZoneName, false);
                if (currZone != null)
                {
                    ReadZoneKeyBytes(ref keyBytes, currZone.mapping.key);
                    mappingDescription = currZone.mapping.description;
                }
            }
        }

        /// <summary>
        /// Gives the button this control is hardware-remapped to. Without a hardware id, or when
        /// reading a shift layer, the current description is returned unchanged. "unmap" gives
        /// Unmapped, and any other id is read as a number and matched against each description's
        /// button value.
        /// </summary>
        private GamepadButtonDescription ReadButtonHardwareRemap(GamepadButtonDescription currDescr, reWASDConfigXML_1_1.button currButton, bool mainBinding = true)
        {
            var buttonDescription = currDescr;
            // A remap is read only when mainBinding is true, so hardware ids inside shift layers
            // are ignored.
            if (mainBinding && !String.IsNullOrEmpty(currButton.mapping.hardware.id))
                if (currButton.mapping.hardware.id == "unmap")
                    buttonDescription = GamepadButtonDescription.Unmapped;
                else
                    buttonDescription = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, (item) => ((UInt16)item.Button == Convert.ToUInt16(currButton.mapping.hardware.id)));

            return buttonDescription;
        }

        /// <summary>
        /// True when the remapped target differs from the control's own description, except for a
        /// paddle that XBUtils does not count as remapped.
        /// </summary>
        private bool IsHardwareRemap(GamepadButtonDescription curButtonDescription, GamepadButtonDescription remappedToButtonDescription)
        {
            if (!curButtonDescription.Equals(remappedToButtonDescription))
            {
                // For paddles the plain inequality is not enough; IsPaddleRemaped decides whether
                // this target counts as a real remap.
                if (XBEliteWPF.Utils.XBUtilModel.XBUtils.IsPaddle(curButtonDescription)
                    && !XBEliteWPF.Utils.XBUtilModel.XBUtils.IsPaddleRemaped(curButtonDescription, remappedToButtonDescription))
                    return false;

                return true;
            }
            return false;
        }


        /// <summary>
        /// Reads one layer (the main node or a shift node) into bindings. For every known gamepad
        /// button it collects up to four key bytes, a mapping description and a remap target, then
        /// replaces that button's binding. Returns true if any button has a key or a hardware
        /// remap. The shiftModificators argument is not read here.
        /// </summary>
        private bool ReadBaseGamepadBindingCollection(reWASDConfigXML_1_1.common currNode, BaseXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators, bool mainBinding = true)
        {
            bool found = false;
            bool isShiftCollection = bindings.IsShiftCollection;

            // Both stick groups are set to use the global mouse sensitivity before any button is
            // read, for the main layer and shift layers alike.
            bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
            bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
            // Visits every enum value, so every button with a description gets a new binding even
            // when the node has nothing for it; those end up with no key and no remap.
            foreach (GamepadButton button in Enum.GetValues(typeof(GamepadButton)))
            {
                if (button == GamepadButton.BTN_EMPTY)
                    continue;

                // Enum values without an entry in GAMEPAD_BUTTON_DESCRIPTIONS are skipped and
                // their bindings are left untouched.
                var curButtonDescription = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, (item) => (item.Button == button));
                if (curButtonDescription == null)
                    continue;

                string mappingDescription = "";
                // All zeros means no key; the first byte being nonzero is what marks the button as
                // mapped below.
                byte[] keyBytes = new byte[4];
                var remappedToButtonDescription = curButtonDescription;

                // Values 0x25–0x32, plus the two stick-click buttons, are read from stick nodes
                // (zones, directions, click) instead of from the button list.
                if ((UInt16)curButtonDescription.Button >= 0x25 && (UInt16)curButtonDescription.Button <= 0x32
                    || curButtonDescription.Button == GamepadButton.BUTTON_9
                    || curButtonDescription.Button == GamepadButton.BUTTON_10
                    )
                {
                    if (curButtonDescription.Button == GamepadButton.BUTTON_9)
                    {
                        // BUTTON_9 is read from the left stick's button node and BUTTON_10 from
                        // the right one; these are the only stick entries whose hardware remap is
                        // read.
                        var currStick = GetStick(currNode, reWASDConfigXML_1_1.stickName.left, false);
                        if (currStick != null)
                        {
                            ReadButtonKeyBytes(ref keyBytes, currStick.button.mapping.key);

                            remappedToButtonDescription = ReadButtonHardwareRemap(curButtonDescription, currStick.button, mainBinding);

                            // The null-conditional cannot matter here because the surrounding
                            // check already excludes a null stick.
                            mappingDescription = currStick?.button.mapping.description;
                        }
                    }
                    if (curButtonDescription.Button == GamepadButton.BUTTON_10)
                    {
                        var currStick = GetStick(currNode, reWASDConfigXML_1_1.stickName.right, false);
                        if (currStick != null)
                        {
                            ReadButtonKeyBytes(ref keyBytes, currStick.button.mapping.key);

                            remappedToButtonDescription = ReadButtonHardwareRemap(curButtonDescription, currStick.button, mainBinding);

                            mappingDescription = currStick?.button.mapping.description;
                        }
                    }
                    // Zone and direction buttons only set keys and description; their remap target
                    // stays the button itself.
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LOW)
                        ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.left, reWASDConfigXML_1_1.zoneName.low, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_MED)
                        ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.left, reWASDConfigXML_1_1.zoneName.med, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH)
                        ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.left, reWASDConfigXML_1_1.zoneName.high, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW)
                        ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.right, reWASDConfigXML_1_1.zoneName.low, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_MED)
                        ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.right, reWASDConfigXML_1_1.zoneName.med, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH)
                        ReadStickZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.right, reWASDConfigXML_1_1.zoneName.high, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_UP)
                        ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.left, reWASDConfigXML_1_1.directionName.up, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                        ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.left, reWASDConfigXML_1_1.directionName.down, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT)
                        ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.left, reWASDConfigXML_1_1.directionName.left, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
                        ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.left, reWASDConfigXML_1_1.directionName.right, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_UP)
                        ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.right, reWASDConfigXML_1_1.directionName.up, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                        ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.right, reWASDConfigXML_1_1.directionName.down, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT)
                        ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.right, reWASDConfigXML_1_1.directionName.left, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                        ReadStickDirectionKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.stickName.right, reWASDConfigXML_1_1.directionName.right, ref mappingDescription);
                }
                else if ((UInt16)curButtonDescription.Button >= 0x33 && (UInt16)curButtonDescription.Button <= 0x3A)
                {
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER)
                    {
                        var currTrigger = GetTrigger(currNode, reWASDConfigXML_1_1.triggerName.left, false);
                        if (currTrigger != null)
                        {

                            // An analog mapping with at least one key takes precedence; otherwise
                            // the trigger's button mapping keys and description are used.
                            if (currTrigger.analog.mapping.key.Count > 0)
                            {
                                ReadTriggerAnalogKeyBytes(ref keyBytes, currTrigger.analog.mapping.key);
                                mappingDescription = currTrigger.analog.mapping.description;
                            }
                            else
                            {
                                ReadButtonKeyBytes(ref keyBytes, currTrigger.button.mapping.key);
                                mappingDescription = currTrigger.button.mapping.description;
                            }

                            // The hardware remap always comes from the trigger's button node,
                            // whichever key list was used above.
                            remappedToButtonDescription = ReadButtonHardwareRemap(curButtonDescription, currTrigger.button, mainBinding);
                        }
                    }
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                    {
                        var currTrigger = GetTrigger(currNode, reWASDConfigXML_1_1.triggerName.right, false);
                        if (currTrigger != null)
                        {
                            if (currTrigger.analog.mapping.key.Count > 0)
                            {
                                ReadTriggerAnalogKeyBytes(ref keyBytes, currTrigger.analog.mapping.key);
                                mappingDescription = currTrigger.analog.mapping.description;
                            }
                            else
                            {
                                ReadButtonKeyBytes(ref keyBytes, currTrigger.button.mapping.key);
                                mappingDescription = currTrigger.button.mapping.description;
                            }

                            remappedToButtonDescription = ReadButtonHardwareRemap(curButtonDescription, currTrigger.button, mainBinding);
                        }
                    }
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_LOW)
                        ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.triggerName.left, reWASDConfigXML_1_1.zoneName.low, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_MED)
                        ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.triggerName.left, reWASDConfigXML_1_1.zoneName.med, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_HIGH)
                        ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.triggerName.left, reWASDConfigXML_1_1.zoneName.high, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_LOW)
                        ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.triggerName.right, reWASDConfigXML_1_1.zoneName.low, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_MED)
                        ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.triggerName.right, reWASDConfigXML_1_1.zoneName.med, ref mappingDescription);
                    if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
                        ReadTriggerZoneKeyBytes(ref keyBytes, currNode, reWASDConfigXML_1_1.triggerName.right, reWASDConfigXML_1_1.zoneName.high, ref mappingDescription);
                }
                else if (currNode.button.Exists(x => x.id == ((UInt16)curButtonDescription.Button).ToString()))
                {
                    var currButton = currNode.button.Find(x => x.id == ((UInt16)curButtonDescription.Button).ToString());
                    ReadButtonKeyBytes(ref keyBytes, currButton.mapping.key);

                    remappedToButtonDescription = ReadButtonHardwareRemap(curButtonDescription, currButton, mainBinding);

                    mappingDescription = currButton.mapping.description;
                }
                // found is set by a key on the first byte or by a real hardware remap; keys
                // present only in bytes 1–3 do not set it.
                if (keyBytes[0] != 0 || IsHardwareRemap(curButtonDescription, remappedToButtonDescription))
                    found = true;

                // Collapses the key bytes into one mapped key. Bytes 240–247 are passed over when
                // another key follows, a second key outside that range forces 0, and 0 means a
                // macro is built instead. Examples: [30,0,0,0] gives 30; [240,30,0,0] gives 30;
                // [30,240,0,0] gives 30; [30,31,0,0] gives 0; [240,241,0,0] stays 240.
                byte mapKeyScanCode = keyBytes[0];
                for (int i = 1; i < 4; i++)
                {
                    if (keyBytes[i] != 0)
                        if (!(keyBytes[i] >= 240 && keyBytes[i] <= 247))
                            if (mapKeyScanCode >= 240 && mapKeyScanCode <= 247)
                                mapKeyScanCode = keyBytes[i];
                            else
                            {
                                mapKeyScanCode = 0;
                                break;
                            }
                }
                // A sequence is built whenever the mapped key is outside 240–247. It only gets
                // entries when the mapped key is 0, so a single ordinary key or an all-zero button
                // gets an empty sequence.
                MacroBinding.MacroSequence macroSequence = null;
                if (!(mapKeyScanCode >= 240 && mapKeyScanCode <= 247))
                {
                    macroSequence = new MacroBinding.MacroSequence(button, reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease, ActivatorType.Single)
                    {
                        KeyDelaySilentChange = 10
                    };
                    for (int i = 0; i < 4; i++)
                    {
                        // Each nonzero key outside 240–247 becomes a key-down step in slot order;
                        // for [240,30,31,0] the sequence is 30 down then 31 down, and 240 is left
                        // out.
                        if (keyBytes[i] != 0 && mapKeyScanCode == 0)
                        {
                            if (!(keyBytes[i] >= 240 && keyBytes[i] <= 247))
                            {
                                macroSequence.Add(new MacroBinding.MacroKeyBinding(keyBytes[i], MacroKeyType.Down));
                                if (i > 0)
                                    macroSequence.MacroSequenceType = reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease;
                            }

                        }
                    }
                }

                // The binding is replaced, not merged, so whatever this button had before the read
                // is discarded; the Single activator gets the sequence, the mapped key looked up
                // by table index, and the description.
                bindings[button] = new XBBinding(bindings, curButtonDescription, remappedToButtonDescription);
                bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single]
                = new ActivatorXB.ActivatorXBBinding(curButtonDescription.Button, ActivatorType.Single
                    , macroSequence, KeyScanCodeV2.GetKeyScanCodeByIndex(mapKeyScanCode), mappingDescription);
            }

            return found;
        }



        /// <summary>
        /// Fills bindings from the loaded model in a fixed order: defaults and global settings,
        /// thresholds, the main layer, axis inversions, shift layers, carrying main stick settings
        /// into shift layers, and finally thresholds. Exceptions from number conversion or a
        /// too-long zone list are not caught here. Because bindings is changed as it goes, a
        /// failure leaves it partly filled.
        /// </summary>
        private bool ReadBindingsFromFileInternal(reWASDConfigXML_1_1.rewasd rewasdXml, MainXBBindingCollection bindings)
        {
            bool found = false;
            // Shift slots for this read only; the shift section writes the trigger button of slots
            // 1–4.
            var shiftModificators = CreateDefaultShiftModificatorsCollection();
            // Same 18-slot layout as in the constructor; every slot starts from the array helper's
            // initial value until the zone code fills it.
            ushort[] newThresholdLimits = GeneratorUtils.CreateInitializedArray<ushort>(18);

            // Sensitivities are set before anything is read from the file; this method never
            // changes them afterwards.
            bindings.LeftStickDirectionalGroup.XSensitivity = 0x3505;
            bindings.LeftStickDirectionalGroup.YSensitivity = 0x3505;

            bindings.RightStickDirectionalGroup.XSensitivity = 0x3505;
            bindings.RightStickDirectionalGroup.YSensitivity = 0x3505;

            // The stick nodes looked up here are reused for axis inversion further down; a missing
            // stick keeps the group's existing deflection.
            var leftStick = GetStick(rewasdXml.common, reWASDConfigXML_1_1.stickName.left, false);
            var rightStick = GetStick(rewasdXml.common, reWASDConfigXML_1_1.stickName.right, false);
            if (leftStick != null)
            {
                bindings.LeftStickDirectionalGroup.Sensitivity = new XBEliteWPF.Utils.Wrappers.JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(GetStickDeflection(leftStick));
            }
            if (rightStick != null)
            {
                bindings.RightStickDirectionalGroup.Sensitivity = new XBEliteWPF.Utils.Wrappers.JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(GetStickDeflection(rightStick));
            }

            // Defaults applied first so that an absent, empty or out-of-range setting still leaves
            // a known value.
            bindings.MouseSensitivity = 4;
            bindings.MouseDeflection = 8;
            bindings.MouseAcceleration = 8;
            bindings.WheelDeflection = 13;

            // Only values from 1 to 16 are accepted; for example "0" or "20" leaves the default 4.
            // Negative or non-numeric text makes Convert.ToUInt16 throw.
            if (!String.IsNullOrEmpty(rewasdXml.config.mouse_sensitivity?.value))
            {
                ushort value = Convert.ToUInt16(rewasdXml.config.mouse_sensitivity.value);
                if (value > 0 && value <= 16)
                    bindings.MouseSensitivity = value;
            }
            if (!String.IsNullOrEmpty(rewasdXml.config.mouse_deflection?.value))
            {
                ushort value = Convert.ToUInt16(rewasdXml.config.mouse_deflection.value);
                if (value > 0 && value <= 16)
                    bindings.MouseDeflection = value;
            }
            if (!String.IsNullOrEmpty(rewasdXml.config.wheel_deflection?.value))
            {
                ushort value = Convert.ToUInt16(rewasdXml.config.wheel_deflection.value);
                if (value > 0 && value <= 16)
                    bindings.WheelDeflection = value;
            }
            if (!String.IsNullOrEmpty(rewasdXml.config.mouse_acceleration?.value))
            {
                ushort value = Convert.ToUInt16(rewasdXml.config.mouse_acceleration.value);
                if (value > 0 && value <= 16)
                    bindings.MouseAcceleration = value;
            }

            // The list is cleared even when the file has no process names, so names from an
            // earlier read never remain.
            if (bindings.ProcessNames == null)
                bindings.ProcessNames = new List<string>();
            bindings.ProcessNames.Clear();
            if (!String.IsNullOrEmpty(rewasdXml.config.process_name?.Value))
            {
                string processNames = rewasdXml.config.process_name.Value;
                int semicolonPos;
                int startPos = 0;
                // Splits on semicolons and trims each piece. For "a.exe; b.exe" the first pass
                // adds "a.exe", the second finds no semicolon and adds "b.exe". A trailing
                // semicolon adds nothing more, and two semicolons in a row add an empty string.
                do
                {
                    semicolonPos = processNames.IndexOf(';', startPos);
                    if (semicolonPos >= 0)
                    {
                        bindings.ProcessNames?.Add(processNames.Substring(startPos, semicolonPos - startPos).Trim());
                        startPos = semicolonPos + 1;
                    }
                    else if (startPos < processNames.Length)
                    {
                        bindings.ProcessNames?.Add(processNames.Substring(startPos, processNames.Length - startPos).Trim());
                    }
                } while (semicolonPos > 0);
            }
            if (!String.IsNullOrEmpty(rewasdXml.config.comment?.Value))
            {
                bindings.Comment = rewasdXml.config.comment.Value;
            }
            // App name comes from app_name; otherwise from a comment starting with "Custom
            // configuration to play ", with the prefix removed (so "...play Racer" gives "Racer");
            // otherwise "Game".
            if (!String.IsNullOrEmpty(rewasdXml.config.app_name?.Value))
            {
                bindings.AppName = rewasdXml.config.app_name.Value;
            }
            else if (!String.IsNullOrEmpty(bindings.Comment) && bindings.Comment.StartsWith("Custom configuration to play "))
            {
                var comment = bindings.Comment;
                bindings.AppName = comment.Remove(0, "Custom configuration to play ".Length);
            }
            else
            {
                bindings.AppName = "Game";
            }

            // Author is set only when present, so an earlier value stays when the file has none.
            if (!String.IsNullOrEmpty(rewasdXml.config.author?.Value))
            {
                bindings.Author = rewasdXml.config.author.Value;
            }

            // These calls copy raw zone values into the array before the validation loop below
            // writes each group again.
            GetStickZones(rewasdXml.common, ref newThresholdLimits);
            GetTriggerZones(rewasdXml.common, ref newThresholdLimits);

            // For each group, collects three values (low, med, high), each accepted only if above
            // 0 and within the group's MaxValue, otherwise replaced by that slot's default; then
            // sorts them and writes them from the group's Offset.
            for (var descrIndex = 0; descrIndex < this.THRESHOLD_DESCRIPTIONS.Length; descrIndex++)
            {
                var zoneIndex = 0;
                List<UInt16> values = new List<ushort>(3);
                // Matches on the descriptor's key string, so a new descriptor entry needs a
                // matching case here and in the fallback switch.
                switch (this.THRESHOLD_DESCRIPTIONS[descrIndex].Description)
                {
                    case "LeftStickZones":
                        leftStick = GetStick(rewasdXml.common, reWASDConfigXML_1_1.stickName.left, false);
                        if (leftStick == null)
                            break;
                        var low = GetStickZone(leftStick, reWASDConfigXML_1_1.zoneName.low, false);
                        // An empty or missing value and an out-of-range value both give the
                        // default; for example "40000" on a stick exceeds 32768, so low becomes
                        // 7849.
                        if (!String.IsNullOrEmpty(low?.value))
                        {
                            UInt16 value = Convert.ToUInt16(low.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(7849);
                        }
                        else
                        {
                            values.Add(7849);
                        }
                        var medium = GetStickZone(leftStick, reWASDConfigXML_1_1.zoneName.med, false);
                        if (!String.IsNullOrEmpty(medium?.value))
                        {
                            UInt16 value = Convert.ToUInt16(medium.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(16155);
                        }
                        else
                        {
                            values.Add(16155);
                        }
                        var high = GetStickZone(leftStick, reWASDConfigXML_1_1.zoneName.high, false);
                        if (!String.IsNullOrEmpty(high?.value))
                        {
                            UInt16 value = Convert.ToUInt16(high.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(24461);
                        }
                        else
                        {
                            values.Add(24461);
                        }
                        break;

                    case "RightStickZones":
                        rightStick = GetStick(rewasdXml.common, reWASDConfigXML_1_1.stickName.right, false);
                        if (rightStick == null)
                            break;
                        // low, medium and high were declared in the first case; later cases reuse
                        // those variables because all cases share one switch scope.
                        low = GetStickZone(rightStick, reWASDConfigXML_1_1.zoneName.low, false);
                        if (!String.IsNullOrEmpty(low?.value))
                        {
                            UInt16 value = Convert.ToUInt16(low.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(8689);
                        }
                        else
                        {
                            values.Add(8689);
                        }
                        medium = GetStickZone(rightStick, reWASDConfigXML_1_1.zoneName.med, false);
                        if (!String.IsNullOrEmpty(medium?.value))
                        {
                            UInt16 value = Convert.ToUInt16(medium.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(16715);
                        }
                        else
                        {
                            values.Add(16715);
                        }
                        high = GetStickZone(rightStick, reWASDConfigXML_1_1.zoneName.high, false);
                        if (!String.IsNullOrEmpty(high?.value))
                        {
                            UInt16 value = Convert.ToUInt16(high.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(24741);
                        }
                        else
                        {
                            values.Add(24741);
                        }
                        break;

                    case "LeftTriggerZones":
                        var leftTrigger = GetTrigger(rewasdXml.common, reWASDConfigXML_1_1.triggerName.left, false);
                        if (leftTrigger == null)
                            break;
                        // Trigger values are limited to 1023; for example "2000" for low is
                        // replaced by 30.
                        low = GetTriggerZone(leftTrigger, reWASDConfigXML_1_1.zoneName.low, false);
                        if (!String.IsNullOrEmpty(low?.value))
                        {
                            UInt16 value = Convert.ToUInt16(low.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(30);
                        }
                        else
                        {
                            values.Add(30);
                        }
                        medium = GetTriggerZone(leftTrigger, reWASDConfigXML_1_1.zoneName.med, false);
                        if (!String.IsNullOrEmpty(medium?.value))
                        {
                            UInt16 value = Convert.ToUInt16(medium.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(361);
                        }
                        else
                        {
                            values.Add(361);
                        }
                        high = GetTriggerZone(leftTrigger, reWASDConfigXML_1_1.zoneName.high, false);
                        if (!String.IsNullOrEmpty(high?.value))
                        {
                            UInt16 value = Convert.ToUInt16(high.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(692);
                        }
                        else
                        {
                            values.Add(692);
                        }
                        break;

                    case "RightTriggerZones":
                        var rightTrigger = GetTrigger(rewasdXml.common, reWASDConfigXML_1_1.triggerName.right, false);
                        if (rightTrigger == null)
                            break;
                        low = GetTriggerZone(rightTrigger, reWASDConfigXML_1_1.zoneName.low, false);
                        if (!String.IsNullOrEmpty(low?.value))
                        {
                            UInt16 value = Convert.ToUInt16(low.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(30);
                        }
                        else
                        {
                            values.Add(30);
                        }
                        medium = GetTriggerZone(rightTrigger, reWASDConfigXML_1_1.zoneName.med, false);
                        if (!String.IsNullOrEmpty(medium?.value))
                        {
                            UInt16 value = Convert.ToUInt16(medium.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(361);
                        }
                        else
                        {
                            values.Add(361);
                        }
                        high = GetTriggerZone(rightTrigger, reWASDConfigXML_1_1.zoneName.high, false);
                        if (!String.IsNullOrEmpty(high?.value))
                        {
                            UInt16 value = Convert.ToUInt16(high.value);
                            if (value > 0 && value <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                                values.Add(value);
                            else
                                values.Add(692);
                        }
                        else
                        {
                            values.Add(692);
                        }
                        break;
                }
                // A missing stick or trigger node breaks out with an empty list, so the full
                // default triple is used for that group.
                if (values.Count == 0)
                {
                    switch (this.THRESHOLD_DESCRIPTIONS[descrIndex].Description)
                    {
                        case "LeftStickZones":
                            values.Add(7849);
                            values.Add(16155);
                            values.Add(24461);
                            break;

                        case "RightStickZones":
                            values.Add(8689);
                            values.Add(16715);
                            values.Add(24741);
                            break;

                        case "LeftTriggerZones":
                            values.Add(30);
                            values.Add(361);
                            values.Add(692);
                            break;

                        case "RightTriggerZones":
                            values.Add(30);
                            values.Add(361);
                            values.Add(692);
                            break;
                    }
                }
                // Each branch adds exactly three values, so a group never gets more than its three
                // slots.
                if (values.Count > 3)
                {
                    throw new Exception($"Too many zone limits specified for key {this.THRESHOLD_DESCRIPTIONS[descrIndex].Description}");
                }
                // Sorting orders the slots by value and not by name: low 20000, med 10000, high
                // 24461 are written as 10000, 20000, 24461.
                values.Sort();
                foreach (var value in values)
                {
                    newThresholdLimits[this.THRESHOLD_DESCRIPTIONS[descrIndex].Offset + zoneIndex++] = value;
                }
                // Fills any slot left over when fewer than three values were written by repeating
                // the previous slot, if that one is within the group's MaxValue.
                for (; zoneIndex < 3; )
                {
                    if (newThresholdLimits[this.THRESHOLD_DESCRIPTIONS[descrIndex].Offset + zoneIndex - 1] <= this.THRESHOLD_DESCRIPTIONS[descrIndex].MaxValue)
                        newThresholdLimits[this.THRESHOLD_DESCRIPTIONS[descrIndex].Offset + zoneIndex] = newThresholdLimits[this.THRESHOLD_DESCRIPTIONS[descrIndex].Offset + zoneIndex - 1];
                    zoneIndex++;
                }
            }


            // Y thresholds repeat the X thresholds, so both axes of a stick share one set of
            // zones.
            newThresholdLimits[12] = newThresholdLimits[0]; newThresholdLimits[13] = newThresholdLimits[1]; newThresholdLimits[14] = newThresholdLimits[2];
            newThresholdLimits[15] = newThresholdLimits[3]; newThresholdLimits[16] = newThresholdLimits[4]; newThresholdLimits[17] = newThresholdLimits[5];


            // ParseMainGamepadBindings
            if (ReadBaseGamepadBindingCollection(rewasdXml.common, bindings, shiftModificators))
            {
                // Only the main layer is read with mainBinding true, so hardware remaps in the
                // file take effect on this layer.
                found = true;
            }

            // An axis whose hardware id is the inverted form swaps the opposite directions' remap
            // targets; for example an inverted left Y maps Up to LeftStickDown and Down to
            // LeftStickUp. This runs after the main layer is read, so it changes the bindings just
            // created.
            if (leftStick != null)
            {
                var stickAxis = GetStickAxis(leftStick, reWASDConfigXML_1_1.axisName.y, false);
                if (stickAxis != null)
                    if (stickAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_left_invert_y))
                    {
                        bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
                        bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
                    }
                stickAxis = GetStickAxis(leftStick, reWASDConfigXML_1_1.axisName.x, false);
                if (stickAxis != null)
                    if (stickAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_left_invert_x))
                    {
                        bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
                        bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
                    }
            }

            if (rightStick != null)
            {
                var stickAxis = GetStickAxis(rightStick, reWASDConfigXML_1_1.axisName.y, false);
                if (stickAxis != null)
                    if (stickAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_right_invert_y))
                    {
                        bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
                        bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
                    }
                stickAxis = GetStickAxis(rightStick, reWASDConfigXML_1_1.axisName.x, false);
                if (stickAxis != null)
                    if (stickAxis.mapping.hardware.id == this.GetStickAxisMappingHardwareIdString(reWASDConfigXML_1_1.stickAxisMappingHardwareIdList.stick_right_invert_x))
                    {
                        bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
                        bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
                    }
            }

            // Shift nodes are numbered by their position in the file starting at 1; only the first
            // four are read and any later ones are skipped.
            if (rewasdXml.shifts.Count > 0)
            {
                int shiftNum = 1;

                foreach (var currShift in rewasdXml.shifts)
                {
                    if (shiftNum < 5)
                    {
                        if (!String.IsNullOrEmpty(currShift.button_id))
                        {
                            // The shift button is matched by numeric id like ordinary buttons; a
                            // button that cannot act as a shift modifier is replaced by
                            // NotSelected.
                            var button = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, (item) => ((UInt16)item.Button == Convert.ToUInt16(currShift.button_id)));
                            if (!button.Button.IsShiftModifierable())
                            {
                                button = GamepadButtonDescription.NotSelected;
                            }
                            shiftModificators[shiftNum].GamepadButton = button.Button;

                            // Any main-layer binding on the shift button loses its mapped key, so
                            // pressing it only switches layers.
                            foreach (var binding in bindings.ButtonMappings)
                            {
                                if (binding.GamepadButton.Equals(button.Button))
                                {
                                    binding.SingleActivator.MappedKey = KeyScanCodeV2.NoMap;
                                }
                            }
                        }

                        // A shift node is read only if bindings already has a collection for that
                        // shift number; it is read with mainBinding false, so its own hardware
                        // remaps are ignored.
                        if ((bindings.IsExistShiftXBBindingCollections(shiftNum))
                            && this.ReadBaseGamepadBindingCollection(currShift, bindings.GetShiftXBBindingCollections(shiftNum), shiftModificators, false))
                        {
                            found = true;
                        }
                    }
                    shiftNum++;
                }
            }

            // For each shift layer, the main layer's stick swap and inversion are carried over to
            // sticks the shift layer leaves at their default remap, both directions and click.
            foreach (var curCol in bindings.ShiftXBBindingCollections)
            {
                bool isStickLeftDefaultRemaped = XBUtils.IsStickDirectionDefaultHwRemap(curCol.LeftStickDirectionalGroup, Stick.Left);
                bool isStickRightDefaultRemaped = XBUtils.IsStickDirectionDefaultHwRemap(curCol.RightStickDirectionalGroup, Stick.Right);

                var buttonClickLeft = curCol[GamepadButton.BUTTON_9].RemapedTo.Equals(GamepadButtonDescription.LeftStickClick);
                var buttonClickRight = curCol[GamepadButton.BUTTON_10].RemapedTo.Equals(GamepadButtonDescription.RightStickClick);


                // A stick counts only when its directions are at the default hardware remap and
                // its click button still maps to its own click.
                var isStickLeft = isStickLeftDefaultRemaped && buttonClickLeft;
                var isStickRight = isStickRightDefaultRemaped && buttonClickRight;
                // if stick has buttons to stick_buttons remap
                if (isStickLeft)
                {
                    // When the main stick is swapped or inverted, the shift layer first copies the
                    // inherited values from the main stick.
                    if (bindings.IsLeftStickSwapped
                        || bindings.IsLeftStickXInverted
                        || bindings.IsLeftStickYInverted
                        )
                    {
                        curCol.CopyInheritedValuesFromMainLeftStick();
                    }
                }
                if (isStickRight)
                {
                    if (bindings.IsRightStickSwapped
                        || bindings.IsRightStickXInverted
                        || bindings.IsRightStickYInverted
                        )
                    {
                        curCol.CopyInheritedValuesFromMainRightStick();
                    }
                }

                if (bindings.IsLeftStickSwapped || bindings.IsRightStickSwapped)
                {
                    var currDirectionGroup = curCol.LeftStickDirectionalGroup;
                    var rightDirectionGroup = curCol.RightStickDirectionalGroup;

                    // The left stick's targets are saved before the left group is overwritten, so
                    // the right group can take the original left values afterwards.
                    var leftLeftDirection = currDirectionGroup.LeftDirectionValue.RemapedTo;
                    var upLeftDirection = currDirectionGroup.UpDirectionValue.RemapedTo;
                    var rightLeftDirection = currDirectionGroup.RightDirectionValue.RemapedTo;
                    var downLeftDirection = currDirectionGroup.DownDirectionValue.RemapedTo;
                    var leftStickClick = curCol[GamepadButton.BUTTON_9].RemapedTo;
                    if (bindings.IsLeftStickSwapped && isStickLeft)
                    {
                        // Both sticks at default: the left group takes the right group's current
                        // targets and the left click takes the right click's target, then the
                        // right side takes the saved left values below.
                        if (isStickRight)
                        {
                            currDirectionGroup.LeftDirectionValue.RemapedTo = rightDirectionGroup.LeftDirectionValue.RemapedTo;
                            currDirectionGroup.UpDirectionValue.RemapedTo = rightDirectionGroup.UpDirectionValue.RemapedTo;
                            currDirectionGroup.RightDirectionValue.RemapedTo = rightDirectionGroup.RightDirectionValue.RemapedTo;
                            currDirectionGroup.DownDirectionValue.RemapedTo = rightDirectionGroup.DownDirectionValue.RemapedTo;
                            curCol[GamepadButton.BUTTON_9].RemapedTo = curCol[GamepadButton.BUTTON_10].RemapedTo;
                        }
                        else
                        {
                            // Only the left stick at default: its directions and click point
                            // straight at the right stick's descriptions.
                            currDirectionGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
                            currDirectionGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
                            currDirectionGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
                            currDirectionGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
                            curCol[GamepadButton.BUTTON_9].RemapedTo = GamepadButtonDescription.RightStickClick;
                        }
                    }

                    if (bindings.IsRightStickSwapped && isStickRight)
                    {
                        if (isStickLeft)
                        {
                            rightDirectionGroup.LeftDirectionValue.RemapedTo = leftLeftDirection;
                            rightDirectionGroup.UpDirectionValue.RemapedTo = upLeftDirection;
                            rightDirectionGroup.RightDirectionValue.RemapedTo = rightLeftDirection;
                            rightDirectionGroup.DownDirectionValue.RemapedTo = downLeftDirection;
                            curCol[GamepadButton.BUTTON_10].RemapedTo = leftStickClick;
                        }
                        else
                        {
                            // Only the right stick at default: its directions and click point
                            // straight at the left stick's descriptions.
                            rightDirectionGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
                            rightDirectionGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
                            rightDirectionGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
                            rightDirectionGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
                            curCol[GamepadButton.BUTTON_10].RemapedTo = GamepadButtonDescription.LeftStickClick;
                        }
                    }
                }

                // Inversion is applied after any swap, so the directions are inverted in their
                // swapped positions.
                if (isStickLeft)
                {
                    if (bindings.IsLeftStickXInverted
                        || bindings.IsLeftStickYInverted
                        )
                    {
                        if (bindings.IsLeftStickXInverted)
                        {
                            curCol.LeftStickDirectionalGroup.InvertStickX(false, true);
                        }
                        if (bindings.IsLeftStickYInverted)
                        {
                            curCol.LeftStickDirectionalGroup.InvertStickY(false, true);
                        }
                    }
                }
                if (isStickRight)
                {
                    if (bindings.IsRightStickXInverted
                        || bindings.IsRightStickYInverted
                        )
                    {
                        if (bindings.IsRightStickXInverted)
                        {
                            curCol.RightStickDirectionalGroup.InvertStickX(false, true);
                        }
                        if (bindings.IsRightStickYInverted)
                        {
                            curCol.RightStickDirectionalGroup.InvertStickY(false, true);
                        }
                    }
                }
            }

            // Converts the threshold array in place before its values are copied out; the stick
            // assignments below read the converted array.
            XBUtils.ConvertTriggerThresholdsToNewRange(ref newThresholdLimits);
            // Slots 0–2 and 12–14 feed the left stick's X and Y zones, 3–5 and 15–17 the right
            // stick's.
            bindings.LeftStickDirectionalGroup.XLow = newThresholdLimits[0];
            bindings.LeftStickDirectionalGroup.XMed = newThresholdLimits[1];
            bindings.LeftStickDirectionalGroup.XHigh = newThresholdLimits[2];
            bindings.LeftStickDirectionalGroup.YLow = newThresholdLimits[12];
            bindings.LeftStickDirectionalGroup.YMed = newThresholdLimits[13];
            bindings.LeftStickDirectionalGroup.YHigh = newThresholdLimits[14];

            bindings.RightStickDirectionalGroup.XLow = newThresholdLimits[3];
            bindings.RightStickDirectionalGroup.XMed = newThresholdLimits[4];
            bindings.RightStickDirectionalGroup.XHigh = newThresholdLimits[5];
            bindings.RightStickDirectionalGroup.YLow = newThresholdLimits[15];
            bindings.RightStickDirectionalGroup.YMed = newThresholdLimits[16];
            bindings.RightStickDirectionalGroup.YHigh = newThresholdLimits[17];
            // Only each trigger's Low value is applied, from slots 6 and 9; the med and high slots
            // are not copied to the triggers here.
            bindings.LeftTrigger.Low = newThresholdLimits[6];
            bindings.RightTrigger.Low = newThresholdLimits[9];

            return found;
        }


        /// <summary>
        /// Load or conversion errors are not caught here and reach the caller, unlike
        /// ReadBindingsFromXmlContent.
        /// </summary>
        public bool ReadBindingsFromFile(string fileName, MainXBBindingCollection bindings)
        {
            var rewasdXml = reWASDConfigXML_1_1.rewasd.LoadFromFile(fileName);
            return this.ReadBindingsFromFileInternal(rewasdXml, bindings);
        }

        /// <summary>
        /// Deserializes XML text and reads it. Any exception is traced, handed back through
        /// exception, and gives false. A failure after reading has started can leave bindings
        /// partly filled.
        /// </summary>
        public bool ReadBindingsFromXmlContent(string xmlContent, MainXBBindingCollection bindings, out Exception exception)
        {
            exception = null;
            try
            {
                var rewasdXml = reWASDConfigXML_1_1.rewasd.Deserialize(xmlContent);
                return this.ReadBindingsFromFileInternal(rewasdXml, bindings);
            }
            catch (Exception ex)
            {
                exception = ex;

                // Only the message is traced; the full exception object goes to the caller through
                // the out parameter.
                Tracer.TraceWrite("reWASDconfigWrapper_1_1: ReadBindingsFromXmlContent: Exception: " + ex.Message, false);
            }

            return false;
        }

        #region Methods


        /// <summary>
        /// Loads the file into an XmlDocument and returns the text of the first element with the
        /// given tag name, searching the whole document. A missing element or any load or parse
        /// error gives false with value left empty. It does not use the 1.1 model.
        /// </summary>
        public bool GetNodeValue(string fileName, string nodeName, out string value)
        {
            value = "";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(fileName);
                // Tag names are matched exactly and case-sensitively, and only the first match in
                // document order is used.
                var nodeValues = xmlDoc.GetElementsByTagName(nodeName);
                if (nodeValues.Count > 0)
                {
                    value = nodeValues[0].InnerText;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }


        #endregion Methods
    }
}
