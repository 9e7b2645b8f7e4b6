/*
 * Converts a version 2.1 reWASD XML config to and from the program's binding model. It maps
 * activator and macro modes between enums and the XML mode strings, and it clamps repeat, interval
 * and key-delay numbers read from XML. It checks 18-element zone threshold arrays against default
 * values and copies one half into the other when the second half is empty. It also builds
 * four-point stick deflection curves from numbered XML points. The XML root object is created in
 * the constructor, and the other members are private helpers that read their arguments or return
 * new objects.
 */
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using System;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;

namespace reWASDCommon.Infrastructure.XML {
    public partial class reWASDconfigWrapper_2_1 {
        /// <summary>
        /// Root of the 2.1 XML document; the constructor creates it with version 2.1 and sets the
        /// mouse and wheel defaults as strings.
        /// </summary>
        private reWASDConfigXML_2_1.rewasd _reWASDconfig;

        /// <summary>
        /// Builds five shift entries, keys 0 through 4 inclusive, and passes each new entry the
        /// dictionary it is being added to.
        /// </summary>
        private ShiftModificatorDictionary CreateDefaultShiftModificatorsCollection() {
            ShiftModificatorDictionary addedModificatorDictionary = new ShiftModificatorDictionary();
            for (int modificatorId = 0;
                modificatorId <= 4;
                modificatorId++) {
                addedModificatorDictionary.Add(modificatorId,
                    new ShiftModificator(addedModificatorDictionary, modificatorId));
            }

            return addedModificatorDictionary;
        }
        
        /// <summary>
        /// The first argument of each entry (0, 3, 6, 9) lines up with the index where that group's
        /// three values start in the threshold arrays below. Sticks use 32768 as the second
        /// argument and triggers use 1023.
        /// </summary>
        private XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION[] THRESHOLD_DESCRIPTIONS = {
            new XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION(0, 32768, "LeftStickZones"),
            new XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION(3, 32768, "RightStickZones"),
            new XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION(6, 1023, "LeftTriggerZones"),
            new XBEliteWPF.Infrastructure.THRESHOLD_DESCRIPTION(9, 1023, "RightTriggerZones")
        };

        public reWASDconfigWrapper_2_1() {
            // Holds the default thresholds in groups of three: 0–2 left stick, 3–5 right stick,
            // 6–8 left trigger, 9–11 right trigger, then 12–14 and 15–17 as second sets for the
            // left and right sticks. These are the same numbers the Is…ZonesChanged methods
            // compare against.
            ushort[] sp = GeneratorUtils.CreateInitializedArray<ushort>(18);
            _reWASDconfig = new reWASDConfigXML_2_1.rewasd() {
                version = 2.1m
            };
            _reWASDconfig.config.mouse_sensitivity.value = ((ushort)4).ToString();
            _reWASDconfig.config.mouse_deflection.value = ((ushort)8).ToString();
            _reWASDconfig.config.mouse_acceleration.value = ((ushort)8).ToString();
            _reWASDconfig.config.wheel_deflection.value = ((ushort)13).ToString();
            sp[0] = 7849;
            sp[1] = 16155;
            sp[2] = 24461;
            sp[3] = 8689;
            sp[4] = 16715;
            sp[5] = 24741;
            sp[6] = 30;
            sp[7] = 361;
            sp[8] = 692;
            sp[9] = 30;
            sp[10] = 361;
            sp[11] = 692;
            sp[12] = 7849;
            sp[13] = 16155;
            sp[14] = 24461;
            sp[15] = 8689;
            sp[16] = 16715;
            sp[17] = 24741;
        }
        
        /// <summary>
        /// Any action other than down, up or single_down falls through to InvalidType.
        /// </summary>
        private MacroKeyType ConvertActivatorKeyAction(reWASDConfigXML_2_1.activatorKeyAction action) {
            switch (action) {
                case reWASDConfigXML_2_1.activatorKeyAction.down:
                    return MacroKeyType.Down;

                case reWASDConfigXML_2_1.activatorKeyAction.up:
                    return MacroKeyType.Up;

                case reWASDConfigXML_2_1.activatorKeyAction.single_down:
                    return MacroKeyType.SingleDown;
            }

            return MacroKeyType.InvalidType;
        }
        
