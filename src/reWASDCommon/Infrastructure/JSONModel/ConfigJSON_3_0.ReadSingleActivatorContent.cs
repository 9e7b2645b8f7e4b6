/*
 * Converts one activator mapping from a 3.0 configuration JSON into either a directly mapped key
 * or a filled macro sequence. It first reads the activator's mode, repeat, pause and delay values
 * through ConvertToMacroSequenceType. It scales them by 10 when IsConvertPauseUnitsToMs says so,
 * writes them onto the sequence and copies any jump-to-layer data. It then walks the macro entries
 * in order and turns rumble, break, pause, gamepad, keyboard, mouse and user-command entries into
 * sequence items. Some entry patterns instead end the method early by setting mappedKey: a lone
 * key, or a Down/Up pair of one key, which also switches the sequence to HoldUntilRelease. Stick
 * compensation values from all entries of a one-time sequence are gathered into one item and
 * appended after the loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils.Extensions;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.Infrastructure.JSONModel
{
    // ReSharper disable once InconsistentNaming
    public partial class ConfigJSON_3_0 
    {
        /// <summary>
        /// Reads the content of the activator from given configuration.
        /// </summary>
        /// <param name="rewasdJson">The rewasd json.</param>
        /// <param name="single">The single.</param>
        /// <param name="macroSequence">The macro sequence.</param>
        /// <param name="mappedKey">The mapped key.</param>
        /// <param name="jumpToLayer">The jump to layer.</param>
        /// <param name="turboFlag">if set to <c>true</c> [turbo flag].</param>
        /// <param name="toggleFlag">if set to <c>true</c> [toggle flag].</param>
        /// <param name="mappingDescription">The mapping description.</param>
        private void ReadSingleActivatorContent(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson,
            reWASDConfigJSON_3_0.Mapping single, MacroSequence macroSequence, ref BaseRewasdMapping mappedKey,
            ref reWASDConfigJSON_3_0.JumpToLayer jumpToLayer, ref bool turboFlag, ref bool toggleFlag,
            ref String mappingDescription)
        {
            // Returns before touching any ref argument, so the caller's turbo, toggle,
            // jump-to-layer, description and mapped key keep the values they came in with.
            if (single is null || macroSequence is null)
                return;

            // Start values for one run, no repeat interval and no delay between macros; they go to
            // ConvertToMacroSequenceType by ref, which may overwrite them.
            int repeatCount = 1;
            int repeatInterval = 0;
            int delayBetweenMacro = 0;
            // Evaluated once and reused below for the repeat interval, the delay between macros,
            // rumble durations and pause lengths, so every timing in one activator is scaled the
            // same way.
            var convertPauseUnitsToMs = IsConvertPauseUnitsToMs(ref rewasdJson);

            // A null or empty description leaves the caller's mappingDescription unchanged instead
            // of blanking it.
            if (!String.IsNullOrEmpty(single.Description))
            {
                mappingDescription = single.Description;
            }

            // Each argument goes through a null-conditional chain, so a mapping with no condition,
            // mask, activator or params passes null for that value and the ref outputs carry the
            // result.
            ConvertToMacroSequenceType(single.Condition?.Mask?.Activator?.Mode,
                single.Condition?.Mask?.Activator?.Params?.times, single.Condition?.Mask?.Activator?.Params?.pause,
                single.Condition?.Mask?.Activator?.Params?.delay,
                ref turboFlag, ref toggleFlag, ref repeatCount, ref repeatInterval, ref delayBetweenMacro);

            // When pause units need converting, both values are multiplied by 10, so a stored
            // interval of 5 becomes 50 and a delay of 3 becomes 30.
            if (convertPauseUnitsToMs)
            {
                repeatInterval *= 10;
                delayBetweenMacro *= 10;
            }

            // These values are written before the loop because the shortcut checks below read
            // RepeatCount, and a Break entry may later reset both.
            macroSequence.RepeatCount = repeatCount;
            macroSequence.RepeatInterval = repeatInterval;

            // In turbo mode the repeat interval also serves as the turbo delay.
            if (turboFlag)
            {
                macroSequence.TurboDelay = repeatInterval;
            }

            // A missing delay makes the nullable comparison false, so 10 is used; so does a delay
            // above 500 after scaling, e.g. a delay of 60 that becomes 600 under conversion.
            if (single.Condition?.Mask?.Activator?.Params?.delay >= 0 && delayBetweenMacro <= 500)
            {
                macroSequence.KeyDelaySilentChange = delayBetweenMacro;
            }
            else
            {
                macroSequence.KeyDelaySilentChange = 10;
            }

            // A new JumpToLayer object is built from the source and stored in the ref argument;
            // when the mapping has none, the caller's jumpToLayer is left as it was.
            if (single.JumpToLayer is not null)
            {
                jumpToLayer = new reWASDConfigJSON_3_0.JumpToLayer()
                {
                    Layer = single.JumpToLayer.Layer
                };
                
                // The pattern test fails for a null delay, so Delay stays unset and Postpone is
                // never copied without a delay.
                if (single.JumpToLayer.Delay is >= 0)
                {
                    jumpToLayer.Delay = single.JumpToLayer.Delay;

                    if (single.JumpToLayer.Postpone is true)
                    {
                        jumpToLayer.Postpone = true;
                    }
                }
            }

            // A null list and an empty list both give a count of zero.
            int macrosCount = 0;
            if (single.Macros?.Count > 0)
            {
                macrosCount = single.Macros.Count;
            }

            // With no entries the method ends after the settings above are applied; mappedKey is
            // not assigned and the sequence gets no items.
            if (macrosCount == 0)
            {
                return;
            }

            // A compensation collector exists only for one-time sequences; for any other type it
            // stays null and compensated stick entries are added as ordinary stick items instead.
            MacroGamepadStickCompensation macroGamepadStickCompensation = null;
            if (macroSequence.MacroSequenceType == MacroSequenceType.Onetime)
            {
                macroGamepadStickCompensation = new MacroGamepadStickCompensation(MacroKeyType.Down);
            }

            // Only an explicit true counts; while it is set, every direct-mapping shortcut below
            // for gamepad, keyboard and mouse entries is skipped, though user commands still map
            // directly.
            var leftStickMacroUsed = single.Condition?.Mask?.Activator?.Params?.macro == true;
            for (var i = 0; i < macrosCount; i++)
            {
                // Always reads entry 0, not entry i. A rumble object at index 0 without the Macro
                // flag is not turned into a rumble item; the shortcut checks below then treat
                // index 1 as the first real entry.
                var rumblePresent = single.Macros[0].Rumble?.Macro == true;
                // Despite the variable name, this holds the entry's rumble data.
                var mouse = single.Macros[i].Rumble;
                if (mouse != null)
                {
                    //with rumble or without
                    if (i > 0 || (i == 0 && rumblePresent))
                    {
                        // this is all rumble for current macro sequence
                        var isRightVibration = false;
                        var durationMs = (uint)0;
                        byte smallStrength = 0;
                        byte largeStrength = 0;
                        byte leftTriggerStrength = 0;
                        byte rightTriggerStrength = 0;
                        // Reached for every rumble entry after the first, and for the first only
                        // when it has the Macro flag; the helper fills the duration, side flag and
                        // four strengths through its ref arguments.
                        ReadGamepadRumble(mouse, ref isRightVibration, ref durationMs, ref leftTriggerStrength,
                            ref rightTriggerStrength, ref smallStrength, ref largeStrength);

                        // Only the duration is scaled by 10 under pause conversion; strengths pass
                        // through unchanged, and the side flag read above is not passed on.
                        macroSequence.Add(new MacroRumble(convertPauseUnitsToMs ? durationMs*10 : durationMs,
                            leftTriggerStrength, rightTriggerStrength, smallStrength, largeStrength));
                        // A rumble entry produces only the rumble item, so the break, pause and
                        // input checks are skipped for it.
                        continue;
                    }
                }

                // A break cancels turbo and toggle through the ref flags, so the caller sees them
                // cleared, and forces a single run with no interval before the break item is
                // added.
                if (single.Macros[i].Break is not null)
                {
                    if (turboFlag || toggleFlag)
                    {
                        turboFlag = false;
                        toggleFlag = false;
                        macroSequence.RepeatCount = 1;
                        macroSequence.RepeatInterval = 0;
                    }

                    macroSequence.Add(new MacroBreak());
                }
                else
                {
                    var pause = single.Macros[i].Pause;
                    if (pause is not null)
                    {
                        // Under conversion a stored pause of 7 becomes 70.
                        var pauseDuration = Convert.ToUInt32(pause.Value);
                        if (convertPauseUnitsToMs)
                        {
                            pauseDuration *= 10;
                        }

                        // Pauses of zero length produce no item.
                        if (pauseDuration > 0)
                        {
                            // A pause right after another pause entry is merged into the previous
                            // pause item: stored pauses 5 then 3 under conversion become one item
                            // of 50 + 30 = 80.
                            if (i > 0 && single.Macros[i-1].Pause != null)
                            {
                                var pause1 = macroSequence.LastOrDefault();
                                // The merge happens only when the last item really is a pause;
                                // otherwise this pause adds nothing.
                                if (pause1 is not null && pause1.IsPause)
                                {
                                    ((MacroPause)pause1).Duration += pauseDuration;
                                }
                            }
                            else
                            {
                                macroSequence.Add(new MacroPause(pauseDuration));
                            }
                        }
                    }
                    else
                    {
                        var gamepad = single.Macros[i].Gamepad;
                        if (gamepad is not null)
                        {
                            // Applied before the index lookup, and passed by ref, so the entry
                            // used from here on may be the corrected one.
                            FixVirtualDS4TouchpadClickMapping(ref rewasdJson, ref gamepad);

                            // This index is the value compared against a paired entry and the key
                            // used for any direct mapping below.
                            ushort gamepadButtonIndex = (ushort) KeyScanCodeV2.GetIndex(KeyScanCodeV2
                                .FindKeyScanCodeByGamepadButton((GamepadButton) gamepad.ButtonId));

                            // optimization: a single key macro is mapped directly
                            if (i == 0 && macrosCount == 1 ||
                                i == 1 && macrosCount == 2 && single.Macros[0].Rumble != null && !rumblePresent)
                            {
                                // This shortcut applies when the entry is the only one, or is the
                                // second of two after a leading rumble entry without the Macro
                                // flag. It starts blocked when the left-stick macro flag is set,
                                // and the checks below may also block it.
                                var skipOptimization = leftStickMacroUsed;

                                // Stick value as a percentage of 32767, capped at 100: a Value of
                                // 32766 gives 32767*100/32767 = 100, and 16383 gives 50. A present
                                // Absolute flag that is false, or true with less than 100, blocks
                                // the shortcut; a missing flag does not.
                                if (((GamepadButton)gamepad.ButtonId).IsAnyStickDirection())
                                {
                                    short stickValue = 0;
                                    if (gamepad.Value is not null)
                                        stickValue = (short)((gamepad.Value + 1) * 100 / 32767);

                                    if (stickValue > 100)
                                        stickValue = 100;

                                    if (gamepad.Absolute is bool stickAbsolute &&
                                        (!stickAbsolute || stickAbsolute && stickValue != 100))
                                    {
                                        skipOptimization = true;
                                    }
                                }

                                // Trigger percentage defaults to 100 when no value is stored and
                                // divides by 32768: a Value of 32767 gives 100 and 16383 gives 50.
                                // The same Absolute rule as for sticks decides whether the
                                // shortcut is blocked.
                                if (((GamepadButton)gamepad.ButtonId).IsAnyTriggerPress())
                                {
                                    short triggerValue = 100;
                                    if (gamepad.Value is not null)
                                        triggerValue = (short)((gamepad.Value + 1) * 100 / 32768);

                                    if (triggerValue > 100)
                                        triggerValue = 100;

                                    if (gamepad.Absolute is bool triggerAbsolute &&
                                        (!triggerAbsolute || triggerAbsolute && triggerValue != 100))
                                    {
                                        skipOptimization = true;
                                    }
                                }

                                // Touchpad swipes and zooms are never mapped directly, with one
                                // exception. A one-finger swipe whose Value times 10 equals 250,
                                // outside toggle mode and with fewer than 2 repeats, still
                                // qualifies; that value matches the 250 default used when building
                                // swipe items below.
                                if (((GamepadButton)gamepad.ButtonId).IsTouchpadSwipeOrZoom())
                                {
                                    skipOptimization = true;
                                    if (gamepad.Value is not null)
                                    {
                                        var gamepadValue = (short)(gamepad.Value * 10);
                                        if (((GamepadButton)gamepad.ButtonId).IsTouchpadOneFingerSwipe() && 
                                            gamepadValue == 250 &&
                                            !toggleFlag && 
                                            macroSequence.RepeatCount < 2)
                                        {
                                            skipOptimization = false;
                                        }
                                    }
                                }

                                // Direct mapping replaces mappedKey and ends the method; items
                                // already added to the sequence, such as the leading rumble, stay
                                // there.
                                if (!skipOptimization)
                                {
                                    mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(gamepadButtonIndex);
                                    return;
                                }
                            }

                            // Hold shortcut for exactly two entries, applied when both resolve to
                            // the same button, the first is Down, the second is Up and the
                            // sequence runs fewer than 2 times. The key is then mapped directly
                            // and the sequence type becomes HoldUntilRelease, so the press lasts
                            // as long as the physical press.
                            if (i == 0 && macrosCount == 2)
                            {
                                var skipHoldOptimization = leftStickMacroUsed;
                                var secondMacroMapping = single.Macros[1].Gamepad;
                                if (secondMacroMapping is not null)
                                {
                                    // The second entry gets the same touchpad correction so that
                                    // both indices are compared on equal terms.
                                    FixVirtualDS4TouchpadClickMapping(ref rewasdJson, ref secondMacroMapping);

                                    ushort secondMacrosGamepadButtonIndex =
                                        (ushort)KeyScanCodeV2.GetIndex(KeyScanCodeV2.FindKeyScanCodeByGamepadButton((GamepadButton)secondMacroMapping.ButtonId));

                                    if (gamepadButtonIndex == secondMacrosGamepadButtonIndex)
                                    {
                                        if (gamepad.Action == reWASDConfigJSON_3_0.Action.Down &&
                                            secondMacroMapping.Action == reWASDConfigJSON_3_0.Action.Up)
                                        {
                                            if (macroSequence.RepeatCount < 2)
                                            {
                                                // Two-finger touch never takes the hold shortcut.
                                                if (((GamepadButton)gamepad.ButtonId).IsTouchpadTwoFingersTouch())
                                                {
                                                    skipHoldOptimization = true;
                                                }

                                                // The trigger value and Absolute flag are read from
                                                // the first entry only; a partial press or relative
                                                // mode blocks the shortcut, as in the single-entry
                                                // case.
                                                if (((GamepadButton)gamepad.ButtonId).IsAnyTriggerPress())
                                                {
                                                    short gamepadTriggerValue = 100;
                                                    if (gamepad.Value is not null)
                                                        gamepadTriggerValue =
                                                            (short)((gamepad.Value + 1) * 100 / 32768);

                                                    if (gamepadTriggerValue > 100)
                                                        gamepadTriggerValue = 100;

                                                    if (gamepad.Absolute is bool secondAbsolute &&
                                                        (!secondAbsolute || secondAbsolute && gamepadTriggerValue != 100))
                                                    {
                                                        skipHoldOptimization = true;
                                                    }
                                                }

                                                if (!skipHoldOptimization)
                                                {
                                                    macroSequence.MacroSequenceType =
                                                        MacroSequenceType.HoldUntilRelease;
                                                    mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(gamepadButtonIndex);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Same hold shortcut as above, but for three entries where the first
                            // is a rumble object without the Macro flag, so the Down/Up pair sits
                            // at indices 1 and 2.
                            if (i == 1 && macrosCount == 3 && single.Macros[0].Rumble != null && !rumblePresent)
                            {
                                var skipRumbleHoldOptimization = leftStickMacroUsed;

                                var thirdMacroMapping = single.Macros[2].Gamepad;
                                if (thirdMacroMapping is not null)
                                {
                                    FixVirtualDS4TouchpadClickMapping(ref rewasdJson, ref thirdMacroMapping);

                                    ushort thirdMacroGamepadButtonIndex =
                                        (ushort)KeyScanCodeV2.GetIndex(KeyScanCodeV2.FindKeyScanCodeByGamepadButton((GamepadButton)thirdMacroMapping.ButtonId));

                                    if (gamepadButtonIndex == thirdMacroGamepadButtonIndex)
                                    {
                                        if (gamepad.Action == reWASDConfigJSON_3_0.Action.Down &&
                                            thirdMacroMapping.Action == reWASDConfigJSON_3_0.Action.Up)
                                        {
                                            if (macroSequence.RepeatCount < 2)
                                            {
                                                if (((GamepadButton)gamepad.ButtonId).IsTouchpadTwoFingersTouch())
                                                {
                                                    skipRumbleHoldOptimization = true;
                                                }

                                                if (((GamepadButton)gamepad.ButtonId).IsAnyTriggerPress())
                                                {
                                                    short gamepadTriggerValue = 100;
                                                    if (gamepad.Value is not null)
                                                        gamepadTriggerValue =
                                                            (short)((gamepad.Value + 1) * 100 / 32768);

                                                    if (gamepadTriggerValue > 100)
                                                        gamepadTriggerValue = 100;

                                                    if (gamepad.Absolute is bool thirdAbsolute &&
                                                        (!thirdAbsolute || thirdAbsolute && gamepadTriggerValue != 100))
                                                    {
                                                        skipRumbleHoldOptimization = true;
                                                    }
                                                }

                                                if (!skipRumbleHoldOptimization)
                                                {
                                                    macroSequence.MacroSequenceType =
                                                        MacroSequenceType.HoldUntilRelease;
                                                    mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(gamepadButtonIndex);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // General path, reached when no shortcut applied: the entry becomes a
                            // sequence item based on the button's description.
                            var gamepadButton = (GamepadButton) gamepad.ButtonId;
                            var gamepadButtonDescription =
                                GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton);

                            // Buttons without a description add no item and the loop moves on.
                            if (gamepadButtonDescription is null)
                            {
                                continue; // not supported gamepad key
                            }

                            // Stick deflection uses the same 32767 scale as above; with
                            // compensation on, values above 100 are kept, otherwise they are
                            // capped at 100.
                            if (gamepadButton.IsAnyStickDirection())
                            {
                                short deflectionPercentage = 0;
                                if (gamepad.Value is not null)
                                    deflectionPercentage = (short)((gamepad.Value + 1) * 100 / 32767);

                                var compensation = gamepad.Compensation is true;
                                // do not limit deflection if compensation is enabled
                                if (!compensation && deflectionPercentage > 100)
                                {
                                    deflectionPercentage = 100;
                                }

                                // Left and down directions are stored on the opposite axis with a
                                // negated percentage, so a full left press becomes -100 on the
                                // reverted button, whose description is looked up again.
                                if(gamepadButton.IsStickXLeft() || gamepadButton.IsStickYDown())
                                {
                                    deflectionPercentage = (short) ((int) deflectionPercentage * -1);
                                    gamepadButton = gamepadButton.RevertStickAxis();
                                    gamepadButtonDescription = GamepadButtonDescription
                                        .FindGamepadButtonDescriptionByGamepadButton(gamepadButton);
                                }

                                // Relative only when Absolute is present and false; a missing flag
                                // counts as absolute.
                                var relative = gamepad.Absolute is bool absoluteBool && !absoluteBool;

                                // For one-time sequences a compensated stick entry adds no item;
                                // its percentage goes into the collector per axis, a later entry
                                // on the same axis overwrites an earlier one, and the collector is
                                // appended after the loop.
                                if (compensation && macroSequence.MacroSequenceType == MacroSequenceType.Onetime) // компенсация может быть только в одноразовой последовательности
                                {
                                    if (macroGamepadStickCompensation is not null)
                                    {
                                        if (gamepadButton.IsLeftStickDirectionXAxis())
                                        {
                                            macroGamepadStickCompensation.LeftStickX = (int) deflectionPercentage;
                                        }

                                        if (gamepadButton.IsLeftStickDirectionYAxis())
                                        {
                                            macroGamepadStickCompensation.LeftStickY = (int) deflectionPercentage;
                                        }

                                        if (gamepadButton.IsRightStickDirectionXAxis())
                                        {
                                            macroGamepadStickCompensation.RightStickX = (int)deflectionPercentage;
                                        }

                                        if (gamepadButton.IsRightStickDirectionYAxis())
                                        {
                                            macroGamepadStickCompensation.RightStickY = (int)deflectionPercentage;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other stick entry becomes a Down stick item carrying its
                                    // signed percentage and relative flag.
                                    macroSequence.Add(new MacroGamepadStick(gamepadButtonDescription,
                                        MacroKeyType.Down)
                                    { DeflectionPercentage = deflectionPercentage, Relative = relative });
                                }
                            }
                            else if (gamepadButton.IsTouchpadSwipe() || gamepadButton.IsTouchpadZoom())
                            {
                                // Swipe and zoom strength defaults to 250 and is otherwise the
                                // stored Value times 10, so a Value of 25 also gives 250.
                                ushort deflectionValue = (ushort) 250;
                                if (gamepad.Value is not null)
                                    deflectionValue = (ushort)(gamepad.Value * 10);

                                // The two checks are independent, so a button matched by both
                                // helpers would add both items.
                                if (gamepadButton.IsTouchpadSwipe())
                                {
                                    macroSequence.Add(new MacroTouchSwipe(deflectionValue, gamepadButton));
                                }

                                if (gamepadButton.IsTouchpadZoom())
                                {
                                    macroSequence.Add(new MacroTouchZoom(deflectionValue, gamepadButton));
                                }
                            }
                            else
                            {
                                // The action is translated for the current sequence type; entries
                                // whose action yields InvalidType add no item.
                                var keyAction = ConvertActivatorKeyAction(gamepad.Action,
                                    macroSequence.MacroSequenceType);
                                if (keyAction != MacroKeyType.InvalidType)
                                {
                                    if (keyAction == MacroKeyType.Down || keyAction == MacroKeyType.SingleDown)
                                    {
                                        // Trigger presses use the 32768 scale: a Value of 16383
                                        // gives 50. Any result below 0 or above 100 becomes 100,
                                        // and a missing value means a full press.
                                        if (gamepadButtonDescription.Button.IsAnyTriggerPress())
                                        {
                                            short gamepadTriggerValue = 100;
                                            if (gamepad.Value is not null)
                                                gamepadTriggerValue =
                                                    (short)((gamepad.Value + 1) * 100 / 32768);
                                            switch (gamepadTriggerValue)
                                            {
                                                case < 0 or > 100:
                                                    gamepadTriggerValue = 100;
                                                    break;
                                            }

                                            macroSequence.Add(new MacroGamepadBinding(gamepadButtonDescription,
                                                keyAction) {DeflectionPercentage = gamepadTriggerValue});
                                            // The trigger item is complete, so the generic binding
                                            // below is skipped for it.
                                            continue;
                                        }
                                    }

                                    // DS3 analog buttons use a 255 scale: a Value of 127 gives
                                    // 128*100/255 = 50. Out-of-range results become 100, and only
                                    // a partial press stores an explicit percentage; all other
                                    // buttons, and trigger releases, get a plain binding.
                                    var limitTo100 = false;
                                    short deflectionValue = 100;
                                    if (gamepadButtonDescription.Button.IsDS3AnalogButton())
                                    {
                                        if (gamepad.Value is not null)
                                            deflectionValue = (short)((gamepad.Value + 1) * 100 / 255);

                                        if (deflectionValue < 0 || deflectionValue > 100)
                                            deflectionValue = 100;

                                        limitTo100 = deflectionValue != 100;
                                    }

                                    if (limitTo100)
                                    {
                                        macroSequence.Add(new MacroGamepadBinding(gamepadButtonDescription,
                                            keyAction)
                                        { DeflectionPercentage = deflectionValue });
                                    }
                                    else
                                    {
                                        macroSequence.Add(new MacroGamepadBinding(gamepadButtonDescription,
                                            keyAction));
                                    }
                                }
                            }
                        }
                        //Keyboard
                        else
                        {
                            // The key is found by matching the entry's description against either
                            // description of each scan-code table row; the first match wins.
                            var keyItem = single.Macros[i].Keyboard;
                            if (keyItem is not null)
                            {
                                byte gamepadButtonIndex = (byte)KeyScanCodeV2.GetIndex(
                                    Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item =>
                                        item.Description == keyItem.Description ||
                                        item.AltDescription == keyItem.Description));

                                // optimization: a single key macro is mapped directly
                                if (i == 0 && macrosCount == 1 ||
                                    i == 1 && macrosCount == 2 && single.Macros[0].Rumble != null && !rumblePresent)
                                {
                                    // For keyboard entries only the left-stick macro flag blocks
                                    // the single-key shortcut; there are no value checks here.
                                    if (leftStickMacroUsed == false)
                                    {
                                        mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(gamepadButtonIndex);
                                        return;
                                    }
                                }

                                // Keyboard hold shortcut: the same Down/Up pair rule as for
                                // gamepad buttons, comparing the scan-code indices of both
                                // entries.
                                if (i == 0 && macrosCount == 2)
                                {
                                    var keyItem2 = single.Macros[1].Keyboard;
                                    if (keyItem2 is not null)
                                    {
                                        byte gamepadButtonIndex2 = (byte)KeyScanCodeV2.GetIndex(
                                            Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item =>
                                                item.Description == keyItem2.Description ||
                                                item.AltDescription == keyItem2.Description));

                                        if (gamepadButtonIndex == gamepadButtonIndex2)
                                        {
                                            if (keyItem.Action == reWASDConfigJSON_3_0.Action.Down &&
                                                keyItem2.Action == reWASDConfigJSON_3_0.Action.Up)
                                            {
                                                if (macroSequence.RepeatCount < 2)
                                                {
                                                    if (leftStickMacroUsed == false)
                                                    {
                                                        macroSequence.MacroSequenceType =
                                                            MacroSequenceType.HoldUntilRelease;
                                                        mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(gamepadButtonIndex);
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Keyboard hold shortcut for the pair at indices 1 and 2 behind a
                                // leading rumble object without the Macro flag.
                                if (i == 1 && macrosCount == 3 && single.Macros[0].Rumble != null && !rumblePresent)
                                {
                                    var keyItem2 = single.Macros[2].Keyboard;
                                    if (keyItem2 is not null)
                                    {
                                        byte gamepadButtonIndex2 = (byte)KeyScanCodeV2.GetIndex(Array.Find(
                                            KeyScanCodeV2.SCAN_CODE_TABLE, item =>
                                                item.Description == keyItem2.Description ||
                                                item.AltDescription == keyItem2.Description));

                                        if (gamepadButtonIndex == gamepadButtonIndex2)
                                        {
                                            if (keyItem.Action == reWASDConfigJSON_3_0.Action.Down &&
                                                keyItem2.Action == reWASDConfigJSON_3_0.Action.Up)
                                            {
                                                if (macroSequence.RepeatCount < 2)
                                                {
                                                    if (!leftStickMacroUsed)
                                                    {
                                                        macroSequence.MacroSequenceType =
                                                            MacroSequenceType.HoldUntilRelease;
                                                        mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(gamepadButtonIndex);
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Fallback: the key becomes a key binding with the translated
                                // action, unless the action is invalid.
                                var keyAction =
                                    ConvertActivatorKeyAction(keyItem.Action, macroSequence.MacroSequenceType);
                                if (keyAction != MacroKeyType.InvalidType)
                                {
                                    macroSequence.Add(new MacroKeyBinding(gamepadButtonIndex, keyAction));
                                }
                            }
                            //Mouse
                            else
                            {
                                var mouseItem = single.Macros[i].Mouse;
                                if (mouseItem is not null)
                                {
                                    // Zero means no mouse button was resolved; it stays zero when
                                    // the id is missing, cannot be converted or maps to NoMap.
                                    byte gamepadButtonIndex = 0x00;
                                    if (mouseItem.ButtonId is {})
                                    {
                                        var buttonCode = mouseItem.ButtonId.GetValueOrDefault();
                                        if (ConvertMouseButtonId(buttonCode, out var mouseButton))
                                        {
                                            var keyScanCodeEntry = KeyScanCodeV2.FindKeyScanCodeByMouseButton(mouseButton);
                                            if (keyScanCodeEntry != KeyScanCodeV2.NoMap)
                                            {
                                                gamepadButtonIndex = (byte)KeyScanCodeV2.GetIndex(keyScanCodeEntry);
                                            }
                                        }
                                    }
                                    
                                    // A direction entry maps directly and ends the method whatever
                                    // the entry count, provided the left-stick macro flag is
                                    // clear. A flick is mapped without a NoMap check; a plain
                                    // direction only when its lookup succeeds. Items added earlier
                                    // stay in the sequence.
                                    if (mouseItem.Direction is { } direction)
                                    {
                                        var flick = mouseItem.Flick is true;
                                        if (flick && !leftStickMacroUsed)
                                        {
                                            var mouseKeyEntry = FindKeyScanCodeByMouseFlickDirection(direction);
                                            mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex((ushort)KeyScanCodeV2.GetIndex(mouseKeyEntry));
                                            return;
                                        }
                                        else
                                        {
                                            var mouseKeyEntry = FindKeyScanCodeByMouseDirection(direction);
                                            if (mouseKeyEntry != KeyScanCodeV2.NoMap && !leftStickMacroUsed)
                                            {
                                                gamepadButtonIndex = (byte)KeyScanCodeV2.GetIndex(mouseKeyEntry);
                                                mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(gamepadButtonIndex);
                                                return;
                                            }
                                        }
                                    }

                                    // A wheel entry follows the same rule as a plain direction: a
                                    // successful lookup maps it directly and ends the method.
                                    if (mouseItem.Wheel is { } mouseWheel)
                                    {
                                        var mouseWheelKeyEntry = FindKeyScanCodeByWheelDirection(mouseWheel);
                                        if (mouseWheelKeyEntry != KeyScanCodeV2.NoMap && !leftStickMacroUsed)
                                        {
                                            gamepadButtonIndex = (byte) KeyScanCodeV2.GetIndex(mouseWheelKeyEntry);
                                            mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(gamepadButtonIndex);
                                            return;
                                        }
                                    }

                                    // Mouse entries without a resolved button, including unmapped
                                    // directions and wheels, add no item.
                                    if (gamepadButtonIndex != 0)
                                    {
                                        // optimization: a single key macro is mapped directly
                                        if (i == 0 && macrosCount == 1 ||
                                            i == 1 && macrosCount == 2 && single.Macros[0].Rumble != null && !rumblePresent)
                                        {
                                            if (!leftStickMacroUsed)
                                            {
                                                mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(gamepadButtonIndex);
                                                return;
                                            }
                                        }

                                        // Mouse hold shortcut: both entries must resolve, through
                                        // the same button conversion, to one index, with Down then
                                        // Up and fewer than 2 repeats.
                                        if (i == 0 && macrosCount == 2)
                                        {
                                            var mouseItem2 = single.Macros[1].Mouse;
                                            if (mouseItem2 is not null)
                                            {
                                                if (mouseItem2.ButtonId is {})
                                                {
                                                    var buttonCode = mouseItem2.ButtonId.GetValueOrDefault();
                                                    if (ConvertMouseButtonId(buttonCode, out var mouseButton))
                                                    {
                                                        var scanCodeEntry = KeyScanCodeV2.FindKeyScanCodeByMouseButton(mouseButton);
                                                        if (scanCodeEntry != KeyScanCodeV2.NoMap)
                                                        {
                                                            byte gamepadButtonIndex2 = (byte)KeyScanCodeV2.GetIndex(scanCodeEntry);
                                                            if (gamepadButtonIndex == gamepadButtonIndex2)
                                                            {
                                                                if (mouseItem.Action == reWASDConfigJSON_3_0.Action.Down &&
                                                                    mouseItem2.Action == reWASDConfigJSON_3_0.Action.Up)
                                                                {
                                                                    if (macroSequence.RepeatCount < 2)
                                                                    {
                                                                        if (!leftStickMacroUsed)
                                                                        {
                                                                            macroSequence.MacroSequenceType =
                                                                                MacroSequenceType.HoldUntilRelease;
                                                                            mappedKey =
                                                                                KeyScanCodeV2.GetKeyScanCodeByIndex(
                                                                                    gamepadButtonIndex);
                                                                            return;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }


                                        // Mouse hold shortcut for the pair at indices 1 and 2
                                        // behind a leading rumble object without the Macro flag.
                                        if (i == 1 && macrosCount == 3 && single.Macros[0].Rumble != null &&
                                            !rumblePresent)
                                        {
                                            var mouseItem2 = single.Macros[2].Mouse;
                                            if (mouseItem2 is not null)
                                            {
                                                if (mouseItem2.ButtonId is {})
                                                {
                                                    var buttonCode = mouseItem2.ButtonId.GetValueOrDefault();
                                                    if (ConvertMouseButtonId(buttonCode, out var mouseButton))
                                                    {
                                                        var scanCodeEntry = KeyScanCodeV2.FindKeyScanCodeByMouseButton(mouseButton);
                                                        if (scanCodeEntry != KeyScanCodeV2.NoMap)
                                                        {
                                                            byte gamepadButtonIndex2 =
                                                                (byte)KeyScanCodeV2.GetIndex(scanCodeEntry);
                                                            if (gamepadButtonIndex == gamepadButtonIndex2)
                                                            {
                                                                if (mouseItem.Action == reWASDConfigJSON_3_0.Action.Down &&
                                                                    mouseItem2.Action == reWASDConfigJSON_3_0.Action.Up)
                                                                {
                                                                    if (macroSequence.RepeatCount < 2)
                                                                    {
                                                                        if (!leftStickMacroUsed)
                                                                        {
                                                                            macroSequence.MacroSequenceType =
                                                                                MacroSequenceType.HoldUntilRelease;
                                                                            mappedKey =
                                                                                KeyScanCodeV2.GetKeyScanCodeByIndex(
                                                                                    gamepadButtonIndex);
                                                                            return;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Fallback: the mouse button is added as a key binding
                                        // with the translated action, the same item type used for
                                        // keyboard keys.
                                        var keyAction =
                                            ConvertActivatorKeyAction(mouseItem.Action,
                                                macroSequence.MacroSequenceType);
                                        if (keyAction != MacroKeyType.InvalidType)
                                        {
                                            macroSequence.Add(new MacroKeyBinding(gamepadButtonIndex, keyAction));
                                        }
                                    }
                                }
                                //UserCommand
                                else
                                {
                                    var macroUserCommand = single.Macros[i].UserCommand;
                                    if (macroUserCommand is not null)
                                    {
                                        // An id of 0 is ignored, so the entry adds nothing.
                                        if (macroUserCommand.Id != 0)
                                        {
                                            // The command list is fetched again for each
                                            // user-command entry; a null or empty list leaves the
                                            // entry without effect.
                                            var userCommandsJsonList = JsonGetUserCommandsList(ref rewasdJson, false);
                                            if (userCommandsJsonList?.Count > 0)
                                            {
                                                var userCommand = userCommandsJsonList.Find(x => x.Id == macroUserCommand.Id);
                                                // The command's Type, not its Id, selects the row in
                                                // the user-command table; a missing command, a
                                                // non-positive type or no matching row adds nothing.
                                                if (userCommand?.Type > 0)
                                                {
                                                    var userCommandMapping = Array.Find(BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE, x => x is {} v
                                                        && v.CommandId == userCommand.Type);
                                                    if (userCommandMapping is not null)
                                                    {
                                                        // A matched user command becomes the mapped key and
                                                        // ends the method; unlike the other shortcuts, it is
                                                        // not blocked by the left-stick macro flag.
                                                        mappedKey = userCommandMapping;
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //у компенсации может быть только одноразовая последовательность
            if (macroSequence.MacroSequenceType == MacroSequenceType.Onetime)
            {
                // The collector is appended as the last item only when at least one axis holds a
                // non-zero percentage, so compensated entries that were all 0 leave no trace.
                if (macroGamepadStickCompensation is not null)
                {
                    if (macroGamepadStickCompensation.LeftStickX != 0 || macroGamepadStickCompensation.LeftStickY != 0 ||
                        macroGamepadStickCompensation.RightStickX != 0 || macroGamepadStickCompensation.RightStickY != 0)
                    {
                        macroSequence.Add(macroGamepadStickCompensation);
                    }
                }
            }

            // Reaching here means no shortcut fired, so mappedKey keeps the caller's value and the
            // result is the filled macroSequence.
            return;
        }
    }
}
