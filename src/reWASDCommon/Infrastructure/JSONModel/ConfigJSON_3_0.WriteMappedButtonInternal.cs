/*
 * Converts one button binding's single activator into a mapping entry of the 3.0 JSON
 * configuration and appends it to the configuration's mapping list. The method reads the root JSON
 * object and, for a shift mapping, resolves the target shift by id. It then builds a Mapping whose
 * condition holds the mask id and fills in the activator mode and parameters, a top-level rumble
 * entry, the description, jump-to-layer, and an ordered Macros list taken from either the mapped
 * key or the macro sequence. Caller flags can leave out rumble, description, jump-to-shift or
 * macros. The mapping is added only when at least one payload part ends up present, and several
 * guard cases return early without writing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.Infrastructure.JSONModel
{
    /// <summary>
    /// Represents configuration of ReWASD.
    /// </summary>
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Saves the mapped button to JSON.
        /// </summary>
        /// <param name="maskId">The mask identifier.</param>
        /// <param name="binding">The binding.</param>
        /// <param name="isShift">If set to <c>true</c> - Assignment to Shift.</param>
        /// <param name="shiftNum">The shift number.</param>
        /// <param name="saveZeroRumble">If set to <c>true</c> - If the vibration duration is 0, the vibration setting will not be saved.</param>
        /// <param name="saveMacros">If set to <c>true</c> - Macros will be saved.</param>
        /// <param name="saveDescription">If set to <c>true</c> - Mapping description will be saved.</param>
        /// <param name="saveJumpToShift">If set to <c>true</c> - Jump To Shift will be saved.</param>
        private void WriteMappedButtonInternal(uint maskId, XBEliteWPF.Infrastructure.KeyBindingsModel.XB.XBBinding binding, bool isShift, int shiftNum = 1, bool saveZeroRumble = true, bool saveMacros = true, bool saveDescription = true, bool saveJumpToShift = true)
        {
            // The root object comes from JsonGet. When it yields null there is nowhere to write,
            // so the method returns before the binding is even read.
            reWASDConfigJSON_3_0.RewasdJson json = JsonGet(false);
            if (json == null) { return; }

            // newShift stays null for a base-layer mapping. Later it decides whether a
            // NoInheritance key can be recorded, because only a shift carries an UnheritableMasks
            // list.
            reWASDConfigJSON_3_0.ShiftShift newShift = null;

            if (isShift)
            {
                // A shift mapping needs an existing shift whose Id equals shiftNum. If the shift
                // list or the matching entry is missing, the binding is dropped without any
                // output.
                var shifts = JsonGetShiftList(ref json, true);
                if (shifts == null) { return; }
                newShift = shifts.Find(x => x.ShiftShift.Id == shiftNum)?.ShiftShift;
                if (newShift == null) { return; }
            }

            // The mapping list receives the finished entry only at the very end, through a
            // null-conditional call, so a null list results in no output rather than an exception.
            // The user-command list is only checked for null before a user command is resolved.
            var mappings = JsonGetMappingList(ref json, true);
            var userCommands = JsonGetUserCommandsList(ref json, true);

            XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB.ActivatorXBBinding activator = binding.SingleActivator;

            // Only the binding's single activator is written; a null activator gives nothing.
            if (activator == null) { return; }
            // Returns when the activator carries nothing to save: no macro items, no virtual
            // mapping, no description, and JumpToShift at -1, the value that the jump check below
            // treats as no jump. Rumble flags alone do not get past this check.
            if (activator.MacroSequence.Count == 0 && !activator.IsVirtualMappingPresent && !activator.IsDescriptionPresent && activator.JumpToShift == -1) { return; }

            reWASDConfigJSON_3_0.Mapping map = new reWASDConfigJSON_3_0.Mapping();

            // Every mapping gets a Condition with a Mask, each created here only if the new
            // Mapping does not already supply one.
            if (map.Condition == null) { map.Condition = new reWASDConfigJSON_3_0.Condition(); }

            if (isShift)
            {
                // ShiftId reuses shiftNum, which has already been matched to an existing shift's
                // Id. A base-layer mapping leaves ShiftId unset by this method.
                map.Condition.ShiftId = shiftNum;
            }

            if (map.Condition.Mask == null) { map.Condition.Mask = new reWASDConfigJSON_3_0.ConditionMask(); }

            // The same maskId is later added to a shift's UnheritableMasks when a NoInheritance
            // key is met.
            map.Condition.Mask.Id = maskId;

            // FixMacroSequenceKeys runs on the binding's own sequence before any of its items is
            // read below, so everything written afterwards sees the result of that call.
            if (activator.MacroSequence.Count > 0) { activator.MacroSequence.FixMacroSequenceKeys(); }

            //set single type, mode onetime

            if (activator.IsVirtualMappingPresent || !string.IsNullOrEmpty(activator.Description))
            {
                // A virtual mapping or a non-empty description needs an activator block, which is
                // forced to Single type and Onetime mode here. The macro branch and the
                // single-activator branch below may replace this mode, so Onetime is only what
                // remains when neither of them supplies another one.
                if (map.Condition.Mask.Activator == null) { map.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator() { Type = reWASDConfigJSON_3_0.ActivatorType.Single }; }
                map.Condition.Mask.Activator.Type = reWASDConfigJSON_3_0.ActivatorType.Single;
                map.Condition.Mask.Activator.Mode = reWASDConfigJSON_3_0.Mode.Onetime;
            }

            //macro sequence

            if (activator.MacroSequence.Count > 0 || activator.IsRumble)
            {
                // This block runs for a non-empty macro sequence or for rumble, and it fills the
                // mode and Params. The activator is created here as well, because a rumble-only
                // activator skips the earlier block.
                if (map.Condition.Mask.Activator == null)
                {
                    map.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator() { Type = reWASDConfigJSON_3_0.ActivatorType.Single };
                }

                reWASDConfigJSON_3_0.Mode mode;

                // ConvertMacroSequenceType derives the JSON mode from the sequence type, the turbo
                // and toggle flags, and the repeat count. The mode is applied only when the
                // conversion reports success; otherwise any mode set above stays in place.
                if (ConvertMacroSequenceType(reWASDCommon.Infrastructure.Enums.ActivatorType.Single, activator.MacroSequence.MacroSequenceType, out mode, activator.turboFlagForCompiler, activator.toggleFlagForCompiler, activator.MacroSequence.RepeatCount))
                {
                    map.Condition.Mask.Activator.Mode = mode;
                    if (map.Condition.Mask.Activator.Mode == reWASDConfigJSON_3_0.Mode.Onetime)
                    {
                        if (map.Condition.Mask.Activator.Params == null) { map.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams(); }
                        // Only a Onetime result marks Params.expert. Params is created lazily
                        // throughout, so an activator with no parameters keeps Params null.
                        map.Condition.Mask.Activator.Params.expert = true;
                    }
                }

                //macro param

                if (activator.MacroSequence != null && activator.MacroSequence.Count > 0 && activator.MacroSequence.Count <= 2)
                {
                    // Sequences of one or two items that contain a binding or a stick item get
                    // Params.macro set. Longer sequences never get this flag here, and the Count >
                    // 0 part skips an empty sequence.
                    if (activator.MacroSequence.Any(x => x.IsBinding || x.IsGamepadStick))
                    {
                        if (map.Condition.Mask.Activator.Params == null) { map.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams(); }
                        map.Condition.Mask.Activator.Params.macro = true;
                    }
                }

                //params times and pause (if not turbo)

                if (!activator.turboFlagForCompiler && !activator.toggleFlagForCompiler)
                {
                    // Without turbo or toggle, the repeat count and repeat interval of a Onetime
                    // sequence become times and pause, clamped at 9999 and 2550. For example, a
                    // RepeatCount of 12000 writes 9999 and a RepeatInterval of 3000 writes 2550,
                    // while a count of 1 or an interval of 0 writes nothing. Key delay is handled
                    // separately below.
                    if (activator.MacroSequence.IsOnetime && activator.MacroSequence.RepeatCount > 1)
                    {
                        if (map.Condition.Mask.Activator.Params == null) { map.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams(); }
                        map.Condition.Mask.Activator.Params.times = activator.MacroSequence.RepeatCount <= 9999 ? activator.MacroSequence.RepeatCount : 9999;
                    }

                    if (activator.MacroSequence.IsOnetime && activator.MacroSequence.RepeatInterval > 0)
                    {
                        if (map.Condition.Mask.Activator.Params == null) { map.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams(); }
                        if (activator.MacroSequence.RepeatInterval <= 2550)
                        {
                            map.Condition.Mask.Activator.Params.pause = activator.MacroSequence.RepeatInterval;
                        }
                        else
                        {
                            map.Condition.Mask.Activator.Params.pause = 2550;
                        }
                    }
                }
                else //params pause (if turbo)
                {
                    // With turbo or toggle set, pause comes from TurboDelay only when turbo is set
                    // and the delay lies in 1..60000. Unlike the interval above it is not clamped,
                    // so 70000 writes no pause at all. Toggle alone writes no pause.
                    if (activator.turboFlagForCompiler && activator.TurboDelay > 0 && activator.TurboDelay <= 60000)
                    {
                        if (map.Condition.Mask.Activator.Params == null) { map.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams(); }
                        map.Condition.Mask.Activator.Params.pause = activator.TurboDelay;
                    }
                }

                //params delay

                if (!(activator.MacroSequence.Count == 0 && activator.IsVirtualMappingPresent && activator.MappedKey != KeyScanCodeV2.NoInheritance) && (activator.MacroSequence.Count <= 0 || !activator.MacroSequence.IsHoldUntilRelease))
                {
                    // Key delay is skipped in two cases: a plain virtual key mapping (no macro
                    // items and a mapped key other than NoInheritance) and a non-empty
                    // HoldUntilRelease sequence. Otherwise KeyDelay is written when it lies in
                    // 0..500 and is not 10. So 0 and 250 are written, while 10 and 600 leave delay
                    // absent.
                    if (activator.MacroSequence.KeyDelay >= 0 && activator.MacroSequence.KeyDelay <= 500 && activator.MacroSequence.KeyDelay != 10)
                    {
                        if (map.Condition.Mask.Activator.Params == null) { map.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams(); }
                        map.Condition.Mask.Activator.Params.delay = activator.MacroSequence.KeyDelay;
                    }
                }
            }

            //rumble

            if (saveZeroRumble)
            {
                // With saveZeroRumble set, a top-level rumble entry is written when RumbleDuration
                // is positive and at least one of the four channels is enabled with a speed of
                // 1..100. Each channel is then copied only if it passes the same test, so an
                // enabled channel at 0 or at 120 is left out. The duration is capped, so 4000
                // becomes 2550.
                if (activator.IsRumble && activator.RumbleDuration > 0)
                {
                    uint rumbleDuration = activator.RumbleDuration;

                    if (activator.IsRumbleLeftTrigger && activator.RumbleLeftTriggerSpeed > 0 && activator.RumbleLeftTriggerSpeed <= 100 ||
                        activator.IsRumbleRightTrigger && activator.RumbleRightTriggerSpeed > 0 && activator.RumbleRightTriggerSpeed <= 100 ||
                        activator.IsRumbleLeftMotor && activator.RumbleLeftMotorSpeed > 0 && activator.RumbleLeftMotorSpeed <= 100 ||
                        activator.IsRumbleRightMotor && activator.RumbleRightMotorSpeed > 0 && activator.RumbleRightMotorSpeed <= 100)
                    {
                        // This rumble entry is added before any mapped-key or sequence entry, so
                        // when present it sits at index 0 of Macros.
                        if (map.Macros == null) { map.Macros = new List<reWASDConfigJSON_3_0.RewasdJso>(); }

                        reWASDConfigJSON_3_0.RewasdJso mappingRumble = new reWASDConfigJSON_3_0.RewasdJso { Rumble = new reWASDConfigJSON_3_0.Rumble() };

                        if (rumbleDuration <= 2550)
                        {
                            if (rumbleDuration > 0)
                            {
                                mappingRumble.Rumble.Duration = rumbleDuration;
                            }
                        }
                        else
                        {
                            mappingRumble.Rumble.Duration = 2550;
                        }

                        if (activator.IsRumbleLeftTrigger && activator.RumbleLeftTriggerSpeed > 0 && activator.RumbleLeftTriggerSpeed <= 100)
                        {
                            // Amplitude, Trigger and Motor are created only when a channel of
                            // their group is copied, so a group with no valid channel stays null.
                            if (mappingRumble.Rumble.Amplitude == null) { mappingRumble.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                            if (mappingRumble.Rumble.Amplitude.Trigger == null) { mappingRumble.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger(); }
                            mappingRumble.Rumble.Amplitude.Trigger.Left = activator.RumbleLeftTriggerSpeed;
                        }

                        if (activator.IsRumbleRightTrigger && activator.RumbleRightTriggerSpeed > 0 && activator.RumbleRightTriggerSpeed <= 100)
                        {
                            if (mappingRumble.Rumble.Amplitude == null) { mappingRumble.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                            if (mappingRumble.Rumble.Amplitude.Trigger == null) { mappingRumble.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger(); }
                            mappingRumble.Rumble.Amplitude.Trigger.Right = activator.RumbleRightTriggerSpeed;
                        }

                        if (activator.IsRumbleLeftMotor && activator.RumbleLeftMotorSpeed > 0 && activator.RumbleLeftMotorSpeed <= 100)
                        {
                            if (mappingRumble.Rumble.Amplitude == null) { mappingRumble.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                            if (mappingRumble.Rumble.Amplitude.Motor == null) { mappingRumble.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor(); }
                            mappingRumble.Rumble.Amplitude.Motor.Left = activator.RumbleLeftMotorSpeed;
                        }

                        if (activator.IsRumbleRightMotor && activator.RumbleRightMotorSpeed > 0 && activator.RumbleRightMotorSpeed <= 100)
                        {
                            if (mappingRumble.Rumble.Amplitude == null) { mappingRumble.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                            if (mappingRumble.Rumble.Amplitude.Motor == null) { mappingRumble.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor(); }
                            mappingRumble.Rumble.Amplitude.Motor.Right = activator.RumbleRightMotorSpeed;
                        }

                        map.Macros.Add(mappingRumble);
                    }
                }
            }

            //save description

            if (saveDescription)
            {
                // A non-empty description is copied to the mapping. The activator exists at this
                // point because the same condition created it earlier, and a mode still unset
                // falls back to Onetime.
                if (!string.IsNullOrEmpty(activator.Description))
                {
                    map.Description = activator.Description;

                    //set mode onetime if no mode
                    if (!map.Condition.Mask.Activator.Mode.HasValue)
                    {
                        map.Condition.Mask.Activator.Mode = reWASDConfigJSON_3_0.Mode.Onetime;
                    }
                }
            }

            //save jump to shift

            if (saveJumpToShift)
            {
                // A JumpToShift of 0..19 becomes JumpToLayer; -1 and any other value outside that
                // range write nothing. A delay is written only when its checkbox is set and the
                // value is positive, and Postpone is written only together with such a delay.
                if (activator.JumpToShift >= 0 && activator.JumpToShift <= 19)
                {
                    map.JumpToLayer = new reWASDConfigJSON_3_0.JumpToLayer() { Layer = activator.JumpToShift };

                    if (activator.IsDelayBerforeJumpChecked && activator.DelayBerforeJump > 0)
                    {
                        map.JumpToLayer.Delay = activator.DelayBerforeJump;
                        if (activator.IsPostponeMapping)
                        {
                            // Postpone is assigned only when true, so a false value leaves the
                            // property untouched.
                            map.JumpToLayer.Postpone = activator.IsPostponeMapping;
                        }
                    }
                }
            }

            // With saveMacros off, neither the mapped key nor any sequence item is written. Only
            // rumble, description and jump-to-layer can then make the mapping worth adding.
            if (saveMacros)
            {
                //create macros block

                if (activator.MacroSequence.Count > 0 || (activator.MacroSequence.Count == 0 && activator.IsVirtualMappingPresent))
                {
                    // The list is created whenever a sequence or a virtual mapping exists, even if
                    // nothing ends up in it. An empty list is cleared to null at the end.
                    if (map.Macros == null) { map.Macros = new List<reWASDConfigJSON_3_0.RewasdJso>(); }
                }

                /*
                * mapped buttons
                */

                //single activator

                if (activator.MacroSequence.Count == 0 && activator.IsVirtualMappingPresent)
                {
                    // For a key mapped without macro items, the mode is converted as a
                    // HoldUntilRelease sequence with one repeat, combined with the turbo and
                    // toggle flags. On success it replaces the Onetime mode set earlier. The turbo
                    // pause follows the same 1..60000 rule as in the macro branch.
                    reWASDConfigJSON_3_0.Mode mode;

                    if (ConvertMacroSequenceType(reWASDCommon.Infrastructure.Enums.ActivatorType.Single, reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease, out mode, activator.turboFlagForCompiler, activator.toggleFlagForCompiler, 1))
                    {
                        map.Condition.Mask.Activator.Mode = mode;
                    }

                    //params pause (if turbo)

                    if (activator.turboFlagForCompiler && activator.TurboDelay > 0 && activator.TurboDelay <= 60000)
                    {
                        if (map.Condition.Mask.Activator.Params == null) { map.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams(); }
                        map.Condition.Mask.Activator.Params.pause = activator.TurboDelay;
                    }

                    //block storage
                    if (activator.MappedKey == KeyScanCodeV2.NoInheritance)
                    {
                        // NoInheritance writes no macro entry; instead maskId is added to the
                        // shift's UnheritableMasks. Outside a shift newShift is null and the
                        // method returns at once, so no mapping is added for this binding, not
                        // even its description or jump.
                        if (newShift == null) { return; }

                        if (newShift.UnheritableMasks == null) { newShift.UnheritableMasks = new List<long>(); }
                        newShift.UnheritableMasks.Add(maskId);
                    }
                    else
                    {
                        //plugin | stick | dpad | touchpad | gyroaxis 

                        KeyScanCodeV2 ks = activator.MappedKey as KeyScanCodeV2;
                        // Only a valid KeyScanCodeV2 takes this path. Its table index is cast to
                        // byte and reused as the keyboard button id and as the base for the mouse
                        // button number. Anything else, including an invalid scan code, goes to
                        // the else branch.
                        if (ks != null && KeyScanCodeV2.IsValid(ks))
                        {
                            uint scancode = (byte)KeyScanCodeV2.GetIndex(ks);

                            if (activator.MappedKey.IsGamepadOrGyroTilt)
                            {
                                // A gamepad or gyro-tilt key becomes a Gamepad entry only when it
                                // maps to a real button that has a known description. Id is fixed
                                // at 1 here, while sequence items below use GamepadIndex + 1.
                                // Stick directions get full deflection 32767 as an absolute value,
                                // and touchpad swipe or zoom buttons get a value of 25.
                                GamepadButton gamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(ks);

                                if (gamepadButton != GamepadButton.BTN_EMPTY && XBEliteWPF.Infrastructure.GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton) != null)
                                {
                                    reWASDConfigJSON_3_0.RewasdJso mappingStick = new reWASDConfigJSON_3_0.RewasdJso();
                                    if (mappingStick.Gamepad == null) { mappingStick.Gamepad = new reWASDConfigJSON_3_0.Gamepad(); }
                                    mappingStick.Gamepad.Id = 1;
                                    mappingStick.Gamepad.ButtonId = (int)gamepadButton;

                                    if (gamepadButton.IsAnyStickDirection())
                                    {
                                        mappingStick.Gamepad.Value = 32767;
                                        mappingStick.Gamepad.Absolute = true;
                                    }

                                    if (gamepadButton.IsTouchpadSwipeOrZoom())
                                    {
                                        mappingStick.Gamepad.Value = 25;
                                    }

                                    string descGamepadButton = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetGamepadButtonDescription(gamepadButton);
                                    if (!string.IsNullOrEmpty(descGamepadButton))
                                    {
                                        // The description is optional; a null or empty one leaves
                                        // the property unset.
                                        mappingStick.Gamepad.Description = descGamepadButton;
                                    }
                                    map.Macros.Add(mappingStick);
                                }
                            }

                            //keyboard | mouse

                            if (activator.MappedKey.IsKeyboard || activator.MappedKey.IsMouse)
                            {
                                // Keyboard and mouse keys share one entry, and a key that reports
                                // both fills both blocks. A keyboard key writes the byte index as
                                // ButtonId and takes its description from SCAN_CODE_TABLE at that
                                // same index.
                                reWASDConfigJSON_3_0.RewasdJso mappingMacro = new reWASDConfigJSON_3_0.RewasdJso();

                                if (activator.MappedKey.IsKeyboard)
                                {
                                    if (mappingMacro.Keyboard == null) { mappingMacro.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard(); }

                                    mappingMacro.Keyboard.ButtonId = scancode;
                                    mappingMacro.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[(int)scancode].Description;
                                }

                                if (activator.MappedKey.IsMouse)
                                {
                                    if (mappingMacro.Mouse == null) { mappingMacro.Mouse = new reWASDConfigJSON_3_0.MacroMouse(); }

                                    if (activator.MappedKey.IsMouseDigital)
                                    {
                                        // Digital mouse buttons are numbered from 1, counting from
                                        // table index 248. For example, index 248 writes 1 and
                                        // index 250 writes 3.
                                        mappingMacro.Mouse.ButtonId = scancode - 248 + 1;
                                    }

                                    if (activator.MappedKey.IsMouseDirection || activator.MappedKey.IsMouseFlickDirection)
                                    {
                                        reWASDConfigJSON_3_0.Direction dir;
                                        // The direction is parsed from the key's description and
                                        // assigned only if parsing succeeds. The Flick flag is
                                        // still set for a flick key even when parsing fails. Wheel
                                        // keys fill Wheel the same way.
                                        if (GetMouseDirection(activator.MappedKey.Description, out dir))
                                        {
                                            mappingMacro.Mouse.Direction = dir;
                                        }

                                        if (activator.MappedKey.IsMouseFlickDirection)
                                        {
                                            mappingMacro.Mouse.Flick = true;
                                        }
                                    }

                                    if (activator.MappedKey.IsMouseWheel)
                                    {
                                        reWASDConfigJSON_3_0.Direction dir;
                                        if (GetMouseWheelDirection(activator.MappedKey.Description, out dir))
                                        {
                                            mappingMacro.Mouse.Wheel = dir;
                                        }
                                    }
                                }

                                map.Macros.Add(mappingMacro);
                            }
                        }
                        else
                        {
                            //UC

                            XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.BaseRewasdUserCommand userCommand = activator.MappedKey as XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.BaseRewasdUserCommand;
                            // A user command is saved by id. GetUserCommandId obtains the id
                            // through the root json, and 0 means no id, in which case no entry is
                            // added. The lookup is attempted only when the user-command list is
                            // non-null.
                            if (userCommand != null && userCommands != null)
                            {
                                long userCommandId = GetUserCommandId(ref json, userCommand, true);

                                if (userCommandId != 0)
                                {
                                    reWASDConfigJSON_3_0.RewasdJso mappingUC = new reWASDConfigJSON_3_0.RewasdJso();
                                    if (mappingUC.UserCommand == null) { mappingUC.UserCommand = new reWASDConfigJSON_3_0.UserCommand(); }
                                    mappingUC.UserCommand.Id = userCommandId;

                                    map.Macros.Add(mappingUC);
                                }
                            }
                        }
                    }
                }

                /*
                * macro sequence
                */

                bool writte = false;

                // Each sequence item is tested against every kind in turn with independent ifs, so
                // the entries in Macros follow the sequence order. The writte flag lets only the
                // first stick-compensation item of a Onetime sequence be written.
                for (int i = 0; i < activator.MacroSequence.Count; i++)
                {
                    //touchpad swipe x and y
                    if (activator.MacroSequence[i].IsTouchSwipe)
                    {
                        // Swipe items are written only for a real swipe button with a positive
                        // duration. The duration is divided by 10 with integer division, so 250
                        // writes 25 and 9 writes 0. The gamepad id is GamepadIndex + 1, so index 0
                        // becomes 1.
                        XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroTouchSwipe macroTouchSwipe = (XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroTouchSwipe)activator.MacroSequence[i];

                        if (macroTouchSwipe.GamepadButton.IsTouchpadSwipe() && macroTouchSwipe.Duration > 0)
                        {
                            reWASDConfigJSON_3_0.RewasdJso mappingTouchSwipe = new reWASDConfigJSON_3_0.RewasdJso();
                            if (mappingTouchSwipe.Gamepad == null) { mappingTouchSwipe.Gamepad = new reWASDConfigJSON_3_0.Gamepad(); }

                            GamepadButton gamepadButton = macroTouchSwipe.GamepadButton;

                            mappingTouchSwipe.Gamepad.Id = macroTouchSwipe.GamepadIndex + 1;
                            mappingTouchSwipe.Gamepad.ButtonId = (int)gamepadButton;
                            uint dur = macroTouchSwipe.Duration / 10;
                            mappingTouchSwipe.Gamepad.Value = dur;

                            string descGamepadButton = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetGamepadButtonDescription(gamepadButton);
                            if (descGamepadButton != "")
                            {
                                mappingTouchSwipe.Gamepad.Description = descGamepadButton;
                            }

                            map.Macros.Add(mappingTouchSwipe);
                        }
                    }

                    //change of scale on the touchpad
                    if (activator.MacroSequence[i].IsTouchZoom)
                    {
                        // Zoom items follow the same rule as swipes: a zoom button, a positive
                        // duration, the value Duration / 10, and the id GamepadIndex + 1.
                        XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroTouchZoom macroTouchZoom = (XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroTouchZoom)activator.MacroSequence[i];

                        if (macroTouchZoom.GamepadButton.IsTouchpadZoom() && macroTouchZoom.Duration > 0)
                        {
                            reWASDConfigJSON_3_0.RewasdJso mappingTouchZoom = new reWASDConfigJSON_3_0.RewasdJso();
                            if (mappingTouchZoom.Gamepad == null) { mappingTouchZoom.Gamepad = new reWASDConfigJSON_3_0.Gamepad(); }

                            GamepadButton gamepadButton = macroTouchZoom.GamepadButton;
                            mappingTouchZoom.Gamepad.Id = macroTouchZoom.GamepadIndex + 1;
                            mappingTouchZoom.Gamepad.ButtonId = (int)gamepadButton;
                            uint zoom = macroTouchZoom.Duration / 10;
                            mappingTouchZoom.Gamepad.Value = zoom;

                            string descGamepadButton = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetGamepadButtonDescription(gamepadButton);
                            if (descGamepadButton != "")
                            {
                                mappingTouchZoom.Gamepad.Description = descGamepadButton;
                            }

                            map.Macros.Add(mappingTouchZoom);
                        }
                    }

                    //left and right sticks

                    if (activator.MacroSequence[i].IsGamepadStick)
                    {
                        // Stick items write an absolute deflection scaled to 32767. A negative
                        // percentage is made positive and the button returned by RevertStickAxis
                        // is used instead. For example, -40 writes that button with 32767 * 40 /
                        // 100 = 13106. Relative items clear Absolute again after it has been set.
                        XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroGamepadStick macroGamepadStick = (XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroGamepadStick)activator.MacroSequence[i];

                        if (macroGamepadStick.GamepadButtonDescription.Button.IsAnyStickDirection())
                        {
                            reWASDConfigJSON_3_0.RewasdJso mappingMacroGamepadStick = new reWASDConfigJSON_3_0.RewasdJso();
                            if (mappingMacroGamepadStick.Gamepad == null) { mappingMacroGamepadStick.Gamepad = new reWASDConfigJSON_3_0.Gamepad(); }

                            short deflectionPercentage = macroGamepadStick.DeflectionPercentage;
                            GamepadButton button = macroGamepadStick.GamepadButtonDescription.Button;

                            if (deflectionPercentage < 0)
                            {
                                deflectionPercentage = Math.Abs(deflectionPercentage);
                                button = button.RevertStickAxis();
                            }

                            mappingMacroGamepadStick.Gamepad.Id = macroGamepadStick.GamepadIndex + 1;
                            mappingMacroGamepadStick.Gamepad.ButtonId = (int)button;
                            mappingMacroGamepadStick.Gamepad.Value = (32767 * deflectionPercentage) / 100;
                            mappingMacroGamepadStick.Gamepad.Absolute = true;
                            if (macroGamepadStick.Relative)
                            {
                                mappingMacroGamepadStick.Gamepad.Absolute = false;
                            }

                            string descGamepadButton = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetGamepadButtonDescription(button);
                            if (descGamepadButton != "")
                            {
                                mappingMacroGamepadStick.Gamepad.Description = descGamepadButton;
                            }

                            map.Macros.Add(mappingMacroGamepadStick);
                        }
                    }

                    //gamepad stick compensation
                    if (activator.MacroSequence[i].IsGamepadStickCompensation && activator.MacroSequence.MacroSequenceType == reWASDCommon.Infrastructure.Enums.MacroSequenceType.Onetime && !writte)
                    {
                        // A compensation item becomes up to four virtual-stick entries, one per
                        // non-zero axis. CreateVirtualStickCompensation builds each from the
                        // gamepad index, the right or up direction of that stick, and the raw axis
                        // value. Zero axes add nothing.
                        XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroGamepadStickCompensation macroGamepadSticksCompensation = (XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroGamepadStickCompensation)activator.MacroSequence[i];

                        //LEFT STICK
                        //horisontal x
                        if (macroGamepadSticksCompensation.LeftStickX != 0)
                        {
                            map.Macros.Add(CreateVirtualStickCompensation(macroGamepadSticksCompensation.GamepadIndex, reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, macroGamepadSticksCompensation.LeftStickX));
                        }
                        //vertical y
                        if (macroGamepadSticksCompensation.LeftStickY != 0)
                        {
                            map.Macros.Add(CreateVirtualStickCompensation(macroGamepadSticksCompensation.GamepadIndex, reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_UP, macroGamepadSticksCompensation.LeftStickY));
                        }


                        //RIGHT STICK
                        //horisontal x
                        if (macroGamepadSticksCompensation.RightStickX != 0)
                        {
                            map.Macros.Add(CreateVirtualStickCompensation(macroGamepadSticksCompensation.GamepadIndex, reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, macroGamepadSticksCompensation.RightStickX));
                        }
                        //vertical y
                        if (macroGamepadSticksCompensation.RightStickY != 0)
                        {
                            map.Macros.Add(CreateVirtualStickCompensation(macroGamepadSticksCompensation.GamepadIndex, reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_UP, macroGamepadSticksCompensation.RightStickY));
                        }

                        // writte is set after the first compensation item even when all four of
                        // its axes are zero, so later compensation items are skipped in every
                        // case.
                        writte = true;
                    }

                    //gamepad buttons and triggers

                    if (activator.MacroSequence[i].IsGamepadBinding)
                    {
                        // Gamepad buttons and triggers always produce one entry with GamepadIndex
                        // + 1 as id. Action is written only when the sequence is not
                        // HoldUntilRelease, and only for Down, SingleDown and Up; any other key
                        // type leaves it unset.
                        XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroGamepadBinding macroGamepadBinding = (XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroGamepadBinding)activator.MacroSequence[i];
                        reWASDConfigJSON_3_0.RewasdJso mappingMacroGamepadButton = new reWASDConfigJSON_3_0.RewasdJso();
                        if (mappingMacroGamepadButton.Gamepad == null) { mappingMacroGamepadButton.Gamepad = new reWASDConfigJSON_3_0.Gamepad(); }

                        mappingMacroGamepadButton.Gamepad.Id = macroGamepadBinding.GamepadIndex + 1;
                        mappingMacroGamepadButton.Gamepad.ButtonId = (int)macroGamepadBinding.GamepadButtonDescription.Button;

                        string descGamepadButton = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetGamepadButtonDescription(macroGamepadBinding.GamepadButtonDescription.Button);
                        if (descGamepadButton != "")
                        {
                            mappingMacroGamepadButton.Gamepad.Description = descGamepadButton;
                        }

                        if (activator.MacroSequence.MacroSequenceType != reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease)
                        {
                            if (macroGamepadBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.Down)
                            {
                                mappingMacroGamepadButton.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
                            }
                            else if (macroGamepadBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.SingleDown)
                            {
                                mappingMacroGamepadButton.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                            }
                            else if (macroGamepadBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.Up)
                            {
                                mappingMacroGamepadButton.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
                            }
                        }

                        //PlayStations _analog buttons L1,L2,R1,R2
                        if (macroGamepadBinding.GamepadButtonDescription.Button.IsAnyTriggerPress())
                        {
                            // Trigger presses with a partial deflection get an absolute value
                            // scaled to 32768, so 50 writes 16384. A deflection of exactly 100, or
                            // a negative one, writes no value.
                            short deflPerc = macroGamepadBinding.DeflectionPercentage;
                            if (deflPerc >= 0)
                            {
                                if (deflPerc != 100)
                                {
                                    mappingMacroGamepadButton.Gamepad.Value = (32768 * deflPerc) / 100;
                                    mappingMacroGamepadButton.Gamepad.Absolute = true;
                                }
                            }
                        }

                        //DualShock3Analog buttons up right down left

                        if (macroGamepadBinding.GamepadButtonDescription.Button.IsDS3AnalogButton() && macroGamepadBinding.DeflectionPercentage != 100)
                        {
                            // DS3 analog buttons not at 100 are scaled to 255 with integer
                            // division, so 50 writes 127.
                            short percentage = macroGamepadBinding.DeflectionPercentage;
                            mappingMacroGamepadButton.Gamepad.Value = (255 * percentage) / 100;
                        }

                        map.Macros.Add(mappingMacroGamepadButton);
                    }

                    //keyboard and mouse binding
                    if (activator.MacroSequence[i].IsKeyBinding)
                    {
                        // Key items must have a valid scan code. The byte index then feeds the
                        // same keyboard, mouse and gamepad rules as the single mapped key above,
                        // with the action rules of gamepad buttons added.
                        XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroKeyBinding macroKeyBinding = (XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroKeyBinding)activator.MacroSequence[i];

                        if (KeyScanCodeV2.IsValid(macroKeyBinding.KeyScanCode))
                        {
                            byte scancode = (byte)KeyScanCodeV2.GetIndex(macroKeyBinding.KeyScanCode);

                            if (macroKeyBinding.KeyScanCode == KeyScanCodeV2.NoInheritance)
                            {
                                // As with the mapped key, NoInheritance adds maskId to the shift.
                                // Outside a shift the method returns here, abandoning the partly
                                // built mapping and all later items. Each NoInheritance item adds
                                // maskId again.
                                if (newShift == null) { return; }

                                if (newShift.UnheritableMasks == null) { newShift.UnheritableMasks = new List<long>(); }
                                newShift.UnheritableMasks.Add(maskId);
                            }
                            else
                            {
                                //gamepad button pressed | gyro tilt
                                if (macroKeyBinding.KeyScanCode.IsGamepadOrGyroTilt)
                                {
                                    // A gamepad or gyro-tilt key inside a sequence uses the fixed
                                    // Id 1 and the same stick and touchpad values as the
                                    // mapped-key path. It also receives a Down, SingleDown or Up
                                    // action unless the sequence is HoldUntilRelease.
                                    GamepadButton gamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(macroKeyBinding.KeyScanCode);

                                    if (gamepadButton != GamepadButton.BTN_EMPTY && XBEliteWPF.Infrastructure.GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton) != null)
                                    {
                                        reWASDConfigJSON_3_0.RewasdJso mappingStick = new reWASDConfigJSON_3_0.RewasdJso();
                                        if (mappingStick.Gamepad == null) { mappingStick.Gamepad = new reWASDConfigJSON_3_0.Gamepad(); }
                                        mappingStick.Gamepad.Id = 1;
                                        mappingStick.Gamepad.ButtonId = (int)gamepadButton;

                                        if (gamepadButton.IsAnyStickDirection())
                                        {
                                            mappingStick.Gamepad.Value = 32767;
                                            mappingStick.Gamepad.Absolute = true;
                                        }

                                        if (gamepadButton.IsTouchpadSwipeOrZoom())
                                        {
                                            mappingStick.Gamepad.Value = 25;
                                        }

                                        string descGamepadButton = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetGamepadButtonDescription(gamepadButton);
                                        if (!string.IsNullOrEmpty(descGamepadButton))
                                        {
                                            mappingStick.Gamepad.Description = descGamepadButton;
                                        }

                                        if (activator.MacroSequence.MacroSequenceType != reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease)
                                        {
                                            if (macroKeyBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.Down)
                                            {
                                                mappingStick.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
                                            }
                                            else if (macroKeyBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.SingleDown)
                                            {
                                                mappingStick.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                                            }
                                            else if (macroKeyBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.Up)
                                            {
                                                mappingStick.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
                                            }
                                        }

                                        map.Macros.Add(mappingStick);
                                    }
                                }

                                //keyboard | mouse

                                if (macroKeyBinding.KeyScanCode.IsKeyboard || macroKeyBinding.KeyScanCode.IsMouse)
                                {
                                    // Keyboard keys get their byte index, table description and
                                    // action. Digital mouse buttons get the index minus 248, plus
                                    // 1, and an action. Mouse directions and wheels get a parsed
                                    // direction but no action.
                                    reWASDConfigJSON_3_0.RewasdJso mappingMacroKey = new reWASDConfigJSON_3_0.RewasdJso();

                                    if (macroKeyBinding.KeyScanCode.IsKeyboard)
                                    {
                                        if (mappingMacroKey.Keyboard == null) { mappingMacroKey.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard(); }

                                        mappingMacroKey.Keyboard.ButtonId = scancode;
                                        mappingMacroKey.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[(int)scancode].Description;

                                        if (activator.MacroSequence.MacroSequenceType != reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease)
                                        {
                                            if (macroKeyBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.Down)
                                            {
                                                mappingMacroKey.Keyboard.Action = reWASDConfigJSON_3_0.Action.Down;
                                            }
                                            else if (macroKeyBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.SingleDown)
                                            {
                                                mappingMacroKey.Keyboard.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                                            }
                                            else if (macroKeyBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.Up)
                                            {
                                                mappingMacroKey.Keyboard.Action = reWASDConfigJSON_3_0.Action.Up;
                                            }
                                        }
                                    }

                                    if (macroKeyBinding.KeyScanCode.IsMouse)
                                    {
                                        if (mappingMacroKey.Mouse == null) { mappingMacroKey.Mouse = new reWASDConfigJSON_3_0.MacroMouse(); }

                                        if (macroKeyBinding.KeyScanCode.IsMouseDigital)
                                        {
                                            mappingMacroKey.Mouse.ButtonId = scancode - 248 + 1;
                                            if (activator.MacroSequence.MacroSequenceType != reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease)
                                            {
                                                if (macroKeyBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.Down)
                                                {
                                                    mappingMacroKey.Mouse.Action = reWASDConfigJSON_3_0.Action.Down;
                                                }
                                                else if (macroKeyBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.SingleDown)
                                                {
                                                    mappingMacroKey.Mouse.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                                                }
                                                else if (macroKeyBinding.MacroKeyType == reWASDCommon.Infrastructure.Enums.MacroKeyType.Up)
                                                {
                                                    mappingMacroKey.Mouse.Action = reWASDConfigJSON_3_0.Action.Up;
                                                }
                                            }
                                        }

                                        if (macroKeyBinding.KeyScanCode.IsMouseDirection)
                                        {
                                            reWASDConfigJSON_3_0.Direction dir;
                                            if (GetMouseDirection(macroKeyBinding.KeyScanCode.Description, out dir))
                                            {
                                                mappingMacroKey.Mouse.Direction = dir;
                                            }
                                        }

                                        if (macroKeyBinding.KeyScanCode.IsMouseWheel)
                                        {
                                            reWASDConfigJSON_3_0.Direction dir;
                                            if (GetMouseWheelDirection(macroKeyBinding.KeyScanCode.Description, out dir))
                                            {
                                                mappingMacroKey.Mouse.Wheel = dir;
                                            }
                                        }
                                    }

                                    map.Macros.Add(mappingMacroKey);
                                }
                            }
                        }
                    }

                    //pause

                    if (activator.MacroSequence[i].IsPause)
                    {
                        // Only a pause with a positive duration is written, so a zero-length pause
                        // adds nothing, and a later pause then cannot merge into it.
                        reWASDConfigJSON_3_0.RewasdJso mappingPause = new reWASDConfigJSON_3_0.RewasdJso();
                        if (mappingPause.Pause == null) { mappingPause.Pause = new reWASDConfigJSON_3_0.Pause(); }

                        XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroPause macroPause = (XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroPause)activator.MacroSequence[i];

                        if (macroPause.Duration > 0)
                        {
                            uint pauseValue = macroPause.Duration;
                            mappingPause.Pause.Value = pauseValue;

                            //append several pause, if there is a pause before us
                            if (i > 0)
                            {
                                // Consecutive pauses are merged into the last entry. Example: 100
                                // followed by 200 gives one pause of 300. When the last entry
                                // is not a pause, the pause gets its own entry.
                                if (activator.MacroSequence[i - 1].IsPause && map.Macros.Count > 0)
                                {
                                    // The merge target is the Pause of the last entry in Macros.
                                    // Its stored value is converted back to uint before the new
                                    // duration is added, and the pause object built for this item
                                    // is discarded. If that last entry holds no Pause, the new
                                    // pause is added on its own.
                                    reWASDConfigJSON_3_0.Pause pause2 = map.Macros[map.Macros.Count - 1].Pause;
                                    if (pause2 != null)
                                    {
                                        uint pauseValue3 = Convert.ToUInt32(pause2.Value);
                                        pauseValue3 += pauseValue;
                                        pause2.Value = pauseValue3;
                                    }
                                    else
                                    {
                                        map.Macros.Add(mappingPause);
                                    }
                                }
                                else
                                {
                                    map.Macros.Add(mappingPause);
                                }
                            }
                            else
                            {
                                map.Macros.Add(mappingPause);
                            }
                        }
                    }

                    //break

                    if (activator.MacroSequence[i].IsBreak)
                    {
                        // In sequence types other than Onetime and HoldUntilRelease, a Break item
                        // ends the loop outright, so no later item is written. In those two types
                        // a Break entry is added and the loop goes on.
                        if (activator.MacroSequence.MacroSequenceType != reWASDCommon.Infrastructure.Enums.MacroSequenceType.Onetime && activator.MacroSequence.MacroSequenceType != reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease)
                        {
                            break;
                        }

                        reWASDConfigJSON_3_0.RewasdJso mappingBreak = new reWASDConfigJSON_3_0.RewasdJso();
                        if (mappingBreak.Break == null) { mappingBreak.Break = new reWASDConfigJSON_3_0.Break(); }
                        map.Macros.Add(mappingBreak);
                    }

                    //rumble
                    if (
                        i == 0 && activator.MacroSequence[0].IsRumble ||
                        i > 0 && activator.MacroSequence[i].IsRumble
                        )
                    {
                        // The condition reduces to the current item being a rumble. The entry is
                        // added only when the item's duration is positive; the duration is capped
                        // at 2550, and each trigger and motor channel is copied when it lies in
                        // 1..100.
                        reWASDConfigJSON_3_0.RewasdJso mappingMacro = new reWASDConfigJSON_3_0.RewasdJso();
                        if (mappingMacro.Rumble == null) { mappingMacro.Rumble = new reWASDConfigJSON_3_0.Rumble(); }

                        if (i == 0)
                        {
                            // Only a rumble at the start of the sequence is marked Macro; rumble
                            // items later in the sequence leave the flag unset.
                            mappingMacro.Rumble.Macro = true;
                        }

                        XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroRumble macroRumble = (XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding.MacroRumble)activator.MacroSequence[i];

                        if (macroRumble.Duration > 0)
                        {
                            uint macRumbleDuration = macroRumble.Duration;

                            if (macRumbleDuration > 2550)
                            {
                                macRumbleDuration = 2550;
                            }

                            mappingMacro.Rumble.Duration = macRumbleDuration;

                            if (macroRumble.TriggerLeft > 0 && macroRumble.TriggerLeft <= 100)
                            {
                                if (mappingMacro.Rumble.Amplitude == null) { mappingMacro.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                                if (mappingMacro.Rumble.Amplitude.Trigger == null) { mappingMacro.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger(); }
                                mappingMacro.Rumble.Amplitude.Trigger.Left = macroRumble.TriggerLeft;
                            }

                            if (macroRumble.TriggerRight > 0 && macroRumble.TriggerRight <= 100)
                            {
                                if (mappingMacro.Rumble.Amplitude == null) { mappingMacro.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                                if (mappingMacro.Rumble.Amplitude.Trigger == null) { mappingMacro.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger(); }
                                mappingMacro.Rumble.Amplitude.Trigger.Right = macroRumble.TriggerRight;
                            }

                            if (macroRumble.MotorLeft > 0 && macroRumble.MotorLeft <= 100)
                            {
                                if (mappingMacro.Rumble.Amplitude == null) { mappingMacro.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                                if (mappingMacro.Rumble.Amplitude.Motor == null) { mappingMacro.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor(); }
                                mappingMacro.Rumble.Amplitude.Motor.Left = macroRumble.MotorLeft;
                            }

                            if (macroRumble.MotorRight > 0 && macroRumble.MotorRight <= 100)
                            {
                                if (mappingMacro.Rumble.Amplitude == null) { mappingMacro.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                                if (mappingMacro.Rumble.Amplitude.Motor == null) { mappingMacro.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor(); }
                                mappingMacro.Rumble.Amplitude.Motor.Right = macroRumble.MotorRight;
                            }

                            map.Macros.Add(mappingMacro);
                        }
                    }
                }
            }

            //delete macros block if it's empty

            if (map.Macros != null && map.Macros.Count == 0)
            {
                // An empty list is dropped so that the check below treats it as absent. For
                // example, a sequence whose only item is a zero-length pause leaves Macros empty,
                // and it becomes null here.
                map.Macros = null;
            }

            // The mapping is appended only when it carries macros, hardware, a jump or a
            // description. Hardware is not set by this method, so it only counts if the Mapping
            // type supplies it. A mapping holding just a mode and parameters is not saved.
            if (map.Macros != null || map.Hardware != null || map.JumpToLayer != null || !string.IsNullOrEmpty(map.Description))
            {
                mappings?.Add(map);
            }
        }
    }
}