        /// <summary>
        /// Single, Long, Double and Triple activators, and any turbo macro, always map to onetime
        /// whatever the sequence type.
        /// </summary>
        private reWASDConfigXML_2_1.activatorBaseModes ConvertMacroSequenceTypeActivator(ActivatorType activatorType, MacroSequenceType macroSequenceType, bool isTurbo, bool isToggle, int repeatCount = 1) {
            if (activatorType == ActivatorType.Single || activatorType == ActivatorType.Long ||
                activatorType == ActivatorType.Double || activatorType == ActivatorType.Triple || isTurbo) {
                return reWASDConfigXML_2_1.activatorBaseModes.onetime;
            }

            // Start and Release activators never produce toggle. For example, Start with Onetime,
            // toggle true and repeatCount 3 has its toggle cleared here and returns repeat.
            if (activatorType == ActivatorType.Start || activatorType == ActivatorType.Release) {
                isToggle = false;
            }

            // The turbo test is already false at this point because turbo returned above. A
            // HoldUntilRelease sequence without toggle reaches the final onetime.
            if (!isTurbo && !isToggle && macroSequenceType == MacroSequenceType.Onetime) {
                if (repeatCount > 1) {
                    return reWASDConfigXML_2_1.activatorBaseModes.repeat;
                }

                return reWASDConfigXML_2_1.activatorBaseModes.onetime;
            }

            if (isToggle) {
                return reWASDConfigXML_2_1.activatorBaseModes.toggle;
            }

            return reWASDConfigXML_2_1.activatorBaseModes.onetime;
        }

        /// <summary>
        /// Gives the XML mode string for a macro. Unlike the activator conversion above, this
        /// method does not clear toggle for Start or Release.
        /// </summary>
        private string ConvertMacroSequenceType(ActivatorType activatorType,
            MacroSequenceType macroSequenceType, bool isTurbo, bool isToggle, int repeatCount = 1) {
            // An activator outside Single, Long, Double and Triple gets an empty mode when it is
            // hold-until-release or turbo. So "turbo" is written only for those four types, for
            // example Double with turbo.
            if (activatorType != ActivatorType.Single && activatorType !=
                ActivatorType.Long && activatorType !=
                ActivatorType.Double && activatorType != ActivatorType.Triple && (macroSequenceType == MacroSequenceType.HoldUntilRelease ||
                isTurbo)) {
                return "";
            }

            if (!isTurbo && !isToggle) {
                switch (macroSequenceType) {
                    case MacroSequenceType.HoldUntilRelease:
                        return "hold_until_release";

                    case MacroSequenceType.Onetime:
                        if (repeatCount > 1) {
                            return "repeat";
                        }

                        return "onetime";
                }
            }

            if (isTurbo) {
                return "turbo";
            }

            if (isToggle) {
                return "toggle";
            }

            return "onetime";
        }
        
        /// <summary>
        /// Reads an XML mode and its numeric attributes into the ref outputs. The return value is
        /// HoldUntilRelease only for "hold_until_release"; turbo, toggle and repeat all return
        /// Onetime, and the flags and counts carry the difference.
        /// </summary>
        private MacroSequenceType ConvertToMacroSequenceType(string xmlMode, string xmlRepeatCount, string xmlRepeatInterval, string xmlKeyDelay, ref bool isTurbo, ref bool isToggle, ref int repeatCount, ref int repeatInterval, ref int keyDelay) {
            // A null or empty mode leaves every ref value untouched, including interval and key
            // delay.
            if (string.IsNullOrEmpty(xmlMode)) {
                return MacroSequenceType.Onetime;
            }

            // The flags are only ever set to true, so a caller's initial values remain when the
            // mode does not match.
            if (IsTurboMacroSequenceType(xmlMode)) {
                isTurbo = true;
            } else{
                if (IsToggleMacroSequenceType(xmlMode)) {
                    isToggle = true;
                } else if (IsRepeatMacroSequenceType(xmlMode) && !string.IsNullOrEmpty(xmlRepeatCount)) {
                    // Convert.ToInt32 throws on text that is not a number or is out of Int32
                    // range. Only the upper bound is clamped, so a negative count passes through.
                    // For example, "repeat" with "20000" gives repeatCount 9999.
                    repeatCount = Convert.ToInt32(xmlRepeatCount);
                    if (repeatCount > 9999) {
                        repeatCount = 9999;
                    }
                }
            }

            // Interval and key delay are read for every non-empty mode, not only repeat, and are
            // capped at 255 and 50.
            if (!string.IsNullOrEmpty(xmlRepeatInterval)) {
                repeatInterval = Convert.ToInt32(xmlRepeatInterval);
                if (repeatInterval > 255) {
                    repeatInterval = 255;
                }
            }

            if (!string.IsNullOrEmpty(xmlKeyDelay)) {
                keyDelay = Convert.ToInt32(xmlKeyDelay);
                if (keyDelay > 50) {
                    keyDelay = 50;
                }
            }

            if (xmlMode == "hold_until_release") {
                return MacroSequenceType.HoldUntilRelease;
            }

            if (xmlMode == "onetime") {
                return MacroSequenceType.Onetime;
            }

            return MacroSequenceType.Onetime;
        }

