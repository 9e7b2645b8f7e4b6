using System;
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;
using reWASDConfigXML_2_1;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Wrappers;

namespace reWASDCommon.Infrastructure.XML
{
    public partial class reWASDconfigWrapper_2_1
    {
        #region Find-or-create and read helpers

        /// <summary>
        /// The find-or-create helpers share one pattern: with createIfNotExist false they return
        /// null for a missing element, with true they add an empty one to the model and return it.
        /// </summary>
        private static T FindOrCreate<T>(List<T> list, Predicate<T> match, Func<T> create, bool createIfNotExist) where T : class
        {
            T item = list.Find(match);
            if (item == null && createIfNotExist)
            {
                item = create();
                list.Add(item);
            }

            return item;
        }

        private trigger GetTrigger(common currNode, triggerName eTriggerName, bool createIfNotExist = true) =>
            FindOrCreate(currNode.trigger, x => x.name == eTriggerName, () => new trigger { name = eTriggerName }, createIfNotExist);

        private zone GetTriggerZone(trigger currTrigger, zoneName eZoneName, bool createIfNotExist = true) =>
            FindOrCreate(currTrigger.zones, x => x.name == eZoneName, () => new zone { name = eZoneName }, createIfNotExist);

        private stick GetStick(common currNode, stickName eStickName, bool createIfNotExist = true) =>
            FindOrCreate(currNode.stick, x => x.name == eStickName, () => new stick { name = eStickName }, createIfNotExist);

        private stickAxis GetStickAxis(stick currStick, axisName eAxisName, bool createIfNotExist = true) =>
            FindOrCreate(currStick.analog.axis, x => x.name == eAxisName, () => new stickAxis { name = eAxisName }, createIfNotExist);

        private zone GetStickZone(stick currStick, zoneName eZoneName, bool createIfNotExist = true) =>
            FindOrCreate(currStick.zones, x => x.name == eZoneName, () => new zone { name = eZoneName }, createIfNotExist);

        private direction GetStickDirection(stick currStick, directionName eDirectionName, bool createIfNotExist = true) =>
            FindOrCreate(currStick.analog.direction, x => x.name == eDirectionName, () => new direction { name = eDirectionName }, createIfNotExist);

        /// <summary>
        /// Buttons are matched by their id text, e.g. "63" for BUTTON_12; a missing one is added.
        /// </summary>
        private button GetButton(common currNode, string id) =>
            FindOrCreate(currNode.button, x => x.id == id, () => new button { id = id }, true);

        /// <summary>
        /// Copies the zone limits of both sticks from the file into thresholds (X at 0..5, Y 12
        /// further on) without range checks. A missing y_value mirrors the X value.
        /// </summary>
        private void GetStickZones(common currNode, ref ushort[] thresholds)
        {
            foreach (stickName eStickName in new[] { stickName.left, stickName.right })
            {
                stick currStick = GetStick(currNode, eStickName, false);
                if (currStick == null)
                    continue;

                int offset = eStickName == stickName.left ? 0 : 3;
                for (int i = 0; i < 3; i++)
                {
                    zone currStickZone = GetStickZone(currStick, (zoneName)i, false);
                    if (!string.IsNullOrEmpty(currStickZone?.value))
                        thresholds[offset + i] = Convert.ToUInt16(currStickZone.value);
                    thresholds[offset + i + 12] = !string.IsNullOrEmpty(currStickZone?.y_value) ? Convert.ToUInt16(currStickZone.y_value) : thresholds[offset + i];
                }
            }
        }

        /// <summary>
        /// Triggers have no Y limits, so only slots 6..8 (left) and 9..11 (right) are written.
        /// </summary>
        private void GetTriggerZones(common currNode, ref ushort[] thresholds)
        {
            foreach (triggerName eTriggerName in new[] { triggerName.left, triggerName.right })
            {
                trigger currTrigger = GetTrigger(currNode, eTriggerName, false);
                if (currTrigger == null)
                    continue;

                int offset = eTriggerName == triggerName.left ? 6 : 9;
                for (int i = 0; i < 3; i++)
                {
                    zone currTriggerZone = GetTriggerZone(currTrigger, (zoneName)i, false);
                    if (!string.IsNullOrEmpty(currTriggerZone?.value))
                        thresholds[offset + i] = Convert.ToUInt16(currTriggerZone.value);
                }
            }
        }

