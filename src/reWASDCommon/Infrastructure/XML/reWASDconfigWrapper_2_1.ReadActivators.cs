/*
 * Converts the XML activator entries of one controller button into activator bindings stored in a
 * BaseXBBindingCollection. ReadButtonSingleActivator and ReadButtonOtherActivators are the entry
 * points. Each calls a reader, ReadSingleActivator or ReadOtherActivators, that walks the
 * activator's keys, rumbles, pauses and breaks by one shared position index. The reader either
 * reports a single plain key byte or builds a MacroSequence, and a binding is stored only when one
 * of the two comes out. XML timing values are multiplied by 10 on the way in, and rumble durations
 * and speeds are clamped first. Small helpers map key names to scan-code indices and apply a
 * hardware remap to a button description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.Infrastructure.XML
{
    #region reWASD Config wrapper 2_1

    public partial class reWASDconfigWrapper_2_1
    {
        #region Aux

        /// <summary>
        /// Fills keyBytes with scan-code table indices for the keys in keyList, in list order. Each
        /// index is found by matching the key name's string against an entry's Description or
        /// AltDescription. Only the first four keys are written: with six keys, positions 0 to 3
        /// are filled and the last two are ignored. The caller must supply an array with room for
        /// min(keyList.Count, 4) bytes, and slots beyond the list length are left untouched.
        /// </summary>
        private void ReadTriggerAnalogKeyBytes(ref byte[] keyBytes, List<reWASDConfigXML_2_1.triggerAnalogMappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; ++i)
            {
                // The guard keeps writes inside the four-byte range even though the loop still
                // runs over every key in the list.
                if (i < 4)
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString()));
            }
        }
        /// <summary>
        /// Same lookup as ReadTriggerAnalogKeyBytes, applied to zone mapping keys. At most the
        /// first four names are turned into scan-code indices, and each is cast to a byte.
        /// </summary>
        private void ReadZoneKeyBytes(ref byte[] keyBytes, List<reWASDConfigXML_2_1.zoneMappingKey> keyList)
        {
            for (int i = 0; i < keyList.Count; ++i)
            {
                if (i < 4)
                    keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString()));
            }
        }
        /// <summary>
        /// Returns the button description this button is hardware-remapped to. An empty hardware id
        /// keeps currDescr, and the literal "unmap" yields GamepadButtonDescription.Unmapped. Any
        /// other id is parsed as a numeric button value and looked up, but only when mainBinding is
        /// true. For a non-main binding a numeric id leaves currDescr unchanged. The method expects
        /// currButton.mapping.hardware to be present.
        /// </summary>
        private GamepadButtonDescription ReadButtonHardwareRemap(GamepadButtonDescription currDescr, reWASDConfigXML_2_1.button currButton, bool mainBinding = true)
        {
            GamepadButtonDescription remappedDescr = currDescr;
            if (!string.IsNullOrEmpty(currButton.mapping.hardware.id))
            {
                // "unmap" is checked before numeric parsing, so it never reaches Convert.ToUInt16.
                // Convert.ToUInt16 would throw on a non-numeric string.
                if (currButton.mapping.hardware.id == "unmap")
                {
                    remappedDescr = GamepadButtonDescription.Unmapped;
                }
                else if (mainBinding)
                {
                    // Array.Find returns the default value when no description has a matching
                    // Button value, so an id that does not match any entry does not keep
                    // currDescr.
                    remappedDescr = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, item => (int)item.Button == Convert.ToUInt16(currButton.mapping.hardware.id));
                }
            }
            return remappedDescr;
        }

        /// <summary>
        /// Decodes one XML rumble element into a duration and four speeds, all passed out through
        /// ref parameters. Every output is reset to zero first, so a null rumble, a missing
        /// duration or an empty amplitude list all give a zero-length rumble with zero speeds. The
        /// duration is capped at 255 and each speed at 100.
        /// </summary>
        private void ReadRumble(
            reWASDConfigXML_2_1.activatorRumble rumble, 
            ref bool isZeroRumble,
            ref uint rumbleDuration, 
            ref byte rumbleLeftMotorSpeed,
            ref byte rumbleRightMotorSpeed, 
            ref byte rumbleLeftTriggerSpeed,
            ref byte rumbleRightTriggerSpeed)
        {
            rumbleLeftTriggerSpeed = 0;
            rumbleRightTriggerSpeed = 0;
            rumbleLeftMotorSpeed = 0;
            rumbleRightMotorSpeed = 0;
            rumbleDuration = 0;

            isZeroRumble = false;
            // Both a duration and at least one amplitude are required before any value is read.
            // Otherwise the zeroed outputs stand.
            if (rumble?.duration != null)
            {
                if (rumble.amplitude?.Count > 0)
                {
                    // Order "0" marks the rumble as zero-order. The flag is cleared again below if
                    // the duration is 0 or all four speeds end up 0, so it survives only for a
                    // real rumble.
                    if (rumble.order == "0") 
                    {
                        isZeroRumble = true;
                    }

                    rumbleDuration = Convert.ToUInt32(rumble.duration.value);
                    if (rumbleDuration == 0) 
                    {
                        isZeroRumble = false;
                    }

                    // Example: a duration of 300 becomes 255 here, and callers later multiply it
                    // by 10 to get 2550.
                    if (rumbleDuration > 255)
                        rumbleDuration = 255;

                    // Each of the four amplitude channels is looked up by name. A missing channel
                    // leaves its speed at 0, and a present one is clamped to 100.
                    reWASDConfigXML_2_1.rumbleAmplitude rumbleAmp = GetRumbleAmplitude(rumble, reWASDConfigXML_2_1.rumbleAmplitudeName.motor_left);
                    if (rumbleAmp != null)
                    {
                        rumbleLeftMotorSpeed = Convert.ToByte(rumbleAmp.value);
                        if (rumbleLeftMotorSpeed > 100)
                            rumbleLeftMotorSpeed = 100;
                    }

                    rumbleAmp = GetRumbleAmplitude(rumble, reWASDConfigXML_2_1.rumbleAmplitudeName.motor_right);
                    if (rumbleAmp != null)
                    {
                        rumbleRightMotorSpeed = Convert.ToByte(rumbleAmp.value);
                        if (rumbleRightMotorSpeed > 100)
                            rumbleRightMotorSpeed = 100;
                    }

                    rumbleAmp = GetRumbleAmplitude(rumble, reWASDConfigXML_2_1.rumbleAmplitudeName.trigger_left);
                    if (rumbleAmp != null)
                    {
                        rumbleLeftTriggerSpeed = Convert.ToByte(rumbleAmp.value);
                        if (rumbleLeftTriggerSpeed > 100)
                            rumbleLeftTriggerSpeed = 100;
                    }

                    rumbleAmp = GetRumbleAmplitude(rumble, reWASDConfigXML_2_1.rumbleAmplitudeName.trigger_right);
                    if (rumbleAmp != null)
                    {
                        rumbleRightTriggerSpeed = Convert.ToByte(rumbleAmp.value);
                        if (rumbleRightTriggerSpeed > 100)
                            rumbleRightTriggerSpeed = 100;
                    }

                    if (rumbleLeftTriggerSpeed == 0 && rumbleRightTriggerSpeed == 0 && rumbleLeftMotorSpeed == 0 && rumbleRightMotorSpeed == 0) 
                    {
                        isZeroRumble = false;
                    }
                        
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the single-press activator into either a plain key byte or a MacroSequence for
        /// currButton. Repeat, turbo, toggle and delay settings are first decoded by
        /// ConvertToMacroSequenceType and scaled by 10. Each position of the combined key, rumble,
        /// pause and break lists is then tested in that order. A lone key, or a rumble followed by
        /// one key, or a down/up pair of the same key, ends early with firstMappedKeyByte set
        /// instead of macro steps. isTurbo, isToggle and mappingDescription are outputs the caller
        /// stores on the binding.
        /// </summary>
        private void ReadSingleActivator(reWASDConfigXML_2_1.activatorSingle single, Enums.GamepadButton currButton,
            ref MacroSequence macroSequence, ref byte firstMappedKeyByte, ref bool isTurbo,
            ref bool isToggle, ref string mappingDescription)
        {
            // With no single activator every ref output keeps the caller's initial value, so
            // macroSequence stays null.
            if (single == null)
                return;

            int repeatCount = 1;
            int repeatInterval = 0;
            int delay = 0;

            // An empty XML description leaves the caller's description in place rather than
            // clearing it.
            if (!string.IsNullOrEmpty(single.description))
            {
                mappingDescription = single.description;
            }

            var macroSeqType = ConvertToMacroSequenceType(single.mode, single.times, single.pause1, single.delay, ref isTurbo, ref isToggle, ref repeatCount, ref repeatInterval, ref delay);
            macroSequence = new MacroSequence(currButton, macroSeqType, ActivatorType.Single);
            macroSequence.RepeatCount = repeatCount;
            // Example: a repeat interval of 5 from the XML becomes 50 here. Turbo delay uses the
            // same scaled value.
            macroSequence.RepeatInterval = repeatInterval * 10;

            if (isTurbo)
            {
                macroSequence.TurboDelay = repeatInterval * 10;
            }

            // The key delay is taken only when the delay string is present and the decoded value
            // is at most 50. Example: 30 gives 300. A value of 60, or no delay string, falls back
            // to 10.
            if (!string.IsNullOrEmpty(single.delay) && delay <= 50)
            {
                macroSequence.KeyDelaySilentChange = delay * 10;
            }
            else
            {
                macroSequence.KeyDelaySilentChange = 10;
            }

            // Items of all four kinds share one index space from 0 to the sum of the list counts
            // minus 1. Each position is resolved by asking which list holds an item at that index.
            int activatorArraySize = single.key.Count + single.rumble.Count + single.pause.Count + single.@break.Count;

            // With no items the sequence is left created but empty. Whether it becomes a binding
            // is then decided by the caller's validity check.
            if (activatorArraySize == 0)
                return;

            for (int i = 0; i < activatorArraySize; ++i)
            {
                // A rumble at position 0 is never turned into a macro step, because of the i > 0
                // test. The lone-key shortcut below treats a leading rumble as allowed.
                if (IsRumbleInActivatorExist(i, single.rumble) && i > 0)
                {
                    bool isZeroRumble = false;
                    uint rumbleDuration = 0;
                    byte rumbleLeftTriggerSpeed = 0;
                    byte rumbleRightTriggerSpeed = 0;
                    byte rumbleLeftMotorSpeed = 0;
                    byte rumbleRightMotorSpeed = 0;
                    ReadRumble(GetRumbleInActivator(i, single.rumble), ref isZeroRumble, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
                    macroSequence.Add(new MacroRumble(rumbleDuration * 10, rumbleLeftMotorSpeed, rumbleRightMotorSpeed, rumbleLeftTriggerSpeed, rumbleRightTriggerSpeed));
                }
                else if (IsBreakInActivatorExist(i, single.@break))
                {
                    // A break cancels turbo and toggle for the whole activator and resets the
                    // repeat settings. Repeat values decoded earlier are discarded once any break
                    // appears.
                    if ((isTurbo || isToggle))
                    {
                        isTurbo = false;
                        isToggle = false;
                        macroSequence.RepeatCount = 1;
                        macroSequence.RepeatInterval = 0;
                    }

                    macroSequence.Add(new MacroBreak());
                }
                else if (IsPauseInActivatorExist(i, single.pause))
                {
                    // Pause values are scaled by 10 like the other timings, and a zero pause adds
                    // nothing.
                    UInt32 macroPauseDuration = Convert.ToUInt32(GetPauseInActivator(i, single.pause).value);
                    if (macroPauseDuration > 0)
                    {
                        if (i > 0 && IsPauseInActivatorExist(i - 1, single.pause)) // consecutive pauses are merged into one
                        {
                            // Example: pauses of 5 and 3 at adjacent positions become one
                            // MacroPause of 80 rather than two steps of 50 and 30.
                            BaseMacro bolMacro = macroSequence.LastOrDefault();
                            if ((bolMacro != null) && (bolMacro.IsPause))
                                ((MacroPause)bolMacro).Duration += macroPauseDuration * 10;
                        }
                        else
                            macroSequence.Add(new MacroPause(macroPauseDuration * 10));
                    }
                }
                else if (IsKeyInActivatorExist(i, single.key))
                {
                    reWASDConfigXML_2_1.activatorKey keyItem = GetKeyInActivator(i, single.key);
                    // The key name is resolved to a scan-code table index the same way as in the
                    // key-byte helpers.
                    byte currKeyByte = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyItem.name.ToString() || item.AltDescription == keyItem.name.ToString()));

                    // A lone key, or a leading rumble followed by one key, is reported as a plain
                    // mapped key. No macro step is added, and the method returns at once.
                    if ((((i == 0) && (activatorArraySize == 1))) ||
                        (((i == 1) && (activatorArraySize == 2)) && IsRumbleInActivatorExist(0, single.rumble)))
                    {
                        firstMappedKeyByte = currKeyByte;
                        return;
                    }
                    else
                    {
                        // A two-item activator whose items are a down and an up of the same key
                        // becomes a held key rather than a macro. This holds only while
                        // RepeatCount is below 2, because repeating needs the explicit steps.
                        if (i == 0 && activatorArraySize == 2)
                        {
                            reWASDConfigXML_2_1.activatorKey keyItem2 = GetKeyInActivator(1, single.key);
                            if (keyItem2 != null)
                            {
                                byte currKeyByte2 = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyItem2.name.ToString() || item.AltDescription == keyItem2.name.ToString()));
                                if (currKeyByte == currKeyByte2 && (keyItem.action == reWASDConfigXML_2_1.activatorKeyAction.down) && (keyItem2.action == reWASDConfigXML_2_1.activatorKeyAction.up) && (macroSequence.RepeatCount < 2))
                                {
                                    macroSequence.MacroSequenceType = Enums.MacroSequenceType.HoldUntilRelease;
                                    firstMappedKeyByte = currKeyByte;
                                    return;
                                }
                            }
                        }

                        // Same down/up collapse as above when a rumble sits at position 0, so the
                        // key pair occupies positions 1 and 2.
                        if (i == 1 && activatorArraySize == 3 && IsRumbleInActivatorExist(0, single.rumble))
                        {
                            reWASDConfigXML_2_1.activatorKey keyItem2 = GetKeyInActivator(2, single.key);
                            if (keyItem2 != null)
                            {
                                byte currKeyByte2 = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyItem2.name.ToString() || item.AltDescription == keyItem2.name.ToString()));
                                if (currKeyByte == currKeyByte2 && (keyItem.action == reWASDConfigXML_2_1.activatorKeyAction.down) && (keyItem2.action == reWASDConfigXML_2_1.activatorKeyAction.up) && (macroSequence.RepeatCount < 2))
                                {
                                    macroSequence.MacroSequenceType = Enums.MacroSequenceType.HoldUntilRelease;
                                    firstMappedKeyByte = currKeyByte;
                                    return;
                                }
                            }
                        }

                        // Key actions that convert to InvalidType are dropped silently. The
                        // position still counts, so a later pause at the next position is not
                        // merged with an earlier one.
                        MacroKeyType keyActionType = ConvertActivatorKeyAction(keyItem.action);

                        if (keyActionType != MacroKeyType.InvalidType)
                        {
                            MacroKeyBinding newMacro = new MacroKeyBinding(currKeyByte, keyActionType);
                            macroSequence.Add(newMacro);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the single-press binding for one button from its XML mapping and stores it in
        /// bindings. A binding is created when ReadSingleActivator yields a non-zero plain key
        /// byte, or a sequence that is valid after FixMacroSequenceKeys. Key byte 0 therefore means
        /// no plain key. Turbo and toggle flags are copied onto the binding, and for either mode
        /// the stored sequence's repeat settings are forced to one run with no interval.
        /// </summary>
        private void ReadButtonSingleActivator(
            ref BaseXBBindingCollection bindings, 
            reWASDConfigXML_2_1.button buttomItem,
            Enums.GamepadButton button, 
            GamepadButtonDescription curButtonDescription, 
            GamepadButtonDescription remappedToButtonDescription,
            string mappingDescription)
        {
            byte firstMappedKeyByte = 0;
            MacroSequence macroSequence = null;
            bool isTurbo = false;
            bool isToggle = false;

            // mappingDescription is passed by ref, so a description found in the XML single
            // activator replaces the one given by the caller.
            ReadSingleActivator(buttomItem.mapping.activators?.single, button, ref macroSequence, ref firstMappedKeyByte, ref isTurbo, ref isToggle, ref mappingDescription);

            // Keys are fixed up before the validity check so that the check sees the final
            // sequence.
            macroSequence?.FixMacroSequenceKeys();

            if (firstMappedKeyByte != 0 || (macroSequence != null && macroSequence.IsMacroSequenceValid(false)))
            {
                bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single] = new ActivatorXBBinding(
                    curButtonDescription.Button,
                    ActivatorType.Single,
                    macroSequence, KeyScanCodeV2.GetKeyScanCodeByIndex(firstMappedKeyByte), mappingDescription);
                // A plain key with an empty sequence is marked HoldUntilRelease, so the key is
                // held for as long as the button is.
                if ((firstMappedKeyByte != 0) && (macroSequence?.Count == 0))
                {
                    bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single].MacroSequence.MacroSequenceType = Enums.MacroSequenceType.HoldUntilRelease;
                }

                bindings[button].SingleActivator.SetIsTurboLocal(isTurbo);
                bindings[button].SingleActivator.SetIsToggleLocal(isToggle);
                // The compiler flags are kept next to the local turbo and toggle settings and
                // always receive the same values.
                bindings[button].SingleActivator.turboFlagForCompiler = isTurbo;
                bindings[button].SingleActivator.toggleFlagForCompiler = isToggle;

                if (isTurbo || isToggle)
                {
                    if (isTurbo && macroSequence != null)
                    {
                        // TurboDelay is copied only when a sequence exists to take it from. It is
                        // already in scaled units, for example 50 for an XML interval of 5.
                        bindings[button].SingleActivator.TurboDelay = (uint)macroSequence.TurboDelay;
                    }

                    bindings[button].SingleActivator.MacroSequence.RepeatCount = 1;
                    bindings[button].SingleActivator.MacroSequence.RepeatInterval = 0;
                }
            }

            // The description is written to the Single entry of the dictionary, and a non-empty
            // description overrides any set when the binding was created.
            if (!string.IsNullOrEmpty(mappingDescription))
                bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single].Description = mappingDescription;
        }
        /// <summary>
        /// Reads a long, double, triple, start or release activator into a plain key byte or a
        /// MacroSequence, following the same position walk as ReadSingleActivator. The mode string
        /// is taken from the concrete activator subtype. The method stops before creating a
        /// sequence when the mode is empty, or is hold_until_release for start or release. It also
        /// stops when turbo is decoded for start or release. Start and release activators never
        /// keep toggle.
        /// </summary>
        private void ReadOtherActivators(ActivatorType activatorType, reWASDConfigXML_2_1.activator refActivator, Enums.GamepadButton currButton,
            ref MacroSequence macroSequence, ref byte firstMappedKeyByte, ref bool isTurbo, ref bool isToggle, ref string mappingDescription)
        {
            if (refActivator == null)
                return;

            int repeatCount = 1;
            int repeatInterval = 0;
            int delay = 0;

            string mode = "";
            switch (activatorType)
            {
                // Single leaves mode empty, so the check below returns at once. Single presses go
                // through ReadSingleActivator.
                case ActivatorType.Single:
                    break;
                case ActivatorType.Long:
                    mode = ((reWASDConfigXML_2_1.activatorLong)refActivator).mode;
                    break;
                case ActivatorType.Double:
                    mode = ((reWASDConfigXML_2_1.activatorDouble)refActivator).mode;
                    break;
                case ActivatorType.Triple:
                    mode = ((reWASDConfigXML_2_1.activatorTriple)refActivator).mode;
                    break;
                case ActivatorType.Start:
                    // Start and release modes are not plain strings, so they are converted with
                    // ToString before being compared.
                    mode = ((reWASDConfigXML_2_1.activatorStart)refActivator).mode.ToString();
                    break;
                case ActivatorType.Release:
                    mode = ((reWASDConfigXML_2_1.activatorRelease)refActivator).mode.ToString();
                    break;
                default:
                    return;
            }

            // hold_until_release is accepted only for long, double and triple. For start or
            // release it returns with no sequence.
            if (mode == "" || ((mode == "hold_until_release") && (activatorType != ActivatorType.Long && activatorType != ActivatorType.Double && activatorType != ActivatorType.Triple)))
                return;

            var macroSeqType = ConvertToMacroSequenceType(mode, refActivator.times, refActivator.pause1, refActivator.delay, ref isTurbo, ref isToggle, ref repeatCount, ref repeatInterval, ref delay);

            // Toggle is cleared for start and release after decoding, so a toggle mode on them
            // still yields a sequence, just without toggle.
            if (activatorType == ActivatorType.Start || activatorType == ActivatorType.Release)
            {
                isToggle = false;
            }

            // Turbo on a start or release activator returns before macroSequence is assigned. The
            // caller then finds no key byte and no sequence and creates no binding.
            if (isTurbo && activatorType != ActivatorType.Long && activatorType != ActivatorType.Double && activatorType != ActivatorType.Triple)
                return;

            // Unlike the single path, an empty XML description here resets the output to an empty
            // string.
            mappingDescription = !string.IsNullOrEmpty(refActivator.description) ? refActivator.description : "";

            macroSequence = new MacroSequence(currButton, macroSeqType, activatorType);
            macroSequence.RepeatCount = repeatCount;
            macroSequence.RepeatInterval = repeatInterval * 10;

            if (isTurbo)
            {
                macroSequence.TurboDelay = (repeatInterval) * 10;
            }

            // Delay handling matches the single path: values up to 50 are scaled by 10, and
            // anything else falls back to 10.
            if (!string.IsNullOrEmpty(refActivator.delay) && delay <= 50)
            {
                macroSequence.KeyDelaySilentChange = delay * 10;
            }
            else
            {
                macroSequence.KeyDelaySilentChange = 10;
            }

            // Same shared index space across keys, rumbles, pauses and breaks as in
            // ReadSingleActivator.
            int activatorArraySize = refActivator.key.Count + refActivator.rumble.Count + refActivator.pause.Count + refActivator.@break.Count;

            if (activatorArraySize == 0)
                return;

            for (int i = 0; i < activatorArraySize; ++i)
            {
                // As in the single path, a rumble at position 0 is not added as a step.
                if (IsRumbleInActivatorExist(i, refActivator.rumble) && i > 0)
                {
                    bool isZeroRumble = false;
                    uint rumbleDuration = 0;
                    byte rumbleLeftTriggerSpeed = 0;
                    byte rumbleRightTriggerSpeed = 0;
                    byte rumbleLeftMotorSpeed = 0;
                    byte rumbleRightMotorSpeed = 0;
                    ReadRumble(GetRumbleInActivator(i, refActivator.rumble), ref isZeroRumble, ref rumbleDuration, ref rumbleLeftMotorSpeed, ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
                    macroSequence.Add(new MacroRumble(rumbleDuration * 10, rumbleLeftMotorSpeed, rumbleRightMotorSpeed, rumbleLeftTriggerSpeed, rumbleRightTriggerSpeed));
                }
                else if (IsBreakInActivatorExist(i, refActivator.@break))
                {
                    // A break disables turbo and toggle and resets repeat, exactly as for the
                    // single press.
                    if ((isTurbo || isToggle))
                    {
                        isTurbo = false;
                        isToggle = false;
                        macroSequence.RepeatCount = 1;
                        macroSequence.RepeatInterval = 0;
                    }

                    macroSequence.Add(new MacroBreak());
                }
                else if (IsPauseInActivatorExist(i, refActivator.pause))
                {
                    // Example: a pause value of 12 becomes a 120 step. An adjacent pause of 8
                    // would grow it to 200 through the merge below.
                    UInt32 macroPauseDuration = Convert.ToUInt32(GetPauseInActivator(i, refActivator.pause).value);
                    if (macroPauseDuration > 0)
                    {
                        if (i > 0 && IsPauseInActivatorExist(i - 1, refActivator.pause)) // consecutive pauses are merged into one
                        {
                            BaseMacro bolMacro = macroSequence.LastOrDefault();
                            if ((bolMacro != null) && (bolMacro.IsPause))
                                ((MacroPause)bolMacro).Duration += macroPauseDuration * 10;
                        }
                        else
                            macroSequence.Add(new MacroPause(macroPauseDuration * 10));
                    }
                }
                else if (IsKeyInActivatorExist(i, refActivator.key))
                {
                    reWASDConfigXML_2_1.activatorKey keyItem = GetKeyInActivator(i, refActivator.key);
                    byte currKeyByte = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyItem.name.ToString() || item.AltDescription == keyItem.name.ToString()));

                    // A lone key, or a leading rumble plus one key, is returned as the plain key
                    // byte, and the sequence is left empty.
                    if ((((i == 0) && (activatorArraySize == 1))) ||
                        (((i == 1) && (activatorArraySize == 2)) && IsRumbleInActivatorExist(0, refActivator.rumble)))
                    {
                        firstMappedKeyByte = currKeyByte;
                        return;
                    }
                    else
                    {
                        // A down/up pair of the same key, with fewer than 2 repeats, collapses to
                        // a held plain key.
                        if (i == 0 && activatorArraySize == 2)
                        {
                            reWASDConfigXML_2_1.activatorKey keyItem2 = GetKeyInActivator(1, refActivator.key);
                            if (keyItem2 != null)
                            {
                                byte currKeyByte2 = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyItem2.name.ToString() || item.AltDescription == keyItem2.name.ToString()));
                                if (currKeyByte == currKeyByte2 && (keyItem.action == reWASDConfigXML_2_1.activatorKeyAction.down) && (keyItem2.action == reWASDConfigXML_2_1.activatorKeyAction.up) && (macroSequence.RepeatCount < 2))
                                {
                                    macroSequence.MacroSequenceType = Enums.MacroSequenceType.HoldUntilRelease;
                                    firstMappedKeyByte = currKeyByte;
                                    return;
                                }
                            }
                        }

                        // The down/up collapse also applies with a rumble at position 0, the pair
                        // being read from positions 1 and 2.
                        if (i == 1 && activatorArraySize == 3 && IsRumbleInActivatorExist(0, refActivator.rumble))
                        {
                            reWASDConfigXML_2_1.activatorKey keyItem2 = GetKeyInActivator(2, refActivator.key);
                            if (keyItem2 != null)
                            {
                                byte currKeyByte2 = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyItem2.name.ToString() || item.AltDescription == keyItem2.name.ToString()));
                                if (currKeyByte == currKeyByte2 && (keyItem.action == reWASDConfigXML_2_1.activatorKeyAction.down) && (keyItem2.action == reWASDConfigXML_2_1.activatorKeyAction.up) && (macroSequence.RepeatCount < 2))
                                {
                                    macroSequence.MacroSequenceType = Enums.MacroSequenceType.HoldUntilRelease;
                                    firstMappedKeyByte = currKeyByte;
                                    return;
                                }
                            }
                        }

                        // Actions that do not map to a valid MacroKeyType add no step.
                        MacroKeyType keyActionType = ConvertActivatorKeyAction(keyItem.action);

                        if (keyActionType != MacroKeyType.InvalidType)
                        {
                            MacroKeyBinding newMacro = new MacroKeyBinding(currKeyByte, keyActionType);
                            macroSequence.Add(newMacro);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stores a binding for each of the long, double, triple, start and release activators
        /// present in the button's XML mapping. It loops over every ActivatorType value. Types with
        /// no matching XML element, including Single, leave currActivator null and are skipped.
        /// Every iteration starts from a zero key byte, a null sequence and cleared flags and
        /// description, so nothing carries over between activator types.
        /// </summary>
        private void ReadButtonOtherActivators(
            ref BaseXBBindingCollection bindings,
            reWASDConfigXML_2_1.button buttomItem,
            Enums.GamepadButton button,
            GamepadButtonDescription curButtonDescription,
            string mappingDescription)
        {
            foreach (ActivatorType activatorType in Enum.GetValues(typeof(ActivatorType)))
            {
                byte firstMappedKeyByte = 0;
                MacroSequence macroSequence = null;
                bool isTurbo = false;
                bool isToggle = false;
                reWASDConfigXML_2_1.activator currActivator = null;
                // Clearing the description per type stops a description read for one activator
                // from being stored on the next.
                mappingDescription = "";
                if (activatorType == ActivatorType.Long)
                {
                    if (buttomItem.mapping.activators?.@long != null)
                        currActivator = buttomItem.mapping.activators?.@long;
                }

                if (activatorType == ActivatorType.Double)
                {
                    if (buttomItem.mapping.activators?.@double != null)
                        currActivator = buttomItem.mapping.activators?.@double;
                }

                if (activatorType == ActivatorType.Triple)
                {
                    if (buttomItem.mapping.activators?.triple != null)
                        currActivator = buttomItem.mapping.activators?.triple;
                }

                if (activatorType == ActivatorType.Start)
                {
                    if (buttomItem.mapping.activators?.start != null)
                        currActivator = buttomItem.mapping.activators?.start;
                }

                if (activatorType == ActivatorType.Release)
                {
                    if (buttomItem.mapping.activators?.release != null)
                        currActivator = buttomItem.mapping.activators?.release;
                }

                if (currActivator != null && activatorType != ActivatorType.Single)
                {
                    ReadOtherActivators(activatorType, currActivator, button, ref macroSequence, ref firstMappedKeyByte, ref isTurbo, ref isToggle, ref mappingDescription);

                    // Keys are fixed up before validity is checked, the same order as for the
                    // single press.
                    macroSequence?.FixMacroSequenceKeys();

                    // As for the single press, a plain key or a valid macro sequence creates a binding.
                    if (firstMappedKeyByte != 0 || (macroSequence != null && macroSequence.IsMacroSequenceValid(false)))
                    {
                        bindings[button].ActivatorXBBindingDictionary[activatorType] = new ActivatorXBBinding(
                            curButtonDescription.Button,
                            activatorType,
                            macroSequence, KeyScanCodeV2.GetKeyScanCodeByIndex(firstMappedKeyByte), mappingDescription);

                        // Turbo and toggle are stored on the dictionary entry for this activator
                        // type. The single path uses the SingleActivator property instead.
                        bindings[button].ActivatorXBBindingDictionary[activatorType].SetIsTurboLocal(isTurbo);
                        bindings[button].ActivatorXBBindingDictionary[activatorType].SetIsToggleLocal(isToggle);
                        bindings[button].ActivatorXBBindingDictionary[activatorType].turboFlagForCompiler = isTurbo;
                        bindings[button].ActivatorXBBindingDictionary[activatorType].toggleFlagForCompiler = isToggle;

                        if (isTurbo || isToggle)
                        {
                            // Turbo is kept only for long, double and triple. In these cases
                            // macroSequence is non-null, since ReadOtherActivators assigns it
                            // before any key byte can be set.
                            if (isTurbo && (activatorType == ActivatorType.Long || activatorType == ActivatorType.Double || activatorType == ActivatorType.Triple))
                            {
                                bindings[button].ActivatorXBBindingDictionary[activatorType].TurboDelay = (uint)macroSequence.TurboDelay;
                            }

                            // In turbo or toggle mode the stored sequence runs once with no
                            // interval, because repetition comes from the mode itself. Unlike the
                            // single path, a plain key with an empty sequence is not switched to
                            // HoldUntilRelease here.
                            bindings[button].ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatCount = 1;
                            bindings[button].ActivatorXBBindingDictionary[activatorType].MacroSequence.RepeatInterval = 0;
                        }
                    }

                    // A non-empty description from the XML activator is applied to this type's
                    // entry in the dictionary.
                    if (!string.IsNullOrEmpty(mappingDescription))
                        bindings[button].ActivatorXBBindingDictionary[activatorType].Description = mappingDescription;
                }
            }

        }

        #endregion
    }

    #endregion
}
