/*
 * Writes one button's activator bindings into the version 2.1 XML model. For each entry in the
 * binding's activator dictionary it builds the matching long, double, triple, start or release
 * element under the button's mapping and fills in its mode, repeat, turbo and delay attributes.
 * Entries with nothing to write, and entries flagged as single activators, are skipped before the
 * activators container is created. A binding with no macro but a virtual mapping is written as one
 * key or a down/up pair. A macro sequence is walked item by item into separate key, pause, break
 * and rumble lists, and one running counter, reset for each activator, gives every written element
 * an order value so the lists read back as one sequence.
 */
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.Infrastructure.XML {
    public partial class reWASDconfigWrapper_2_1 {
        /// <summary>
        /// Returns without writing when the XML button is null. Otherwise it changes
        /// currButton.mapping in place, replacing any long, double, triple, start or release
        /// element already there for each activator it writes. A continue inside the switch
        /// statements below moves to the next dictionary entry, because in C# continue applies to
        /// the enclosing loop, not the switch.
        /// </summary>
        private void WriteMappedButtonActivators(reWASDConfigXML_2_1.button currButton, XBBinding binding) {
            if (currButton == null) {
                return;
            }

            // Each dictionary entry becomes at most one activator element. Entries whose activator
            // type is not Long, Double, Triple, Start or Release reach the default case and are
            // skipped.
            foreach (KeyValuePair<ActivatorType, ActivatorXBBinding> pair in binding.ActivatorXBBindingDictionary) {
                // Order counter for this activator only. Keys, pauses, breaks and rumbles all take
                // the next value from it, so their separate XML lists interleave into one
                // sequence; because it restarts at zero for each entry, orders never carry over
                // from an earlier activator.
                int key_count = 0;

                // An entry with no macro items, no virtual mapping and no description has nothing
                // to write, so it creates no element and no activators container.
                if (pair.Value.MacroSequence.Count == 0 && !pair.Value.IsVirtualMappingPresent && !pair.Value.IsDescriptionPresent)
                {
                    continue;
                }
                
                if (pair.Value.MacroSequence.IsSingleActivator) {
                    continue;
                }

                // FixMacroSequenceKeys runs before any later line reads the sequence, so the type,
                // count and items used below are the ones it leaves.
                if (pair.Value.MacroSequence.Count > 0) {
                    pair.Value.MacroSequence.FixMacroSequenceKeys();
                }

                // The container is created only once an entry has passed the checks above.
                if (currButton.mapping.activators == null) {
                    currButton.mapping.activators = new reWASDConfigXML_2_1.activators();
                }

                reWASDConfigXML_2_1.activator activator = null;
                // Starts as Onetime. A non-empty macro replaces it with its own type, and an empty
                // macro may change it below based on the mapped key.
                MacroSequenceType macroSequenceType = MacroSequenceType.Onetime;

                if (pair.Value.MacroSequence.Count > 0)
                {
                    macroSequenceType = pair.Value.MacroSequence.MacroSequenceType;
                }

                if (pair.Value.MacroSequence.Count == 0)
                {
                    // MappedKey is cast with as, so a value of another type gives null and, like
                    // NoMap, leaves the type at Onetime. For a real key, Long, Double and Triple
                    // become HoldUntilRelease and every other type stays Onetime; for example, a
                    // Long press mapped to one key is later written as a down key and an up key.
                    var key = pair.Value.MappedKey as KeyScanCodeV2;
                    if (key != null && key != KeyScanCodeV2.NoMap) {
                        if (pair.Value.MacroSequence.ActivatorType == ActivatorType.Long || pair.Value.MacroSequence.ActivatorType == ActivatorType.Double || pair.Value.MacroSequence.ActivatorType == ActivatorType.Triple) {
                            macroSequenceType = MacroSequenceType.HoldUntilRelease;
                        }
                        else {
                            macroSequenceType = MacroSequenceType.Onetime;
                        }
                    }
                }

                // Creates the element for the activator type and stores it both in the button's
                // container and in the local variable, so writes through either reference reach
                // the same object.
                switch (pair.Value.MacroSequence.ActivatorType) {
                    case ActivatorType.Long:
                        activator = (currButton.mapping.activators.@long = new reWASDConfigXML_2_1.activatorLong());
                        break;
                    case ActivatorType.Double:
                        activator = (currButton.mapping.activators.@double = new reWASDConfigXML_2_1.activatorDouble());
                        break;
                    case ActivatorType.Triple:
                        activator = (currButton.mapping.activators.triple = new reWASDConfigXML_2_1.activatorTriple());
                        break;
                    case ActivatorType.Start:
                        // Because && binds tighter than ||, Start is skipped when the macro is a
                        // non-empty Onetime sequence or when the turbo flag is set. Release below
                        // follows the same rule.
                        if (pair.Value.MacroSequence.Count > 0 && pair.Value.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime || pair.Value.turboFlagForCompiler) {
                            continue;
                        }
                        activator = (currButton.mapping.activators.start = new reWASDConfigXML_2_1.activatorStart());
                        break;
                    case ActivatorType.Release:
                        if (pair.Value.MacroSequence.Count > 0 && pair.Value.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime || pair.Value.turboFlagForCompiler) {
                            continue;
                        }

                        activator = (currButton.mapping.activators.release = new reWASDConfigXML_2_1.activatorRelease());
                        break;
                    default:
                        continue;
                }

                // Always true at this point, since every case of the switch either assigns an
                // element or continues.
                if (activator != null) {
                    if (!string.IsNullOrEmpty(pair.Value.Description)) {
                        activator.description = pair.Value.Description;
                    }
                    
                    // Long, Double and Triple take a string mode, while Start and Release take an
                    // enum mode. In both branches a onetime mode also sets the expert flag.
                    if (pair.Value.MacroSequence.ActivatorType == ActivatorType.Long || pair.Value.MacroSequence.ActivatorType == ActivatorType.Double || pair.Value.MacroSequence.ActivatorType == ActivatorType.Triple) {
                        string regimType = ConvertMacroSequenceType(pair.Value.MacroSequence.ActivatorType, macroSequenceType, pair.Value.turboFlagForCompiler, pair.Value.toggleFlagForCompiler, pair.Value.MacroSequence.RepeatCount);

                        // An empty mode string ends work on this entry, and the element attached
                        // above keeps only its description.
                        if (regimType == "") {
                            continue;
                        }

                        switch (pair.Value.MacroSequence.ActivatorType) {
                            case ActivatorType.Long:
                                currButton.mapping.activators.@long.mode = regimType;
                                if (regimType == "onetime") {
                                    currButton.mapping.activators.@long.expert = true;
                                }
                                break;
                            case ActivatorType.Double:
                                currButton.mapping.activators.@double.mode = regimType;
                                if (regimType == "onetime") {
                                    currButton.mapping.activators.@double.expert = true;
                                }
                                break;
                            case ActivatorType.Triple:
                                currButton.mapping.activators.triple.mode = regimType;
                                if (regimType == "onetime") {
                                    currButton.mapping.activators.triple.expert = true;
                                }

                                break;
                            default:
                                continue;
                        }
                    }
                    else {
                        // Start, Release
                        reWASDConfigXML_2_1.activatorBaseModes mode = ConvertMacroSequenceTypeActivator(pair.Value.MacroSequence.ActivatorType, macroSequenceType, pair.Value.turboFlagForCompiler, pair.Value.toggleFlagForCompiler, pair.Value.MacroSequence.RepeatCount);

                        // Start and Release share the base mode enum, so expert is set through the
                        // local reference and mode through the typed field.
                        if (mode == reWASDConfigXML_2_1.activatorBaseModes.onetime) {
                            activator.expert = true;
                        }

                        switch (pair.Value.MacroSequence.ActivatorType) {
                            case ActivatorType.Start:
                                currButton.mapping.activators.start.mode = mode;
                                break;
                            case ActivatorType.Release:
                                currButton.mapping.activators.release.mode = mode;
                                break;

                            default:
                                continue;
                        }
                    }

                    // Repeat count and interval are written only when neither turbo nor toggle is
                    // set. Turbo writes its own delay into pause1 instead, and toggle alone writes
                    // neither.
                    if (!pair.Value.turboFlagForCompiler && !pair.Value.toggleFlagForCompiler)
                    {
                        if (pair.Value.MacroSequence.IsOnetime && pair.Value.MacroSequence.RepeatCount > 1)
                        {
                            // Only counts above one are written, capped at 9999: a RepeatCount of
                            // 12000 is stored as "9999", and 1 leaves times unset.
                            activator.times = pair.Value.MacroSequence.RepeatCount <= 9999 ? pair.Value.MacroSequence.RepeatCount.ToString() : 9999.ToString();
                        }

                        if (pair.Value.MacroSequence.IsOnetime && pair.Value.MacroSequence.RepeatInterval > 0)
                        {
                            // The interval is stored divided by ten using integer division and is
                            // capped at 255: 1234 gives "123", and any value over 2550 gives
                            // "255".
                            if (pair.Value.MacroSequence.RepeatInterval <= 2550)
                            {
                                var repeatPause = pair.Value.MacroSequence.RepeatInterval / 10;
                                activator.pause1 = repeatPause.ToString();
                            }
                            else
                            {
                                activator.pause1 = 255.ToString();
                            }
                        }
                    }
                    else if (pair.Value.turboFlagForCompiler)
                    {
                        // A TurboDelay from 1 to 60000 is stored divided by ten, so 250 gives
                        // "25". Values outside that range leave pause1 unset.
                        if (pair.Value.TurboDelay > 0 && pair.Value.TurboDelay <= 60000)
                        {
                            var turboPause = pair.Value.TurboDelay / 10;
                            activator.pause1 = turboPause.ToString();
                        }
                    }
                        
                    // The key delay is skipped for a lone virtual mapping (no macro, a virtual
                    // mapping present and a key other than NoInheritance) and for a
                    // HoldUntilRelease macro. In all other cases a KeyDelay from 1 to 500 is
                    // divided by ten, so 45 gives "4".
                    if ((pair.Value.MacroSequence.Count != 0 || !pair.Value.IsVirtualMappingPresent || pair.Value.MappedKey == KeyScanCodeV2.NoInheritance) && (pair.Value.MacroSequence.Count == 0 || !pair.Value.MacroSequence.IsHoldUntilRelease)) {
                        if (pair.Value.MacroSequence.KeyDelay > 0 && pair.Value.MacroSequence.KeyDelay <= 500)
                        {
                            int keyPause = pair.Value.MacroSequence.KeyDelay / 10;
                            activator.delay = keyPause.ToString();
                        }
                    }

                        //Без макроса в активаторе используется маппинг одной кнопки
                        if (pair.Value.MacroSequence.Count == 0 && pair.Value.IsVirtualMappingPresent) {
                        // Reached for an activator with no macro but a virtual mapping.
                        // NoInheritance only sets disable_copying on the whole button mapping and
                        // adds no key.
                        if (pair.Value.MappedKey == KeyScanCodeV2.NoInheritance) {
                            currButton.mapping.disable_copying = true;
                        }
                        else {
                            KeyScanCodeV2 keyScanCode = pair.Value.MappedKey as KeyScanCodeV2;

                            string keyName = "";
                            // The digital name lookup is tried first and the analog one only if it
                            // fails. A key that neither lookup recognizes is not written.
                            if (keyScanCode != null && (GetDigitalMappingKeyString(keyScanCode, ref keyName) || GetAnalogMappingKeyString(keyScanCode, ref keyName))) {
                                // key_count is still zero here, so this key always gets order 0.
                                var currKey = new reWASDConfigXML_2_1.activatorKey() { order = key_count.ToString() };//порядковый номер макроса в активаторе

                                /* если не onetime = добавлять keyup */
                                if (macroSequenceType != MacroSequenceType.Onetime)
                                {
                                    // For a non-Onetime type, such as HoldUntilRelease from a Long
                                    // press, the key is written as an explicit down with order 0
                                    // followed by an up with order 1. A Onetime key gets no action
                                    // and is the only key written.
                                    currKey.action = reWASDConfigXML_2_1.activatorKeyAction.down;
                                }

                                currKey.name = keyName;

                                if (activator != null) {
                                    activator.key.Add(currKey);
                                    key_count++;
                                }

                                if (macroSequenceType != MacroSequenceType.Onetime)
                                {
                                    var currKeyUp = new reWASDConfigXML_2_1.activatorKey() { order = key_count.ToString(), action = reWASDConfigXML_2_1.activatorKeyAction.up, name = keyName};

                                    if (activator != null) {
                                        activator.key.Add(currKeyUp);
                                        key_count++;
                                    }
                                }
                            }
                        }
                    }
                    }
                    // Runs for every entry, including entries with no macro items, where the loop
                    // body never executes.
                    for (int i = 0; i < pair.Value.MacroSequence.Count; i++) {
                        if (pair.Value.MacroSequence[i].IsKeyBinding) {
                            var keyBinding = (MacroKeyBinding)pair.Value.MacroSequence[i];
                            // Invalid scan codes and NoInheritance are dropped without using an
                            // order number.
                            if (KeyScanCodeV2.IsValid(keyBinding.KeyScanCode)) {
                                KeyScanCodeV2 keyScanCode = keyBinding.KeyScanCode;

                                if (keyScanCode != KeyScanCodeV2.NoInheritance) {
                                    string keyName = "";
                                    if (GetDigitalMappingKeyString(keyScanCode, ref keyName) || GetAnalogMappingKeyString(keyScanCode, ref keyName)) {
                                        if (activator != null) {
                                            var currKey = new reWASDConfigXML_2_1.activatorKey();

                                            // In onetime macros only Down keys get an order.
                                            // Keys left without an order are dropped at the check
                                            // below.
                                            if (pair.Value.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime) {
                                                if (keyBinding.MacroKeyType == MacroKeyType.Down) {
                                                    currKey.order = key_count.ToString();
                                                }
                                            }
                                            else {//Для не onetime режимов указываем действия явно (+ прописывается порядковость key-action в активаторе)
                                                // SingleDown and Up keys are written only outside
                                                // Onetime mode. Any other key type gets no order
                                                // here and is dropped by the check below.
                                                if (keyBinding.MacroKeyType == MacroKeyType.Down) {
                                                    currKey.action = reWASDConfigXML_2_1.activatorKeyAction.down;
                                                    currKey.order = key_count.ToString();
                                                }
                                                else if (keyBinding.MacroKeyType == MacroKeyType.SingleDown) {
                                                    currKey.action = reWASDConfigXML_2_1.activatorKeyAction.single_down;
                                                    currKey.order = key_count.ToString();
                                                }
                                                else if (keyBinding.MacroKeyType == MacroKeyType.Up) {
                                                    currKey.action = reWASDConfigXML_2_1.activatorKeyAction.up;
                                                    currKey.order = key_count.ToString();
                                                }
                                            }


                                            // Only keys that received an order are written and
                                            // counted, so dropped keys leave no gap: with no
                                            // earlier items, Down, Up, Down in a Onetime macro
                                            // gives orders 0 and 1.
                                            if (!string.IsNullOrEmpty(currKey.order)) {
                                                currKey.name = keyName;
                                                activator.key.Add(currKey);
                                                key_count++;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (pair.Value.MacroSequence[i].IsPause) {
                            if (activator != null)
                            {
                                var macroPause = (MacroPause)pair.Value.MacroSequence[i];

                                var currPause = new reWASDConfigXML_2_1.activatorPause();
                                // Zero-length pauses are skipped without using an order number.
                                // Durations are stored divided by ten, so 250 gives "25".
                                if (macroPause.Duration > 0)
                                {
                                    uint tmpPause = macroPause.Duration / 10;

                                    currPause.value = tmpPause.ToString();
                                    currPause.order = key_count.ToString();

                                    // A pause directly after another pause is merged into the
                                    // pause holding order key_count - 1, and the counter does not
                                    // advance: pauses of 100 and 50 become one pause of "15". When
                                    // the lookup returns null, a new pause element is added
                                    // instead.
                                    reWASDConfigXML_2_1.activatorPause _pause = (i > 0 && pair.Value.MacroSequence[i - 1].IsPause) ? GetPauseInActivator(key_count - 1, activator.pause) : null;
                                    if (_pause != null)
                                    {
                                        uint _tmpPause = Convert.ToUInt32(_pause.value);
                                        _tmpPause += tmpPause;

                                        _pause.value = _tmpPause.ToString();
                                    }
                                    else
                                    {
                                        activator.pause.Add(currPause);
                                        key_count++;
                                    }
                                }
                            }
                        }

                        // In a non-Onetime macro a break ends the walk, so no later item is
                        // written. In a Onetime macro it becomes a break element with the next
                        // order.
                        if (pair.Value.MacroSequence[i].IsBreak) {
                            if (pair.Value.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime) {
                                break;
                            }

                            if (activator != null) {
                                var currBreak = new reWASDConfigXML_2_1.activatorBreak() { order = key_count.ToString() };
                                activator.@break.Add(currBreak);
                                key_count++;
                            }
                        }

                        // The first item is written as a rumble only when the binding itself is
                        // not flagged as rumble. Rumble items at later positions are always
                        // written.
                        if ((i == 0 && !pair.Value.IsRumble && pair.Value.MacroSequence[0].IsRumble) || (i > 0 && pair.Value.MacroSequence[i].IsRumble))
                        {
                            if (activator != null)
                            {
                                var macroRumble = (MacroRumble)pair.Value.MacroSequence[i];

                                var currRumble = new reWASDConfigXML_2_1.activatorRumble();
                                // Zero-length rumbles are skipped. The duration is divided by ten
                                // and capped at 255, so 3000 becomes 300 and is stored as "255".
                                if (macroRumble.Duration > 0)
                                {
                                    uint tmpRumble = macroRumble.Duration / 10;
                                    if (tmpRumble > 255)
                                    {
                                        tmpRumble = 255;
                                    }

                                    // Each of the four amplitudes is added only when it is from 1
                                    // to 100. A channel outside that range is left out, and a
                                    // rumble with no channels still gets its duration and order.
                                    if (macroRumble.TriggerLeft > 0 && macroRumble.TriggerLeft <= 100)
                                    {
                                        reWASDConfigXML_2_1.rumbleAmplitude rumbleValue = new reWASDConfigXML_2_1.rumbleAmplitude() { name = reWASDConfigXML_2_1.rumbleAmplitudeName.trigger_left, value = macroRumble.TriggerLeft.ToString() };
                                        currRumble.amplitude.Add(rumbleValue);
                                    }

                                    if (macroRumble.TriggerRight > 0 && macroRumble.TriggerRight <= 100)
                                    {
                                        reWASDConfigXML_2_1.rumbleAmplitude rumbleValue = new reWASDConfigXML_2_1.rumbleAmplitude() { name = reWASDConfigXML_2_1.rumbleAmplitudeName.trigger_right, value = macroRumble.TriggerRight.ToString() };
                                        currRumble.amplitude.Add(rumbleValue);
                                    }

                                    if (macroRumble.MotorLeft > 0 && macroRumble.MotorLeft <= 100)
                                    {
                                        reWASDConfigXML_2_1.rumbleAmplitude rumbleValue = new reWASDConfigXML_2_1.rumbleAmplitude() { name = reWASDConfigXML_2_1.rumbleAmplitudeName.motor_left, value = macroRumble.MotorLeft.ToString() };
                                        currRumble.amplitude.Add(rumbleValue);
                                    }

                                    if (macroRumble.MotorRight > 0 && macroRumble.MotorRight <= 100)
                                    {
                                        reWASDConfigXML_2_1.rumbleAmplitude rumbleValue = new reWASDConfigXML_2_1.rumbleAmplitude() { name = reWASDConfigXML_2_1.rumbleAmplitudeName.motor_right, value = macroRumble.MotorRight.ToString() };
                                        currRumble.amplitude.Add(rumbleValue);
                                    }

                                    currRumble.duration.value = tmpRumble.ToString();
                                    currRumble.order = key_count.ToString();
                                    activator.rumble.Add(currRumble);
								    key_count++;
                                }
                            }
                        }
                }
            }
        }
    }
}