        /// <summary>
        /// Null when there is no rumble or no amplitude of that name, which callers read as speed 0.
        /// </summary>
        private rumbleAmplitude GetRumbleAmplitude(rumble currRumble, rumbleAmplitudeName eRumbleAmplitudeName) =>
            currRumble?.amplitude.Find(x => x.name == eRumbleAmplitudeName);

        /// <summary>
        /// A button counts as hardware-remapped when its target differs from itself. For paddles, a
        /// different target only counts when IsPaddleRemaped accepts it.
        /// </summary>
        private bool IsHardwareRemap(GamepadButtonDescription curButtonDescription, GamepadButtonDescription remappedToButtonDescription)
        {
            if (Equals(curButtonDescription, remappedToButtonDescription))
                return false;

            return !curButtonDescription.IsPaddle() || curButtonDescription.IsPaddleRemaped(remappedToButtonDescription);
        }

        /// <summary>
        /// Activator elements are matched by their order attribute, compared as text. A null list
        /// gives null (or false).
        /// </summary>
        private activatorRumble GetRumbleInActivator(int order, List<activatorRumble> rumbleList) => rumbleList?.Find(x => x.order == order.ToString());

        private activatorPause GetPauseInActivator(int order, List<activatorPause> pauseList) => pauseList?.Find(x => x.order == order.ToString());

        private activatorKey GetKeyInActivator(int order, List<activatorKey> keyList) => keyList?.Find(x => x.order == order.ToString());

        private bool IsRumbleInActivatorExist(int order, List<activatorRumble> rumbleList) => GetRumbleInActivator(order, rumbleList) != null;

        private bool IsBreakInActivatorExist(int order, List<activatorBreak> breakList) => breakList?.Find(x => x.order == order.ToString()) != null;

        private bool IsPauseInActivatorExist(int order, List<activatorPause> pauseList) => GetPauseInActivator(order, pauseList) != null;

        private bool IsKeyInActivatorExist(int order, List<activatorKey> keyList) => GetKeyInActivator(order, keyList) != null;

        #endregion

        #region Write helpers

        /// <summary>
        /// The name a key is written under is its Description, which the readers match. Digital
        /// keys are every valid key but the mouse axes and wheel.
        /// </summary>
        private bool GetDigitalMappingKeyString(KeyScanCodeV2 keyScanCode, ref string keyName)
        {
            if (!KeyScanCodeV2.IsValid(keyScanCode) || keyScanCode.IsCategoryMouseAnalog || string.IsNullOrEmpty(keyScanCode.Description))
                return false;

            keyName = keyScanCode.Description;
            return true;
        }

        /// <summary>
        /// Analog keys are the mouse axes and wheel.
        /// </summary>
        private bool GetAnalogMappingKeyString(KeyScanCodeV2 keyScanCode, ref string keyName)
        {
            if (keyScanCode == null || !keyScanCode.IsCategoryMouseAnalog)
                return false;

            keyName = keyScanCode.Description;
            return true;
        }

        /// <summary>
        /// Writes the curve as points "1" to "4" per axis, the form GetStickDeflection reads.
        /// </summary>
        private void FillStickDeflection(stick currStick, JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflection)
        {
            currStick.curves.horizontal.Clear();
            currStick.curves.vertical.Clear();
            for (int i = 0; i < 4; i++)
            {
                currStick.curves.horizontal.Add(new point { id = (i + 1).ToString(), travel = deflection.HorizontalPoint[i].TravelDistance.ToString(), value = deflection.HorizontalPoint[i].NewValue.ToString() });
                currStick.curves.vertical.Add(new point { id = (i + 1).ToString(), travel = deflection.VerticalPoint[i].TravelDistance.ToString(), value = deflection.VerticalPoint[i].NewValue.ToString() });
            }
        }

        /// <summary>
        /// The zone writers take the 18-entry array: X limits at offset 0..2, Y limits 12 further
        /// on (sticks only), as GetStickZones and GetTriggerZones read them back.
        /// </summary>
        private void FillStickZones(stick currStick, ushort[] zones18, int offset)
        {
            for (int i = 0; i < 3; i++)
            {
                zone currZone = GetStickZone(currStick, (zoneName)i);
                currZone.value = zones18[offset + i].ToString();
                currZone.y_value = zones18[offset + i + 12].ToString();
            }
        }

        private void FillTriggerZones(trigger currTrigger, ushort[] zones18, int offset)
        {
            for (int i = 0; i < 3; i++)
            {
                GetTriggerZone(currTrigger, (zoneName)i).value = zones18[offset + i].ToString();
            }
        }

