/*
 * Converts one activator entry of a 3.0 JSON mapping into either a single mapped key or the items
 * of a MacroSequence. The activator's mode and parameters first become turbo, toggle, repeat and
 * delay settings, and the description and jump-to-layer data are copied. The method then walks the
 * Macros list in order, turning each entry into a rumble, break, pause, stick, touchpad, button,
 * key or mouse item. Some lists are instead collapsed into mappedKey and the method returns at
 * once: a lone press, a Down/Up pair of the same input (optionally after an unflagged leading
 * rumble), a mouse direction or wheel, or a known user command. Results leave only through the ref
 * parameters and the passed-in macroSequence, while rewasdJson supplies the pause-unit rule and
 * the user command list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO.Compression;
using System.Linq;
using System.Runtime;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using System.Windows.Input;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.JSONModel
{
	public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Each early return leaves the ref values it has not yet reached as the caller passed
        /// them. mappedKey is set only on a one-key or user-command match, and the loop then stops,
        /// so items already added to macroSequence stay in it. turboFlag and toggleFlag can be
        /// changed both by the mode conversion and by a Break entry.
        /// </summary>
        private void ReadOtherActivatorsContent(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson,
            ActivatorType activatorType, reWASDConfigJSON_3_0.Mapping refActivator, MacroSequence macroSequence,
            ref BaseRewasdMapping mappedKey, ref reWASDConfigJSON_3_0.JumpToLayer jumpToLayer, ref bool turboFlag,
            ref bool toggleFlag, ref string mappingDescription)
        {
            // A missing activator leaves every ref argument and the sequence untouched.
            if (refActivator == null)
            {
                return;
            }

            // If Condition, Mask, Activator or Mode is missing, strMode is empty, and the check
            // below treats that as nothing to read.
            var strMode = refActivator.Condition?.Mask?.Activator?.Mode is not null
                ? ConvertModeToString(refActivator.Condition.Mask.Activator.Mode)
                : "";
            // Defaults for a mode without repeat parameters are one run, no interval and no delay
            // between keys. ConvertToMacroSequenceType may overwrite all three through ref.
            var repeatCount = 1;
            var repeatInterval = 0;
            var transitDelay = 0;
            // When this is true, intervals, delays, pause lengths and rumble durations are
            // multiplied by 10 below to give milliseconds. For example, a stored pause of 5
            // becomes 50.
            var toggleAndPause = IsConvertPauseUnitsToMs(ref rewasdJson);

            // 0. Mode = ""
            // End of work action                        
            if (strMode == "" || (strMode == "hold_until_release" && activatorType != ActivatorType.Long
                                                                  && activatorType != ActivatorType.Double &&
                                                                  activatorType != ActivatorType.Triple &&
                                                                  activatorType != ActivatorType.Start))
            {
                // Nothing more is read for an empty mode. The same holds for hold_until_release on
                // any activator type other than Long, Double, Triple and Start. In both cases the
                // flags, description and sequence stay as passed in.
                return;
            }
            
            // Turns the mode and its times, pause and delay params into the turbo and toggle flags
            // and the repeat count, interval and transit delay. Missing params reach it as nulls
            // through the null-conditional chain.
            ConvertToMacroSequenceType(
                refActivator.Condition?.Mask?.Activator?.Mode,
                refActivator.Condition?.Mask?.Activator?.Params?.times,
                refActivator.Condition?.Mask?.Activator?.Params?.pause,
                refActivator.Condition?.Mask?.Activator?.Params?.delay,
                ref turboFlag,
                ref toggleFlag,
                ref repeatCount,
                ref repeatInterval,
                ref transitDelay);
            
            // Scaling happens after conversion, so repeatInterval and transitDelay are multiplied
            // but repeatCount is not.
            if (toggleAndPause)
            {
                repeatInterval *= 10;
                transitDelay *= 10;
            }

            // Release and Start activators never keep the toggle flag, whatever the mode set.
            if (activatorType == ActivatorType.Release || activatorType == ActivatorType.Start)
            {
                toggleFlag = false;
            }

            // Turbo is read only for Long, Double, Triple and Start. For any other type the method
            // returns with the flags as the conversion left them, and no description, delays,
            // layer jump or macros are read.
            if (turboFlag && activatorType != ActivatorType.Long
                          && activatorType != ActivatorType.Double && activatorType != ActivatorType.Triple &&
                          activatorType != ActivatorType.Start)
            {
                return;
            }

            // A null or empty description becomes an empty string, so mappingDescription is
            // non-null from here on.
            mappingDescription = !string.IsNullOrEmpty(refActivator.Description)
                ? refActivator.Description
                : "";

            if (turboFlag)
            {
                // In turbo mode the converted interval, already scaled, becomes the delay between
                // turbo repeats.
                macroSequence.TurboDelay = repeatInterval;
            }

            // The converted transit delay is used only when a non-negative delay param exists and
            // the result is at most 500. Otherwise 10 is used. For example, a transitDelay of 60
            // scaled to 600 falls back to 10.
            if (refActivator.Condition?.Mask?.Activator?.Params?.delay is { } delayTime && delayTime >= 0 &&
                transitDelay <= 500)
            {
                macroSequence.KeyDelaySilentChange = transitDelay;
            }
            else
            {
                macroSequence.KeyDelaySilentChange = 10;
            }
            
            // Jump to layer
            if (refActivator.JumpToLayer != null)
            {
                // A new JumpToLayer replaces whatever the caller passed and starts with the layer
                // only.
                jumpToLayer = new()
                {
                    Layer = refActivator.JumpToLayer.Layer,
                };
                // A negative or absent delay is dropped. Postpone is dropped with it, because it
                // is copied only inside this branch.
                if (refActivator.JumpToLayer.Delay is { } value && (value >= 0))
                {
                    jumpToLayer.Delay = value;
                    if (refActivator.JumpToLayer.Postpone is true)
                    {
                        jumpToLayer.Postpone = true;
                    }
                }
            }
            
            // A null or empty macro list ends reading here, after the flags, description, delays
            // and layer jump have been set.
            var macroCount = 0;
            if (refActivator.Macros?.Count > 0)
            {
                macroCount = refActivator.Macros.Count;
            }

            if (macroCount == 0)
            {
                return;
            }

            // Only a one-time sequence gets a compensation record. For other sequence types it
            // stays null, and compensated stick entries are added as plain stick items further
            // down.
            MacroGamepadStickCompensation? macroGamepadStickCompensation = null;
            if (macroSequence.MacroSequenceType == MacroSequenceType.Onetime)
            {
                macroGamepadStickCompensation = new MacroGamepadStickCompensation(MacroKeyType.Down);
            }

            // The macro param makes every gamepad, keyboard and mouse one-key pattern below fail,
            // so such lists are read as real macros. The user command branch does not look at it.
            bool isKeyMacroState = false;
            if (refActivator.Condition?.Mask?.Activator?.Params?.macro is true)
            {
                isKeyMacroState = true;
            }

            // Entries are read in order. A one-key or user-command match returns mid-loop, so the
            // entries after it are never read.
            for (var i = 0; i < macroCount; i++)
            {
                // A leading rumble counts as a macro item only when its Macro flag is set. Without
                // the flag it is not added, and the one-key patterns below allow it in front of
                // the key.
                bool isRumbleFirstMacro = false;
                if (refActivator.Macros[0].Rumble is { Macro: true })
                {
                    isRumbleFirstMacro = true;
                }

                // Другие макросы (Rumble)
                if (refActivator.Macros[i].Rumble is { } macroRumble)
                {
                    // Rumbles after the first are always added. A first rumble without the Macro
                    // flag falls through to the checks below instead.
                    if ((i > 0) || ((i == 0) && isRumbleFirstMacro))
                    {
                        bool relative = false;
                        uint duration = 0;
                        byte LeftSpeedValueChannel = 0;
                        byte RightSpeedValueChannel = 0;
                        byte LTSpeedValueChannel = 0;
                        byte RTSpeedValueChannel = 0;
                        
                        // Fills the duration and four channel speeds in the order right, RT, left,
                        // LT, and MacroRumble receives them in that same order.
                        ReadGamepadRumble(macroRumble, ref relative, ref duration, ref RightSpeedValueChannel, ref RTSpeedValueChannel, ref LeftSpeedValueChannel, ref LTSpeedValueChannel);

                        // Duration is scaled like pauses, so 30 becomes 300 when toggleAndPause is
                        // set.
                        macroSequence.Add(new MacroRumble(toggleAndPause ? duration * 10 : duration,
                            RightSpeedValueChannel, RTSpeedValueChannel, LeftSpeedValueChannel, LTSpeedValueChannel));

                        continue;
                    }
                }

                // Break
                if
                (
                    refActivator.Macros[i].Break != null
                )
                {
                    // A break cancels turbo and toggle and resets the sequence to one run with no
                    // interval. The caller therefore sees both flags cleared even if the mode had
                    // set them.
                    if (turboFlag || toggleFlag)
                    {
                        turboFlag = false;
                        toggleFlag = false;
                        macroSequence.RepeatCount = 1;
                        macroSequence.RepeatInterval = 0;
                    }

                    // The break item is added whether or not turbo or toggle was on.
                    macroSequence.Add(new MacroBreak());
                    continue;
                }

                // Pause
                if (refActivator.Macros[i].Pause != null)
                {
                    // Tick to Ms
                    uint duration = Convert.ToUInt32(refActivator.Macros[i].Pause.Value);
                    // Scaling happens before any merging, so merged totals are in milliseconds
                    // too.
                    if (toggleAndPause)
                    {
                        duration *= 10;
                    }

                    // A zero-length pause adds nothing to the sequence.
                    if (duration > 0)
                    {
                        // Back-to-back pause entries merge into the last MacroPause. For example,
                        // pauses of 20 and 30 become one pause of 50. The merge happens only when
                        // the last sequence item really is a pause.
                        if (i > 0 && refActivator.Macros[i - 1].Pause != null)
                        {
                            var prevMacro = macroSequence.LastOrDefault();
                            if (prevMacro != null && prevMacro.IsPause)
                            {
                                ((MacroPause) prevMacro).Duration += duration;
                            }
                        }
                        else
                        {
                            macroSequence.Add(new MacroPause(duration));
                        }
                    }

                    // Every pause entry ends its iteration here, whether it was added, merged or
                    // skipped.
                    continue;
                }

                // Gamepad button
                if (refActivator.Macros[i].Gamepad != null)
                {
                    // The DS4 touchpad helper below takes this reference by ref and may replace
                    // it, so every read after it uses the value it leaves.
                    var JSONgamepad = refActivator.Macros[i].Gamepad;

                    // Translated removed Maps by removed DS4 Touchpad bind index
                    FixVirtualDS4TouchpadClickMapping(ref rewasdJson, ref JSONgamepad);

                    // This is the bound button's index in the KeyScanCodeV2 table. The one-key
                    // patterns compare these indexes and turn the winning index back into a key.
                    var downGamepadButtonScanCode =
                        (ushort) KeyScanCodeV2.GetIndex(KeyScanCodeV2.FindKeyScanCodeByGamepadButton((GamepadButton) JSONgamepad.ButtonId));


                    // One-key pattern: the only entry, or the second of two after a leading rumble
                    // without the Macro flag. It becomes mappedKey unless multidetectInhibitor is
                    // set by the macro param or by a partial or relative stick, trigger or
                    // touchpad value.
                    if ((i == 0 && macroCount == 1) || (i == 1 && macroCount == 2 &&
                                                        refActivator.Macros[0].Rumble !=
                                                        null && !isRumbleFirstMacro))
                    {
                        // multi bind to single bind
                        bool multidetectInhibitor = isKeyMacroState;

                        // A stick direction counts as a plain key only when Absolute is missing,
                        // or when it is true and the deflection is full.
                        if (((GamepadButton) JSONgamepad.ButtonId).IsAnyStickDirection())
                        {
                            short axisPercent = 0; // Deflection percentage convert. 
                            if (JSONgamepad.Value is { } gmcpValue)
                            {
                                // Converts a raw axis value to a percent. 32766 gives
                                // (32767*100)/32767 = 100 and 16383 gives about 50. With no value
                                // the percent stays 0, so an Absolute-true stick without a value
                                // is inhibited.
                                axisPercent = (short) (((gmcpValue + 1) *
                                                        100) /
                                                       32767);
                            }

                            // Capping keeps values at or just past the top of the range equal to
                            // 100 for the full-deflection test.
                            if (axisPercent > 100)
                            {
                                axisPercent = 100;
                            }

                            if (JSONgamepad.Absolute != null) // in 2.2 mapping power/pressure - Absolution. In 3.0 - Pressure.
                            {
                                if (JSONgamepad.Absolute is bool jsonGamepadStickAbsolute)
                                {
                                    if (!jsonGamepadStickAbsolute || (jsonGamepadStickAbsolute &&
                                                                      axisPercent != 100))
                                    {
                                        multidetectInhibitor = true;
                                    }
                                }
                            }
                        }

                        // Triggers follow the same rule, but they default to 100 percent when no
                        // value is stored and divide by 32768. So 32767 gives 100 and 16383 gives
                        // 50.
                        if (((GamepadButton) JSONgamepad.ButtonId).IsAnyTriggerPress())
                        {
                            short triggersPercent = 100; // Deflection percentage convert. 
                            if (JSONgamepad.Value is { } gmcpValue)
                            {
                                triggersPercent = (short) (((gmcpValue + 1) *
                                                            100) / 32768);
                            }

                            if (triggersPercent > 100)
                            {
                                triggersPercent = 100;
                            }

                            if (JSONgamepad.Absolute != null) // in 2.2 mapping power/pressure - Absolution. In 3.0 - Pressure.
                            {
                                if (JSONgamepad.Absolute is bool jsonGamepadStickAbsolute)
                                {
                                    if (!jsonGamepadStickAbsolute || (jsonGamepadStickAbsolute &&
                                                                      triggersPercent != 100))
                                    {
                                        multidetectInhibitor = true;
                                    }
                                }
                            }

                        }

                        // Touchpad swipe and zoom always block the one-key form, with one
                        // exception. A one-finger swipe stored with value 25 (factor 250) passes,
                        // as long as toggle is off and the repeat count is below 2.
                        if (((GamepadButton) JSONgamepad.ButtonId).IsTouchpadSwipeOrZoom())
                        {
                            multidetectInhibitor = true;
                            if (JSONgamepad.Value is { } gmcpValue)
                            {
                                short factor = (short) (gmcpValue * 10);
                                if (((GamepadButton) JSONgamepad.ButtonId).IsTouchpadOneFingerSwipe() &&
                                    (factor == 250) &&
                                    ((toggleFlag == false) && (macroSequence.RepeatCount < 2)))
                                {
                                    multidetectInhibitor = false; // this is old way for touchpad swipe mapping
                                }
                            }
                        }

                        // The whole activator becomes this one button, and the remaining entries
                        // are not read.
                        if (multidetectInhibitor == false)
                        {
                            mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(downGamepadButtonScanCode);
                            return;
                        }
                    }

                    // Two-entry pattern: Down then Up of the same button becomes a
                    // hold-until-release single key. It needs a repeat count below 2, and must not
                    // be blocked by the macro param, a two-finger touch, or a partial or relative
                    // trigger press.
                    if (i == 0 && macroCount == 2) // two old compatibility mapping case
                    {
                        bool multidetectInhibitorCase = isKeyMacroState;

                        // Only a gamepad entry at index 1 can complete the pair; any other kind
                        // skips this pattern.
                        var JSONgamepad2 = refActivator.Macros[1].Gamepad;
                        if (JSONgamepad2 != null)
                        {
                            // The second entry goes through the same touchpad helper, so both
                            // indexes are compared on the same terms.
                            FixVirtualDS4TouchpadClickMapping(ref rewasdJson, ref JSONgamepad2);
                            ushort button2Index =
                                (ushort) KeyScanCodeV2.GetIndex(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(
                                    (GamepadButton) JSONgamepad2.ButtonId));

                            if (downGamepadButtonScanCode == button2Index)
                            {
                                // Order matters: Up before Down, or two Downs, do not match.
                                if (JSONgamepad.Action == reWASDConfigJSON_3_0.Action.Down && JSONgamepad2.Action == reWASDConfigJSON_3_0.Action.Up)
                                {
                                    // A repeat count of 2 or more keeps the pair as a macro.
                                    if (macroSequence.RepeatCount < 2)
                                    {
                                        if (((GamepadButton) JSONgamepad.ButtonId).IsTouchpadTwoFingersTouch())
                                        {
                                            multidetectInhibitorCase = true; // старый тач должен быть преобразован корректно
                                        }

                                        // Only the first entry's trigger value is checked; the Up
                                        // entry's value is not read.
                                        if (((GamepadButton) JSONgamepad.ButtonId).IsAnyTriggerPress())
                                        {
                                            short triggersPercent =
                                                100; // Deflection percentage convert. 
                                            if (JSONgamepad.Value is { } gmcpValue)
                                            {
                                                triggersPercent = (short) (((gmcpValue + 1) *
                                                                            100) / 32768);
                                            }

                                            if (triggersPercent > 100)
                                            {
                                                triggersPercent = 100;
                                            }

                                            if (JSONgamepad.Absolute != null) // in 2.2 mapping power/pressure - Absolution. In 3.0 - Pressure.
                                            {
                                                if (JSONgamepad.Absolute is bool jsonGamepadStickAbsolute)
                                                {
                                                    if (!jsonGamepadStickAbsolute || (jsonGamepadStickAbsolute &&
                                                                                      triggersPercent != 100))
                                                    {
                                                        multidetectInhibitorCase = true;
                                                    }
                                                }
                                            }

                                        }

                                        if (multidetectInhibitorCase == false)
                                        {
                                            // This pattern and its three-entry, keyboard and mouse
                                            // counterparts are the only places in the loop that
                                            // change the sequence type.
                                            macroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                            mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(downGamepadButtonScanCode);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // Three-entry pattern: an unflagged leading rumble, then Down at index 1 and
                    // Up of the same button at index 2. Unlike the two-entry gamepad case, no
                    // repeat count limit is checked here.
                    if (i == 1 && macroCount == 3 && ((refActivator.Macros[0].Rumble != null) &&
                                                      !isRumbleFirstMacro))
                    {
                        // start-end+rumble
                        bool multidetectInhibitorCase = isKeyMacroState;
                        var JSONgamepad3 = refActivator.Macros[2].Gamepad;
                        // Only a gamepad entry at index 2 can complete this pattern.
                        if (JSONgamepad3 != null)
                        {
                            FixVirtualDS4TouchpadClickMapping(ref rewasdJson, ref JSONgamepad3);
                            ushort button3Index =
                                (ushort) KeyScanCodeV2.GetIndex(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(
                                    (GamepadButton) JSONgamepad3.ButtonId));

                            if (downGamepadButtonScanCode == button3Index)
                            {
                                if (JSONgamepad.Action == reWASDConfigJSON_3_0.Action.Down && JSONgamepad3.Action == reWASDConfigJSON_3_0.Action.Up)
                                {
                                    if (((GamepadButton) JSONgamepad.ButtonId).IsTouchpadTwoFingersTouch())
                                    {
                                        multidetectInhibitorCase = true; // старый тач должен быть преобразован корректно
                                    }

                                    if (((GamepadButton) JSONgamepad.ButtonId).IsAnyTriggerPress())
                                    {
                                        short triggersPercent = 100; // Deflection percentage convert. 
                                        if (JSONgamepad.Value is { } gmcpValue)
                                        {
                                            triggersPercent = (short) (((gmcpValue + 1) *
                                                                        100) / 32768);
                                        }

                                        if (triggersPercent > 100)
                                        {
                                            triggersPercent = 100;
                                        }

                                        if (JSONgamepad.Absolute != null) // in 2.2 mapping power/pressure - Absolution. In 3.0 - Pressure.
                                        {
                                            if (JSONgamepad.Absolute is bool jsonGamepadStickAbsolute)
                                            {
                                                if (!jsonGamepadStickAbsolute || (jsonGamepadStickAbsolute &&
                                                                                  triggersPercent != 100))
                                                {
                                                    multidetectInhibitorCase = true;
                                                }
                                            }
                                        }

                                    }

                                    if (multidetectInhibitorCase == false)
                                    {
                                        macroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                        mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(downGamepadButtonScanCode);
                                        return;
                                    }
                                }
                            }
                        }
                    }


                    // Gamepad binds
                    GamepadButton gamepadButton = (GamepadButton) JSONgamepad.ButtonId;

                    // Gamepad button description
                    GamepadButtonDescription buttonDescription =
                        GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton);

                    // A button with no description adds nothing, so ids without a description drop
                    // out of the sequence.
                    if (buttonDescription != null)
                    {
                        if (gamepadButton.IsAnyStickDirection())
                        {
                            // Deflection percentage convert
                            short pstAxisPercent = 0;
                            if (JSONgamepad.Value is { } stickValue)
                            {
                                // Same axis conversion as the one-key check; for example, 16383
                                // gives about 50.
                                pstAxisPercent = (short) (((stickValue + 1) *
                                                           100) / 32767);
                            }
                        
                            // A missing Compensation counts as false. Compensated percents may
                            // stay above 100, while all others are capped at 100.
                            var stickCompensation = JSONgamepad.Compensation ?? false; 
                        
                            if (!stickCompensation)
                            {
                                if (pstAxisPercent > 100)
                                {
                                    pstAxisPercent = 100;
                                }
                            }

                            // Left and down directions are stored as the direction RevertStickAxis
                            // returns, with the percent negated. For example, a left X deflection
                            // of 50 becomes -50 on the reverted button, whose description is
                            // looked up again.
                            if (gamepadButton.IsStickXLeft() || gamepadButton.IsStickYDown())
                            {
                                pstAxisPercent *= -1;
                                gamepadButton = gamepadButton.RevertStickAxis();
                                buttonDescription =
                                    GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton);
                            }

                            // Relative is set only when Absolute is explicitly false. A missing or
                            // true Absolute gives a non-relative stick item.
                            bool absolutePosition = (JSONgamepad.Absolute != null) &&                                                   
                                                    (JSONgamepad.Absolute is bool jsonGamepadStickAbsolute && jsonGamepadStickAbsolute == false);

                            // In a one-time sequence, a compensated stick writes its signed
                            // percent into the shared record for its axis, and a later entry for
                            // the same axis overwrites an earlier one. Nothing is added here,
                            // because the record is appended after the loop.
                            if ((stickCompensation) && macroSequence.MacroSequenceType == MacroSequenceType.Onetime)
                            {
                                // Onetime case: special compensation case with single pst percent refering two
                                // stick directoin sides (left + right), or two stick axis (LsX + LsY, ...)
                                if (macroGamepadStickCompensation != null)
                                {
                                    if (gamepadButton.IsLeftStickDirectionXAxis())
                                        macroGamepadStickCompensation.LeftStickX = pstAxisPercent;
                                    if (gamepadButton.IsLeftStickDirectionYAxis())
                                        macroGamepadStickCompensation.LeftStickY = pstAxisPercent;
                                    if (gamepadButton.IsRightStickDirectionXAxis())
                                        macroGamepadStickCompensation.RightStickX = pstAxisPercent;
                                    if (gamepadButton.IsRightStickDirectionYAxis())
                                        macroGamepadStickCompensation.RightStickY = pstAxisPercent;
                                }
                            }
                            else
                            {
                                // Without compensation, or outside one-time sequences, each stick
                                // entry becomes its own Down stick item. The continue then ends
                                // the iteration.
                                macroSequence.Add(new MacroGamepadStick(buttonDescription, MacroKeyType.Down)
                                {
                                    DeflectionPercentage = pstAxisPercent, Relative = absolutePosition
                                });
                                continue;
                            }
                        }
                        else if (gamepadButton.IsTouchpadSwipe() || gamepadButton.IsTouchpadZoom())
                        {
                            // Swipe and zoom take a stroke power of Value times 10, so 25 gives
                            // 250, and 250 is used when no value is stored.
                            ushort tyValue = 250; // default system stroke power
                            if (JSONgamepad.Value is { } gmcpValue)
                            {
                                tyValue = (ushort) (gmcpValue * 10);
                            }

                            if (gamepadButton.IsTouchpadSwipe())
                            {
                                macroSequence.Add(new MacroTouchSwipe(tyValue, gamepadButton));
                            }

                            if (gamepadButton.IsTouchpadZoom())
                            {
                                macroSequence.Add(new MacroTouchZoom(tyValue, gamepadButton));
                            }
                        }
                        else
                        {
                            // The JSON action is converted in light of the sequence type, and
                            // entries that give InvalidType are dropped.
                            var macroKeyType =
                                ConvertActivatorKeyAction(JSONgamepad.Action, macroSequence.MacroSequenceType);

                            if (macroKeyType != MacroKeyType.InvalidType)
                            {
                                // Stick direction bind special case
                                if ((macroKeyType == MacroKeyType.Down) || (macroKeyType == MacroKeyType.SingleDown))
                                {
                                    // Down and SingleDown trigger presses carry a pressure
                                    // percent, worked out as in the one-key check. Negative or
                                    // over-100 results become 100.
                                    if (buttonDescription
                                        .Button.IsAnyTriggerPress()) // This triggers have binary behavior
                                    {
                                        short triggersPercent = 100; // Deflection percentage convert. 
                                        if (JSONgamepad.Value is { } gmcpValue)
                                        {
                                            triggersPercent = (short) (((gmcpValue + 1) *
                                                                        100) / 32768);
                                        }

                                        if (triggersPercent < 0 || triggersPercent > 100)
                                        {
                                            triggersPercent = 100; // Wrong data? - no issue
                                        }

                                        macroSequence.Add(new MacroGamepadBinding(buttonDescription, macroKeyType)
                                        {
                                            DeflectionPercentage = triggersPercent
                                        });
                                        // Skips the plain binding below so the trigger isn't added
                                        // twice.
                                        continue;
                                    }
                                }

                                // DS3 analog buttons divide by 255 instead. For example, 127 gives
                                // (128*100)/255 = 50 and 254 gives 100.
                                bool isDS3AnalogCase = false;
                                short ds3Analog = 100;
                                if (buttonDescription.Button.IsDS3AnalogButton())
                                {
                                    if (JSONgamepad.Value is { } gmcpValue)
                                    {
                                        ds3Analog = (short) (((gmcpValue + 1) * 100) / 255);
                                    }

                                    if (ds3Analog < 0 || ds3Analog > 100)
                                    {
                                        ds3Analog = 100; // Wrong data? - no issue
                                    }

                                    // Only a partial press keeps its percent; a full press, a
                                    // missing value or an out-of-range value gives a plain
                                    // binding.
                                    isDS3AnalogCase = ds3Analog != 100;
                                }

                                if (isDS3AnalogCase)
                                {
                                    macroSequence.Add(new MacroGamepadBinding(buttonDescription, macroKeyType)
                                    {
                                        DeflectionPercentage = ds3Analog
                                    });
                                }
                                else
                                {
                                    macroSequence.Add(new MacroGamepadBinding(buttonDescription,
                                        macroKeyType));
                                }
                            }
                        }
                    }
                }
                // Keyboard binds
                else if (refActivator.Macros[i].Keyboard != null)
                {
                    var keyItem = refActivator.Macros[i].Keyboard;
                   
                    // The key is found by matching its Description against either description
                    // column of SCAN_CODE_TABLE, and the index is stored as a byte.
                    var downKeyboardButtonScanCode =
                        (byte) KeyScanCodeV2.GetIndex(
                                System.Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item =>
                                    item.Description == keyItem.Description || item.AltDescription == keyItem.Description)); 


                    // Same one-key pattern as for gamepad buttons. A key has no pressure or
                    // deflection, so only the macro param can stop it.
                    if ((i == 0 && macroCount == 1) || (i == 1 && macroCount == 2 &&
                                                        refActivator.Macros[0].Rumble !=
                                                        null && !isRumbleFirstMacro))
                    {
                        // multi bind to single bind
                        if (isKeyMacroState == false)
                        {
                            mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(downKeyboardButtonScanCode);
                            return;
                        }
                    }

                    // Down then Up of the same key becomes hold-until-release. The pair stays a
                    // macro if the repeat count is 2 or more or the macro param is set.
                    if (i == 0 && macroCount == 2) // two old compatibility mapping case
                    {
                        // Only a keyboard entry at index 1 can complete the pair.
                        var JSONkeys2 = refActivator.Macros[1].Keyboard;
                        if (JSONkeys2 != null)
                        {
                            byte button2Index =
                                (byte) KeyScanCodeV2.GetIndex(
                                        System.Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item =>
                                            item.Description == JSONkeys2.Description || item.AltDescription == JSONkeys2.Description)); 

                            if (downKeyboardButtonScanCode == button2Index)
                            {
                                if (keyItem.Action == reWASDConfigJSON_3_0.Action.Down && JSONkeys2.Action == reWASDConfigJSON_3_0.Action.Up)
                                {
                                    if ((macroSequence.RepeatCount < 2) &&
                                        (isKeyMacroState == false))
                                    {
                                        macroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                        mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(downKeyboardButtonScanCode);
                                        return;
                                    }
                                }

                            }
                        }
                    }


                    // Three-entry keyboard pattern after an unflagged leading rumble. It uses the
                    // same repeat-count and macro-param rules as the two-entry case.
                    if (i == 1 && macroCount == 3 && ((refActivator.Macros[0].Rumble != null) &&
                                                      !isRumbleFirstMacro))
                    {
                        // start-end+rumble
                        var JSONkeys3 = refActivator.Macros[2].Keyboard;
                        if (JSONkeys3 != null)
                        {
                            byte button3Index =
                                (byte) KeyScanCodeV2.GetIndex(
                                        System.Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item =>
                                            item.Description == JSONkeys3.Description || item.AltDescription == JSONkeys3.Description)); 

                            if (downKeyboardButtonScanCode == button3Index)
                            {
                                if (keyItem.Action == reWASDConfigJSON_3_0.Action.Down && JSONkeys3.Action == reWASDConfigJSON_3_0.Action.Up)
                                {
                                    if ((macroSequence.RepeatCount < 2) &&
                                        (isKeyMacroState == false))
                                    {
                                        macroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
                                        mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(downKeyboardButtonScanCode);
                                        return;
                                    }
                                }

                            }
                        }
                    }

                    // A key that matched no pattern is added with its converted action, and
                    // InvalidType actions are dropped.
                    var macroKeyType =
                        ConvertActivatorKeyAction(refActivator.Macros[i].Keyboard.Action, macroSequence.MacroSequenceType);

                    if (macroKeyType != MacroKeyType.InvalidType)
                    {
                        macroSequence.Add(new MacroKeyBinding(downKeyboardButtonScanCode, macroKeyType));
                    }
                }
                // Mouse binds
                else if (refActivator.Macros[i].Mouse != null)
                {
                    var refMouse = refActivator.Macros[i].Mouse;
                    // 0 marks that no button mapping was found. Such an entry adds nothing unless
                    // its direction or wheel maps.
                    byte downMouseButtonScanCode = 0;
                    if (refMouse.ButtonId is { } buttonId)
                    {
                        if (ConvertMouseButtonId(buttonId, out MouseButton mouseButton))
                        {
                            var downKeyScanCode = KeyScanCodeV2.FindKeyScanCodeByMouseButton(mouseButton);
                            // Buttons whose conversion fails or has no scan code leave the index
                            // at 0.
                            if (downKeyScanCode != KeyScanCodeV2.NoMap)
                            {
                                downMouseButtonScanCode = (byte) KeyScanCodeV2.GetIndex(downKeyScanCode);
                            }
                        }
                    }

                    // A mouse direction maps to a single key at once, at any position in the list,
                    // unless the macro param is set. Items already added to macroSequence remain.
                    if (refMouse.Direction is { } direction)
                    {
                        var keyScanCode = FindKeyScanCodeByMouseDirection(direction);
                        if ((keyScanCode != KeyScanCodeV2.NoMap) && (isKeyMacroState == false))
                        {
                            downMouseButtonScanCode = (byte) KeyScanCodeV2.GetIndex(keyScanCode);

                            mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(downMouseButtonScanCode);
                            return;
                        }
                    }

                    // The wheel is checked after the direction, so an entry whose direction maps
                    // never reaches it. A mapped wheel also returns at once, at any position.
                    if (refMouse.Wheel is { } wheel)
                    {
                        var keyScanCode = FindKeyScanCodeByWheelDirection(wheel);
                        if ((keyScanCode != KeyScanCodeV2.NoMap) && (isKeyMacroState == false))
                        {
                            downMouseButtonScanCode = (byte) KeyScanCodeV2.GetIndex(keyScanCode);

                            mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(downMouseButtonScanCode);
                            return;
                        }
                    }

                    // The button one-key patterns mirror the keyboard ones, comparing byte indexes
                    // of the converted mouse buttons.
                    if (downMouseButtonScanCode != 0)
                    {
                        if ((i == 0 && macroCount == 1) || (i == 1 && macroCount == 2 &&
                                                            refActivator.Macros[0].Rumble !=
                                                            null && !isRumbleFirstMacro))
                        {
                            // multi bind to single bind
                            if (isKeyMacroState == false)
                            {
                                mappedKey = KeyScanCodeV2.GetKeyScanCodeByIndex(downMouseButtonScanCode);
                                return;
                            }
                        }

                        if (i == 0 && macroCount == 2) // two old compatibility mapping case
                        {
                            // Only a mouse entry at index 1 whose button id converts and has a
                            // scan code can complete the pair.
                            var JSONmouses2 = refActivator.Macros[1].Mouse;
                            if (JSONmouses2 != null)
                            {
                                if (JSONmouses2.ButtonId is { } button2Id)
                                {
                                    if (ConvertMouseButtonId(button2Id, out MouseButton mouseButton))
                                    {
                                        var downKeyScanCode = KeyScanCodeV2.FindKeyScanCodeByMouseButton(mouseButton);
                                        if (downKeyScanCode != KeyScanCodeV2.NoMap)
                                        {
                                            byte button2Index =
                                                (byte) KeyScanCodeV2.GetIndex(downKeyScanCode);


                                            if (downMouseButtonScanCode == button2Index)
                                            {
                                                if (refMouse.Action == reWASDConfigJSON_3_0.Action.Down && JSONmouses2.Action == reWASDConfigJSON_3_0.Action.Up)
                                                {
                                                    if ((macroSequence.RepeatCount < 2) &&
                                                        (isKeyMacroState == false))
                                                    {
                                                        macroSequence.MacroSequenceType =
                                                            MacroSequenceType.HoldUntilRelease;
                                                        mappedKey =
                                                            KeyScanCodeV2.GetKeyScanCodeByIndex(downMouseButtonScanCode);
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (i == 1 && macroCount == 3 && ((refActivator.Macros[0].Rumble != null) &&
                                                          !isRumbleFirstMacro))
                        {
                            // start-end+rumble
                            var JSONmouses3 = refActivator.Macros[2].Mouse;
                            // Only a mouse entry at index 2 whose button id converts and has a
                            // scan code can complete this pattern.
                            if (JSONmouses3 != null)
                            {
                                if (JSONmouses3.ButtonId is { } button3Id)
                                {
                                    if (ConvertMouseButtonId(button3Id, out MouseButton mouseButton))
                                    {
                                        var downKeyScanCode = KeyScanCodeV2.FindKeyScanCodeByMouseButton(mouseButton);
                                        if (downKeyScanCode != KeyScanCodeV2.NoMap)
                                        {
                                            byte button3Index =
                                                (byte) KeyScanCodeV2.GetIndex(downKeyScanCode);


                                            if (downMouseButtonScanCode == button3Index)
                                            {
                                                if (refMouse.Action == reWASDConfigJSON_3_0.Action.Down && JSONmouses3.Action == reWASDConfigJSON_3_0.Action.Up)
                                                {
                                                    if ((macroSequence.RepeatCount < 2) &&
                                                        (isKeyMacroState == false))
                                                    {
                                                        macroSequence.MacroSequenceType =
                                                            MacroSequenceType.HoldUntilRelease;
                                                        mappedKey =
                                                            KeyScanCodeV2.GetKeyScanCodeByIndex(downMouseButtonScanCode);
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Otherwise the button is added as a key binding with its converted
                        // action, the same way keyboard keys are.
                        var macroKeyType =
                            ConvertActivatorKeyAction(refMouse.Action, macroSequence.MacroSequenceType);

                        if (macroKeyType != MacroKeyType.InvalidType)
                        {
                            macroSequence.Add(new MacroKeyBinding(downMouseButtonScanCode, macroKeyType));
                        }
                    }
                }
                else if (refActivator.Macros[i].UserCommand is { Id: not 0 } macroUserCommand)
                {
                    // A user command with a non-zero Id is looked up by Id in the config's command
                    // list, then in REWASD_USER_COMMAND_TABLE by its Type. A match becomes
                    // mappedKey, even with the macro param set, and ends reading. Any miss, or a
                    // Type of 0 or below, leaves the entry ignored.
                    var userCommands = JsonGetUserCommandsList(ref rewasdJson, false);
                    if (userCommands?.Count > 0)
                    {
                        var userCommand = userCommands.Find(x => x.Id == macroUserCommand.Id);
                        if (userCommand?.Type > 0)
                        {
                            // Null slots in the table are skipped.
                            var userCommandType = System.Array.Find(BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE, x =>
                                x is not null && x.CommandId == userCommand.Type);
                            if (userCommandType is not null)
                            {
                                mappedKey = userCommandType;
                                return;
                            }
                        }
                    }
                }
            }


            // The compensation record is appended once, after all other items. It is added only
            // when at least one of its four axes is non-zero, so a record with all zeros adds
            // nothing.
            if (macroSequence.MacroSequenceType == MacroSequenceType.Onetime && macroGamepadStickCompensation != null)
            {
                // Onetime case: special compensation case with single pst percent refering two
                // stick directoin sides (left + right), or two stick axis (LsX + LsY, ...)
                if (macroGamepadStickCompensation.LeftStickX != 0 || macroGamepadStickCompensation.LeftStickY != 0 ||
                    macroGamepadStickCompensation.RightStickX != 0 || macroGamepadStickCompensation.RightStickY != 0)
                {
                    macroSequence.Add(macroGamepadStickCompensation);
                }
            }
        }
    }
}