        /// <summary>
        /// These three checks are exact, case-sensitive comparisons.
        /// </summary>
        private bool IsRepeatMacroSequenceType(string xmlMacroSequenceType) {
            if (xmlMacroSequenceType == "repeat") {
                return true;
            }
            
            return false;
        }

        private bool IsToggleMacroSequenceType(string xmlMacroSequenceType) {
            if (xmlMacroSequenceType == "toggle") {
                return true;
            }
            
            return false;
        }
        
        private bool IsTurboMacroSequenceType(string xmlMacroSequenceType) {
            if (xmlMacroSequenceType == "turbo") {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// The zones count as radial when the second set (12–14) equals the first (0–2) value for
        /// value.
        /// </summary>
        private bool IsLeftStickZonesRadial(ref ushort[] thresholds) {
            if (thresholds[0] != thresholds[12]) {
                return false;
            }

            if (thresholds[1] != thresholds[13]) {
                return false;
            }

            if (thresholds[2] != thresholds[14]) {
                return false;
            }

            return true;
        }
        
        private bool IsRightStickZonesRadial(ref ushort[] thresholds) {
            if (thresholds[3] != thresholds[15]) {
                return false;
            }

            if (thresholds[4] != thresholds[16]) {
                return false;
            }

            if (thresholds[5] != thresholds[17]) {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// When a stick's second set is all zero, it takes a copy of the first set, which makes the
        /// radial check above true for that stick. For example, 0,0,0 in 12–14 with
        /// 7849,16155,24461 in 0–2 becomes 7849,16155,24461.
        /// </summary>
        private void CheckZones(ref ushort[] thresholds) {
            if (thresholds[12] == 0 && thresholds[13] == 0 && thresholds[14] == 0) {
                thresholds[12] = thresholds[0];
                thresholds[13] = thresholds[1];
                thresholds[14] = thresholds[2];
            }

            if (thresholds[15] == 0 && thresholds[16] == 0 && thresholds[17] == 0) {
                thresholds[15] = thresholds[3];
                thresholds[16] = thresholds[4];
                thresholds[17] = thresholds[5];
            }
        }

        /// <summary>
        /// Reports a change when any of indexes 0–2 or 12–14 differs from the constructor defaults.
        /// </summary>
        private bool IsLeftStickZonesChanged(ushort[] thresholds) {
            if (thresholds[0] != 7849) {
                return true;
            }

            if (thresholds[1] != 16155) {
                return true;
            }

            if (thresholds[2] != 24461) {
                return true;
            }

            if (thresholds[12] != 7849) {
                return true;
            }

            if (thresholds[13] != 16155) {
                return true;
            }

            if (thresholds[14] != 24461) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same check for the right stick over indexes 3–5 and 15–17.
        /// </summary>
        private bool IsRightStickZonesChanged(ushort[] thresholds) {
            if (thresholds[3] != 8689) {
                return true;
            }

            if (thresholds[4] != 16715) {
                return true;
            }

            if (thresholds[5] != 24741) {
                return true;
            }

            if (thresholds[15] != 8689) {
                return true;
            }

            if (thresholds[16] != 16715) {
                return true;
            }

            if (thresholds[17] != 24741) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Trigger groups have a single set of three, so only indexes 6–8 (and 9–11 below) are
        /// compared.
        /// </summary>
        private bool IsLeftTriggerZonesChanged(ushort[] thresholds) {
            if (thresholds[6] != 30) {
                return true;
            }

            if (thresholds[7] != 361) {
                return true;
            }

            if (thresholds[8] != 692) {
                return true;
            }

            return false;
        }

        private bool IsRightTriggerZonesChanged(ushort[] thresholds) {
            if (thresholds[9] != 30) {
                return true;
            }

            if (thresholds[10] != 361) {
                return true;
            }

            if (thresholds[11] != 692) {
                return true;
            }

            return false;
        }
        
        private static bool IsActivatorEmpty(reWASDConfigXML_2_1.activator refActivator) {
            // The counts cannot be negative, so the sum is zero only when all four lists are
            // empty.
            if (refActivator.key.Count + refActivator.rumble.Count + refActivator.pause.Count + refActivator.@break.Count == 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the member's own name as text, or an empty string for any other value.
        /// </summary>
        private string GetStickAxisMappingHardwareIdString(reWASDConfigXML_2_1.stickAxisMappingHardwareIdList stickAxisMappingId) {
            switch (stickAxisMappingId) {
                case reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_x:
                    return "stick_left_x";

                case reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_x:
                    return "stick_right_x";

                case reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_y:
                    return "stick_left_y";

                case reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_y:
                    return "stick_right_y";

                case reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_invert_x:
                    return "stick_left_invert_x";

                case reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_invert_x:
                    return "stick_right_invert_x";

                case reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_left_invert_y:
                    return "stick_left_invert_y";

                case reWASDConfigXML_2_1.stickAxisMappingHardwareIdList.stick_right_invert_y:
                    return "stick_right_invert_y";
            }

            return "";
        }

        /// <summary>
        /// Returns true when the single activator has rumble with a duration above zero, at least
        /// one of the four speeds is within 1..100, and duration/10 is at most 255.
        /// </summary>
        private bool IsZeroRumbleExist(XBBinding binding)
        {
            bool isZeroRumble = false;
            bool isSpeedCorrect = false;
            if (binding.SingleActivator.IsRumble
                && (binding.SingleActivator.RumbleDuration > 0))
            {
                // Integer division, so a duration of 2559 gives 255 and passes, while 2560 gives
                // 256 and fails.
                uint durationMS = binding.SingleActivator.RumbleDuration / 10;
                if (((binding.SingleActivator.RumbleLeftTriggerSpeed > 0 && binding.SingleActivator.RumbleLeftTriggerSpeed <= 100)
                || (binding.SingleActivator.RumbleRightTriggerSpeed > 0 && binding.SingleActivator.RumbleRightTriggerSpeed <= 100))
                || ((binding.SingleActivator.RumbleLeftMotorSpeed > 0 && binding.SingleActivator.RumbleLeftMotorSpeed <= 100)
                || (binding.SingleActivator.RumbleRightMotorSpeed > 0 && binding.SingleActivator.RumbleRightMotorSpeed <= 100)))
                {
                    if (durationMS <= 255)
                    {
                        isZeroRumble = true;
                    }

                    // Any of these four tests can pass only when the enclosing condition already
                    // held, so isSpeedCorrect ends up true whenever that condition was met.
                    if (binding.SingleActivator.RumbleLeftTriggerSpeed > 0 && binding.SingleActivator.RumbleLeftTriggerSpeed <= 100)
                    {
                        isSpeedCorrect = true;
                    }

                    if (binding.SingleActivator.RumbleRightTriggerSpeed > 0 && binding.SingleActivator.RumbleRightTriggerSpeed <= 100)
                    {
                        isSpeedCorrect = true;
                    }

                    if (binding.SingleActivator.RumbleLeftMotorSpeed > 0 && binding.SingleActivator.RumbleLeftMotorSpeed <= 100)
                    {
                        isSpeedCorrect = true;
                    }

                    if (binding.SingleActivator.RumbleRightMotorSpeed > 0 && binding.SingleActivator.RumbleRightMotorSpeed <= 100)
                    {
                        isSpeedCorrect = true;
                    }
                }
            }

            if (isZeroRumble && isSpeedCorrect)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Order matters: a virtual mapping or an explicit Unmapped target counts as a mapping
        /// before any hardware check is made.
        /// </summary>
        private bool IsMappingExist(XBBinding binding, bool checkHardware)
        {
            if (binding.IsAnyActivatorVirtualMappingPresent)
            {
                return true;
            }

            // The static Equals call also handles a null RemapedTo without throwing.
            if (Equals(binding.RemapedTo, GamepadButtonDescription.Unmapped))
            {
                return true;
            }

            // With checkHardware set, a remapped non-paddle button counts as mapped. A paddle
            // counts only when IsPaddleRemaped accepts its target.
            if (checkHardware && binding.RemapedTo != null && binding.IsRemaped)
            {
                if (XBEliteWPF.Utils.XBUtilModel.XBUtils.IsPaddle(binding.GamepadButtonDescription))
                {
                    if (!XBEliteWPF.Utils.XBUtilModel.XBUtils.IsPaddleRemaped(binding.GamepadButtonDescription,
                        binding.RemapedTo))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Fills four curve slots per axis from XML points whose ids are "1" to "4". For example,
        /// horizontal ids 1, 2 and 4 give slot0 from id1, slot1 equal to slot0, slot2 from id2 and
        /// slot3 from id4.
        /// </summary>
        private JALRALIA_GAMEPAD_STICK_DEFLECTION GetStickDeflection(reWASDConfigXML_2_1.stick currStick)
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION currStickDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            // Only when both axes have no points are these fixed defaults used. If only one axis
            // has points, the other keeps the blank values, apart from slot 3 being set equal to
            // slot 2.
            if ((currStick.curves.horizontal.Count == 0) && (currStick.curves.vertical.Count == 0))
            {
                currStickDeflection.HorizontalPoint[0].TravelDistance = 8190;
                currStickDeflection.HorizontalPoint[0].NewValue = 8195;

                currStickDeflection.HorizontalPoint[1] = currStickDeflection.HorizontalPoint[0];

                currStickDeflection.HorizontalPoint[2].TravelDistance = 24575;
                currStickDeflection.HorizontalPoint[2].NewValue = 24575;

                currStickDeflection.HorizontalPoint[3] = currStickDeflection.HorizontalPoint[2];

                currStickDeflection.VerticalPoint[0] = currStickDeflection.HorizontalPoint[0];
                currStickDeflection.VerticalPoint[1] = currStickDeflection.HorizontalPoint[1];
                currStickDeflection.VerticalPoint[2] = currStickDeflection.HorizontalPoint[2];

                currStickDeflection.VerticalPoint[3] = currStickDeflection.HorizontalPoint[3];
                return currStickDeflection;
            }

            // Find returns the first point with a matching id. Convert.ToUInt16 throws when the
            // travel or value text is not a number in 0..65535.
            if (currStick.curves.horizontal.Exists(x => x.id == "1"))
            {
                reWASDConfigXML_2_1.point currHorizontalPoint = currStick.curves.horizontal.Find(x => x.id == "1");
                currStickDeflection.HorizontalPoint[0].TravelDistance = Convert.ToUInt16(currHorizontalPoint.travel);
                currStickDeflection.HorizontalPoint[0].NewValue = Convert.ToUInt16(currHorizontalPoint.value);
            }

            // Point 2 fills slot 1 only when point 3 also exists. Otherwise it becomes slot 2 and
            // slot 1 repeats slot 0, so a three-point curve still has four slots.
            if (currStick.curves.horizontal.Exists(x => x.id == "2"))
            {
                if (!currStick.curves.horizontal.Exists(x => x.id == "3"))
                {
                    currStickDeflection.HorizontalPoint[1] = currStickDeflection.HorizontalPoint[0];
                    reWASDConfigXML_2_1.point currHorizontalPoint = currStick.curves.horizontal.Find(x => x.id == "2");
                    currStickDeflection.HorizontalPoint[2].TravelDistance = Convert.ToUInt16(currHorizontalPoint.travel);
                    currStickDeflection.HorizontalPoint[2].NewValue = Convert.ToUInt16(currHorizontalPoint.value);
                }
                else
                {
                    reWASDConfigXML_2_1.point currHorizontalPoint = currStick.curves.horizontal.Find(x => x.id == "2");
                    currStickDeflection.HorizontalPoint[1].TravelDistance = Convert.ToUInt16(currHorizontalPoint.travel);
                    currStickDeflection.HorizontalPoint[1].NewValue = Convert.ToUInt16(currHorizontalPoint.value);
                }
            }

            if (currStick.curves.horizontal.Exists(x => x.id == "3"))
            {
                reWASDConfigXML_2_1.point currHorizontalPoint = currStick.curves.horizontal.Find(x => x.id == "3");
                currStickDeflection.HorizontalPoint[2].TravelDistance = Convert.ToUInt16(currHorizontalPoint.travel);
                currStickDeflection.HorizontalPoint[2].NewValue = Convert.ToUInt16(currHorizontalPoint.value);
            }

            // Slot 3 defaults to slot 2 unless a point with id 4 overrides it.
            currStickDeflection.HorizontalPoint[3] = currStickDeflection.HorizontalPoint[2];
            if (currStick.curves.horizontal.Exists(x => x.id == "4"))
            {
                reWASDConfigXML_2_1.point currHorizontalPoint = currStick.curves.horizontal.Find(x => x.id == "4");
                currStickDeflection.HorizontalPoint[3].TravelDistance = Convert.ToUInt16(currHorizontalPoint.travel);
                currStickDeflection.HorizontalPoint[3].NewValue = Convert.ToUInt16(currHorizontalPoint.value);
            }

            if (currStick.curves.vertical.Exists(x => x.id == "1"))
            {
                reWASDConfigXML_2_1.point currVerticalPoint = currStick.curves.vertical.Find(x => x.id == "1");
                currStickDeflection.VerticalPoint[0].TravelDistance = Convert.ToUInt16(currVerticalPoint.travel);
                currStickDeflection.VerticalPoint[0].NewValue = Convert.ToUInt16(currVerticalPoint.value);
            }

            // The vertical axis follows the same slot rules as the horizontal one.
            if (currStick.curves.vertical.Exists(x => x.id == "2"))
            {
                if (!currStick.curves.vertical.Exists(x => x.id == "3"))
                {
                    currStickDeflection.VerticalPoint[1] = currStickDeflection.VerticalPoint[0];
                    reWASDConfigXML_2_1.point currVerticalPoint = currStick.curves.vertical.Find(x => x.id == "2");
                    currStickDeflection.VerticalPoint[2].TravelDistance = Convert.ToUInt16(currVerticalPoint.travel);
                    currStickDeflection.VerticalPoint[2].NewValue = Convert.ToUInt16(currVerticalPoint.value);
                }
                else
                {
                    reWASDConfigXML_2_1.point currVerticalPoint = currStick.curves.vertical.Find(x => x.id == "2");
                    currStickDeflection.VerticalPoint[1].TravelDistance = Convert.ToUInt16(currVerticalPoint.travel);
                    currStickDeflection.VerticalPoint[1].NewValue = Convert.ToUInt16(currVerticalPoint.value);
                }
            }

            if (currStick.curves.vertical.Exists(x => x.id == "3"))
            {
                reWASDConfigXML_2_1.point currVerticalPoint = currStick.curves.vertical.Find(x => x.id == "3");
                currStickDeflection.VerticalPoint[2].TravelDistance = Convert.ToUInt16(currVerticalPoint.travel);
                currStickDeflection.VerticalPoint[2].NewValue = Convert.ToUInt16(currVerticalPoint.value);
            }

            currStickDeflection.VerticalPoint[3] = currStickDeflection.VerticalPoint[2];
            if (currStick.curves.vertical.Exists(x => x.id == "4"))
            {
                reWASDConfigXML_2_1.point currVerticalPoint = currStick.curves.vertical.Find(x => x.id == "4");
                currStickDeflection.VerticalPoint[3].TravelDistance = Convert.ToUInt16(currVerticalPoint.travel);
                currStickDeflection.VerticalPoint[3].NewValue = Convert.ToUInt16(currVerticalPoint.value);
            }

            return currStickDeflection;
        }
    }
}