        private void FillLeftStickZones(common currNode, ushort[] zones18) => FillStickZones(GetStick(currNode, stickName.left), zones18, 0);

        private void FillRightStickZones(common currNode, ushort[] zones18) => FillStickZones(GetStick(currNode, stickName.right), zones18, 3);

        private void FillLeftTriggerZones(common currNode, ushort[] zones18) => FillTriggerZones(GetTrigger(currNode, triggerName.left), zones18, 6);

        private void FillRightTriggerZones(common currNode, ushort[] zones18) => FillTriggerZones(GetTrigger(currNode, triggerName.right), zones18, 9);

        /// <summary>
        /// A rumble element: duration in 10 ms units capped at 255, and only the amplitudes in
        /// 1..100.
        /// </summary>
        private activatorRumble CreateActivatorRumble(int order, uint duration, int motorLeft, int motorRight, int triggerLeft, int triggerRight)
        {
            var currRumble = new activatorRumble { order = order.ToString() };
            currRumble.duration.value = Math.Min(duration / 10, 255u).ToString();
            int[] speeds = { triggerLeft, triggerRight, motorLeft, motorRight };
            rumbleAmplitudeName[] names = { rumbleAmplitudeName.trigger_left, rumbleAmplitudeName.trigger_right, rumbleAmplitudeName.motor_left, rumbleAmplitudeName.motor_right };
            for (int i = 0; i < 4; i++)
            {
                if (speeds[i] > 0 && speeds[i] <= 100)
                    currRumble.amplitude.Add(new rumbleAmplitude { name = names[i], value = speeds[i].ToString() });
            }

            return currRumble;
        }

        /// <summary>
        /// Writes the binding's single-press activator in the form ReadSingleActivator reads back:
        /// the binding's own rumble at order 0, then one key for a plain mapping or the macro
        /// steps (with the same rules as WriteMappedButtonActivators), the mode, timings and
        /// description. A plain NoInheritance mapping is written as disable_copying with no key.
        /// activators.single is always created.
        /// </summary>
        private void WriteMappedSingleActivator(ref activators currActivators, ref string mappingDescription, ref bool disableCopying, XBBinding binding)
        {
            currActivators ??= new activators();
            activatorSingle activator = currActivators.single ??= new activatorSingle();
            ActivatorXBBinding single = binding.SingleActivator;
            if (single == null)
                return;

            if (single.IsDescriptionPresent)
                mappingDescription = single.Description;

            int order = 0;
            if (single.IsRumble && single.RumbleDuration > 0)
            {
                activator.rumble.Add(CreateActivatorRumble(order++, single.RumbleDuration,
                    single.IsRumbleLeftMotor ? single.RumbleLeftMotorSpeed : 0, single.IsRumbleRightMotor ? single.RumbleRightMotorSpeed : 0,
                    single.IsRumbleLeftTrigger ? single.RumbleLeftTriggerSpeed : 0, single.IsRumbleRightTrigger ? single.RumbleRightTriggerSpeed : 0));
            }

            MacroSequence macroSequence = single.MacroSequence;
            KeyScanCodeV2 mappedKey = single.MappedKey as KeyScanCodeV2;
            string keyName = "";
            if (macroSequence.Count == 0)
            {
                if (mappedKey == KeyScanCodeV2.NoInheritance)
                {
                    disableCopying = true;
                    return;
                }

                if (mappedKey == null || !(GetDigitalMappingKeyString(mappedKey, ref keyName) || GetAnalogMappingKeyString(mappedKey, ref keyName)))
                    return;

                // A lone key is read back as a plain mapping held until release.
                activator.key.Add(new activatorKey { order = (order++).ToString(), name = keyName });
            }

            bool isTurbo = single.turboFlagForCompiler;
            bool isToggle = single.toggleFlagForCompiler;
            activator.mode = ConvertMacroSequenceType(ActivatorType.Single, macroSequence.Count > 0 ? macroSequence.MacroSequenceType : MacroSequenceType.HoldUntilRelease, isTurbo, isToggle, macroSequence.RepeatCount);
            if (!isTurbo && !isToggle && macroSequence.IsOnetime)
            {
                if (macroSequence.RepeatCount > 1)
                    activator.times = Math.Min(macroSequence.RepeatCount, 9999).ToString();
                if (macroSequence.RepeatInterval > 0)
                    activator.pause1 = Math.Min(macroSequence.RepeatInterval / 10, 255).ToString();
            }
            else if (isTurbo && single.TurboDelay > 0 && single.TurboDelay <= 60000)
            {
                activator.pause1 = (single.TurboDelay / 10).ToString();
            }

            if (macroSequence.Count > 0 && !macroSequence.IsHoldUntilRelease && macroSequence.KeyDelay > 0 && macroSequence.KeyDelay <= 500)
                activator.delay = (macroSequence.KeyDelay / 10).ToString();

            for (int i = 0; i < macroSequence.Count; i++)
            {
                BaseMacro macro = macroSequence[i];
                if (macro.IsKeyBinding)
                {
                    var keyBinding = (MacroKeyBinding)macro;
                    KeyScanCodeV2 keyScanCode = keyBinding.KeyScanCode;
                    // In onetime macros only Down keys are written, as for the other activators.
                    if (!KeyScanCodeV2.IsValid(keyScanCode) || keyScanCode == KeyScanCodeV2.NoInheritance ||
                        (macroSequence.IsOnetime ? keyBinding.MacroKeyType != MacroKeyType.Down : keyBinding.MacroKeyType == MacroKeyType.InvalidType) ||
                        !(GetDigitalMappingKeyString(keyScanCode, ref keyName) || GetAnalogMappingKeyString(keyScanCode, ref keyName)))
                        continue;

                    activatorKeyAction action = keyBinding.MacroKeyType == MacroKeyType.Up ? activatorKeyAction.up :
                        keyBinding.MacroKeyType == MacroKeyType.SingleDown ? activatorKeyAction.single_down : activatorKeyAction.down;
                    activator.key.Add(new activatorKey { order = (order++).ToString(), name = keyName, action = action });
                }
                else if (macro.IsPause && ((MacroPause)macro).Duration > 0)
                {
                    uint pause = ((MacroPause)macro).Duration / 10;
                    // Back-to-back pauses merge into the previous one.
                    activatorPause previousPause = i > 0 && macroSequence[i - 1].IsPause ? GetPauseInActivator(order - 1, activator.pause) : null;
                    if (previousPause != null)
                        previousPause.value = (Convert.ToUInt32(previousPause.value) + pause).ToString();
                    else
                        activator.pause.Add(new activatorPause { order = (order++).ToString(), value = pause.ToString() });
                }
                else if (macro.IsBreak)
                {
                    // Outside Onetime a break ends the written steps.
                    if (!macroSequence.IsOnetime)
                        break;
                    activator.@break.Add(new activatorBreak { order = (order++).ToString() });
                }
                else if (macro.IsRumble && (i > 0 || !single.IsRumble) && ((MacroRumble)macro).Duration > 0)
                {
                    var macroRumble = (MacroRumble)macro;
                    activator.rumble.Add(CreateActivatorRumble(order++, macroRumble.Duration, macroRumble.MotorLeft, macroRumble.MotorRight, macroRumble.TriggerLeft, macroRumble.TriggerRight));
                }
            }
        }

        /// <summary>
        /// Writes a button's hardware remap ("unmap", or the target's id, only with saveHardware)
        /// and its single-press activator.
        /// </summary>
        private void WriteMappedButton(button currButton, XBBinding binding, bool saveHardware)
        {
            if (saveHardware && binding.IsUnmapped)
                currButton.mapping.hardware.id = "unmap";
            else if (saveHardware && binding.IsRemaped && IsHardwareRemap(binding.GamepadButtonDescription, binding.RemapedTo))
                currButton.mapping.hardware.id = ((ushort)binding.RemapedTo.Button).ToString();

            WriteMappedSingleActivator(ref currButton.mapping.activators, ref currButton.mapping.description, ref currButton.mapping.disable_copying, binding);
        }

        /// <summary>
        /// A whole trigger is read from its button element: hardware remap and every activator.
        /// </summary>
        private void WriteMappedTrigger(trigger currTrigger, XBBinding binding, bool saveHardware)
        {
            WriteMappedButton(currTrigger.button, binding, saveHardware);
            WriteMappedButtonActivators(currTrigger.button, binding);
        }

        /// <summary>
        /// Zones and directions carry only the single-press activator.
        /// </summary>
        private void WriteMappedZone(zone currZone, XBBinding binding) =>
            WriteMappedSingleActivator(ref currZone.mapping.activators, ref currZone.mapping.description, ref currZone.mapping.disable_copying, binding);

        private void WriteMappedDirection(direction currDirection, XBBinding binding) =>
            WriteMappedSingleActivator(ref currDirection.mapping.activators, ref currDirection.mapping.description, ref currDirection.mapping.disable_copying, binding);

        #endregion
    }
}
