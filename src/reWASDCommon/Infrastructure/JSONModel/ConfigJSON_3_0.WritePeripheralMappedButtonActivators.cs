/*
 * Turns the activator entries of one peripheral device button into mapping records in the 3.0 JSON
 * config. WritePeripheralMappedButtonActivators gets the JSON root and, for a shifted binding, the
 * target shift. It then finds or creates a single-button mask for the device button, because every
 * mapping it writes refers to that mask id. Next it walks the binding's activator dictionary and
 * builds one Mapping per kept entry: its condition, activator type and mode, params, optional
 * layer jump, and macro steps. The steps come from either a virtually mapped key, a user command
 * or the entry's macro sequence. Each finished Mapping is appended to the root's mapping list, and
 * NoInheritance entries add the mask id to the shift's unheritable masks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;

using Activator = reWASDConfigJSON_3_0.Activator;
using Action = reWASDConfigJSON_3_0.Action;
using Mode = reWASDConfigJSON_3_0.Mode;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        #region Write Peripheral Mapped Button Activators
        /// <summary>
        /// Writes mappings for every activator of one peripheral button on the layer picked by
        /// isShift and shiftNum, which defaults to 1. Nothing at all is written if the JSON root,
        /// the shift list or the matching shift is missing, or if a new mask cannot be added. The
        /// root is passed by ref to each Json* helper below, so the mask, mapping and user command
        /// lists all come from this same object.
        /// </summary>
        private void WritePeripheralMappedButtonActivators(Enums.ControllerFamily controllerFamily, byte deviceIndex, ControllerBinding binding, bool isShift, int shiftNum = 1)
        {
            var rewadoJson = JsonGet(false);

            if (rewadoJson == null)
            {
                return;
            }

            // Stays null on the base layer. It is read only by NoInheritance entries, which add to
            // the shift's unheritable masks or, when it is null, end the method.
            reWASDConfigJSON_3_0.ShiftShift? parentShift = null;

            if (isShift)
            {
                // A shifted binding needs the shift list; without it the method writes nothing.
                var shifts = JsonGetShiftList(ref rewadoJson, true);
                if (shifts == null)
                {
                    return;
                }
                // No shift with this id gives null, and nothing is written.
                parentShift = shifts.Find(x => x.ShiftShift.Id == shiftNum)?.ShiftShift;
                if (parentShift == null)
                {
                    return;
                }
            }

            // Each mapping that survives the checks in the loop is appended here at the end of its
            // iteration.
            List<reWASDConfigJSON_3_0.Mapping> targetList =
                JsonGetMappingList(ref rewadoJson, true);

            // This list is only tested for null before a user command id is resolved for a
            // virtually mapped user command.
            var userCommandsList = JsonGetUserCommandsList(ref rewadoJson, true);

            // Looks up an existing mask id for this device index and button scan code; a result of
            // 0 means no such mask was found.
            uint deviceConditionId = GetSingleButtonMaskCounter(deviceIndex, binding.XBBinding.KeyScanCode);
            // if no conditions or did't find controller button condition
            if (deviceConditionId == 0)
            {
                // The new id is the dictionary count plus one. For example, with 3 entries the new
                // mask gets id 4, so a fresh id is never the 0 that signals not found.
                deviceConditionId = (uint)(_maskItemConditionDictionary.Count + 1);

                var singleButtonMaskList =
                    JsonGetMaskList(ref rewadoJson, true);

                // If the mask cannot be added, no mapping is written, since each mapping below
                // sets its Mask.Id to deviceConditionId.
                if (!JsonAddPeripheralSingleButtonMask(controllerFamily, deviceIndex, ref singleButtonMaskList, deviceConditionId, binding.XBBinding.KeyScanCode))
                {
                    return;
                }

            }

            // Each dictionary entry yields at most one Mapping. Many paths below skip an entry
            // with continue and leave the other entries unaffected.
            foreach (var item in binding.XBBinding.ActivatorXBBindingDictionary)
            {
                // An entry with no macro steps, no virtual mapping and no description has nothing
                // to write.
                if (item.Value.MacroSequence.Count == 0
                    && item.Value.IsVirtualMappingPresent == false
                    && item.Value.IsDescriptionPresent == false)
                {
                    continue;
                }

                // Sequences flagged IsSingleActivator are not written by this method.
                if (item.Value.MacroSequence.IsSingleActivator)
                {
                    continue;
                }

                // Each Mapping starts empty; the null checks that follow only allocate its nested
                // Condition and Mask objects.
                var mapping = new reWASDConfigJSON_3_0.Mapping();

                if (mapping.Condition == null)
                {
                    mapping.Condition = new reWASDConfigJSON_3_0.Condition();
                }

                // Only shifted mappings carry a ShiftId; base-layer mappings leave it unset.
                if (isShift)
                {
                    mapping.Condition.ShiftId = shiftNum;
                }

                if (mapping.Condition.Mask == null)
                {
                    mapping.Condition.Mask = new reWASDConfigJSON_3_0.ConditionMask();
                }

                // Every mapping written for this button shares the same mask id, so they all fire
                // from the same physical button.
                mapping.Condition.Mask.Id = deviceConditionId;

                if (item.Value.MacroSequence.Count > 0)
                {
                    // Runs on the sequence before any of its steps, types or counts are read
                    // below.
                    item.Value.MacroSequence.FixMacroSequenceKeys();
                }

                // Starts as Onetime and takes the sequence's own type when there are steps. With
                // no steps, the virtual-mapping block below may change it.
                Enums.MacroSequenceType macroSequenceType = Enums.MacroSequenceType.Onetime;

                if (item.Value.MacroSequence.Count > 0)
                {
                    macroSequenceType = item.Value.MacroSequence.MacroSequenceType;
                }

                // virtual mapping
                if (item.Value.MacroSequence.Count == 0)
                {
                    // For a single mapped scan code other than NoMap, Long, Double and Triple
                    // activators give HoldUntilRelease, which later writes a Down step and a
                    // matching Up step. Other activators keep Onetime. For example, a Long
                    // activator mapped to a key produces a press that lasts as long as the
                    // condition holds.
                    KeyScanCodeV2? keyScanCodeV2 = item.Value.MappedKey as KeyScanCodeV2;
                    if (keyScanCodeV2 != null && keyScanCodeV2 != KeyScanCodeV2.NoMap)
                    {
                        if (item.Value.MacroSequence.ActivatorType == Enums.ActivatorType.Long ||
                            item.Value.MacroSequence.ActivatorType == Enums.ActivatorType.Double ||
                            item.Value.MacroSequence.ActivatorType == Enums.ActivatorType.Triple)
                        {
                            macroSequenceType = Enums.MacroSequenceType.HoldUntilRelease;
                        }
                        else
                        {
                            macroSequenceType = Enums.MacroSequenceType.Onetime;
                        }
                    }

                    // A mapped user command always stays Onetime, whatever the activator type.
                    if (item.Value.MappedKey is BaseRewasdUserCommand)
                    {
                        macroSequenceType = Enums.MacroSequenceType.Onetime;
                    }
                }

                // Maps the activator type to its JSON counterpart. Any type not listed reaches
                // default, and its continue skips the whole entry, since continue inside a switch
                // acts on the enclosing foreach.
                switch (item.Value.MacroSequence.ActivatorType)
                {
                    case Enums.ActivatorType.Long:
                        mapping.Condition.Mask.Activator = new Activator
                        {
                            Type = reWASDConfigJSON_3_0.ActivatorType.Long,
                        };
                        break;
                    case Enums.ActivatorType.Double:
                        mapping.Condition.Mask.Activator = new Activator
                        {
                            Type = reWASDConfigJSON_3_0.ActivatorType.Double,
                        };
                        break;
                    case Enums.ActivatorType.Triple:
                        mapping.Condition.Mask.Activator = new Activator
                        {
                            Type = reWASDConfigJSON_3_0.ActivatorType.Triple,
                        };
                        break;
                    case Enums.ActivatorType.Start:
                        // compiler requires compiled buttons to have toggle mode, here we just ignore record for start activator 
                        if (item.Value.toggleFlagForCompiler)
                        {
                            // A Start entry that carries the toggle flag is skipped entirely, so
                            // no Start mapping is written for it.
                            continue;
                        }

                        mapping.Condition.Mask.Activator = new Activator
                        {
                            Type = reWASDConfigJSON_3_0.ActivatorType.Start,
                        };
                        break;
                    case Enums.ActivatorType.Release:
                        // Because && binds tighter than ||, the entry is skipped when it is a
                        // one-time sequence with steps, or when it carries the turbo flag, or when
                        // it carries the toggle flag.
                        if (item.Value.MacroSequence.Count > 0 && item.Value.MacroSequence.MacroSequenceType == Enums.MacroSequenceType.Onetime ||
                            item.Value.turboFlagForCompiler || item.Value.toggleFlagForCompiler)
                        {
                            continue;
                        }

                        mapping.Condition.Mask.Activator = new Activator
                        {
                            Type = reWASDConfigJSON_3_0.ActivatorType.Release,
                        };
                        break;
                    default:
                        continue;
                }

                if (mapping.Condition.Mask.Activator == null)
                {
                    continue;
                }

                // The description is copied only when it is non-empty, so an empty string leaves
                // the field unset.
                if (string.IsNullOrEmpty(item.Value.Description) == false)
                {
                    mapping.Description = item.Value.Description;
                }

                // Long, Double, Triple and Start resolve their mode through
                // ConvertMacroSequenceType, which can reject the combination and skip the entry.
                // Whenever the resolved mode is Onetime, Params.expert is set to true.
                if (item.Value.MacroSequence.ActivatorType == Enums.ActivatorType.Long ||
                    item.Value.MacroSequence.ActivatorType == Enums.ActivatorType.Double ||
                    item.Value.MacroSequence.ActivatorType == Enums.ActivatorType.Triple ||
                    item.Value.MacroSequence.ActivatorType == Enums.ActivatorType.Start)
                {
                    if (!ConvertMacroSequenceType(
                        item.Value.MacroSequence.ActivatorType,
                        macroSequenceType,
                        out var mode,
                        item.Value.turboFlagForCompiler,
                        item.Value.toggleFlagForCompiler,
                        item.Value.MacroSequence.RepeatCount))
                    {
                        continue;
                    }

                    mapping.Condition.Mask.Activator.Mode = mode;
                    if (mapping.Condition.Mask.Activator.Mode == reWASDConfigJSON_3_0.Mode.Onetime)
                    {
                        if (mapping.Condition.Mask.Activator.Params == null)
                        {
                            mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                        }
                        mapping.Condition.Mask.Activator.Params.expert = true;
                    }
                }
                else
                {
                    // Release entries arrive here. ConvertMacroSequenceTypeActivator returns the
                    // mode directly and has no failure path, and a Onetime mode again sets
                    // Params.expert.
                    var mode = ConvertMacroSequenceTypeActivator(
                        item.Value.MacroSequence.ActivatorType,
                        macroSequenceType,
                        item.Value.turboFlagForCompiler,
                        item.Value.toggleFlagForCompiler,
                        item.Value.MacroSequence.RepeatCount);

                    switch (item.Value.MacroSequence.ActivatorType)
                    {
                        case Enums.ActivatorType.Start:
                        case Enums.ActivatorType.Release:
                            mapping.Condition.Mask.Activator.Mode = mode;
                            if (mapping.Condition.Mask.Activator.Mode == Mode.Onetime)
                            {
                                if (mapping.Condition.Mask.Activator.Params == null)
                                {
                                    mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                                }
                                mapping.Condition.Mask.Activator.Params.expert = true;
                            }
                            break;
                        default:
                            continue;
                    }
                }

                // pair within Macros[] must be followed by <pair>.Macro == true
                if (item.Value.MacroSequence != null
                    && item.Value.MacroSequence.Count > 0
                    && item.Value.MacroSequence.Count <= 2)
                {
                    // Applies only to sequences of one or two steps. If any of those steps is a
                    // binding or a gamepad stick move, Params.macro is set to true.
                    var macroFound = item.Value.MacroSequence.Any(x => x.IsBinding || x.IsGamepadStick);
                    if (macroFound)
                    {
                        if (mapping.Condition.Mask.Activator.Params == null)
                        {
                            mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                        }
                        mapping.Condition.Mask.Activator.Params.macro = true;
                    }
                }

                // Plain entries, with neither turbo nor toggle, may get times and pause from the
                // sequence's repeat settings. Both apply only to one-time sequences.
                if (item.Value.turboFlagForCompiler == false
                    && item.Value.toggleFlagForCompiler == false)
                {
                    if (item.Value.MacroSequence.IsOnetime
                        && item.Value.MacroSequence.RepeatCount > 1)
                    {
                        if (mapping.Condition.Mask.Activator.Params == null)
                        {
                            mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                        }
                        // The repeat count is written only when above 1 and is capped at 9999. For
                        // example, 12000 becomes 9999 and 5 stays 5.
                        mapping.Condition.Mask.Activator.Params.times = item.Value.MacroSequence.RepeatCount <= 9999 ? item.Value.MacroSequence.RepeatCount : 9999;
                    }

                    if (item.Value.MacroSequence.IsOnetime
                        && item.Value.MacroSequence.RepeatInterval > 0)
                    {
                        if (mapping.Condition.Mask.Activator.Params == null)
                        {
                            mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                        }
                        // The repeat interval is capped at 2550. For example, 3000 becomes 2550
                        // and 400 stays 400.
                        if (item.Value.MacroSequence.RepeatInterval <= 2550)
                        {
                            mapping.Condition.Mask.Activator.Params.pause = item.Value.MacroSequence.RepeatInterval;
                        }
                        else
                        {
                            mapping.Condition.Mask.Activator.Params.pause = 2550L;
                        }
                    }
                }
                else if (item.Value.turboFlagForCompiler
                    && item.Value.TurboDelay > 0
                    && item.Value.TurboDelay <= 60000)
                {
                    // A turbo entry with TurboDelay from 1 to 60000 stores that delay as pause,
                    // without the 2550 cap. Toggle-only entries, and turbo entries whose delay is
                    // outside that range, get no pause at all.
                    if (mapping.Condition.Mask.Activator.Params == null)
                    {
                        mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                    }
                    mapping.Condition.Mask.Activator.Params.pause = item.Value.TurboDelay;
                }

                // The delay param is left out for a stepless virtual mapping whose key is not
                // NoInheritance. It is also left out for a hold-until-release sequence with steps.
                if (!(item.Value.MacroSequence.Count == 0
                    && item.Value.IsVirtualMappingPresent
                    && (item.Value.MappedKey == KeyScanCodeV2.NoInheritance) == false))
                {
                    if (!(item.Value.MacroSequence.Count > 0 && item.Value.MacroSequence.IsHoldUntilRelease))
                    {
                        // The key delay is written only when it lies between 0 and 500 and is not
                        // 10. For example, 20 is written as delay 20, while 10 or 600 leave delay
                        // unset.
                        if (item.Value.MacroSequence.KeyDelay >= 0 && item.Value.MacroSequence.KeyDelay <= 500 && item.Value.MacroSequence.KeyDelay != 10)
                        {
                            if (mapping.Condition.Mask.Activator.Params == null)
                            {
                                mapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                            }
                            mapping.Condition.Mask.Activator.Params.delay = item.Value.MacroSequence.KeyDelay;
                        }
                    }
                }

                // A jump target from 0 to 19 adds a JumpToLayer; any other value, such as -1, adds
                // none.
                if ((item.Value.JumpToShift >= 0 && item.Value.JumpToShift <= 19))
                {
                    mapping.JumpToLayer = new reWASDConfigJSON_3_0.JumpToLayer
                    {
                        Layer = item.Value.JumpToShift,
                    };

                    // A delay is written only when its checkbox is set and the value is positive.
                    // Postpone is written only alongside such a delay and only when true.
                    if (item.Value.IsDelayBerforeJumpChecked
                        && item.Value.DelayBerforeJump > 0)
                    {
                        mapping.JumpToLayer.Delay = item.Value.DelayBerforeJump;
                        if (item.Value.IsPostponeMapping)
                        {
                            mapping.JumpToLayer.Postpone = item.Value.IsPostponeMapping;
                        }
                    }
                }

                // The Macros list exists from here on whenever there are steps or a virtual
                // mapping. If it is still empty at the end, it is set back to null.
                if (item.Value.MacroSequence.Count > 0 || item.Value.MacroSequence.Count == 0 && item.Value.IsVirtualMappingPresent)
                {
                    if (mapping.Macros == null)
                    {
                        mapping.Macros = new List<reWASDConfigJSON_3_0.RewasdJso>();
                    }
                }

                // virtual mapping
                if (item.Value.MacroSequence.Count == 0 && item.Value.IsVirtualMappingPresent)
                {
                    // NoInheritance writes no step. It records the mask id in the parent shift's
                    // unheritable masks instead.
                    if (item.Value.MappedKey == KeyScanCodeV2.NoInheritance)
                    {
                        if (parentShift == null)
                        {
                            // On the base layer there is no parent shift, so the method returns
                            // here, and any activator entries after this one are not written.
                            return;
                        }

                        if (parentShift.UnheritableMasks == null)
                        {
                            parentShift.UnheritableMasks = new List<long>();
                        }

                        parentShift.UnheritableMasks.Add(deviceConditionId);
                    }
                    else
                    {
                        KeyScanCodeV2? keyScanCodeV2 = item.Value.MappedKey as KeyScanCodeV2;
                        // A valid scan code is turned into a byte index. That index becomes the
                        // keyboard ButtonId and is used to look up the key's description in
                        // SCAN_CODE_TABLE.
                        if (keyScanCodeV2 != null && KeyScanCodeV2.IsValid(keyScanCodeV2))
                        {
                            byte indexV2 = (byte)KeyScanCodeV2.GetIndex(keyScanCodeV2);

                            // A gamepad or gyro-tilt key becomes a gamepad step for player id 1.
                            // Its button must resolve to something other than BTN_EMPTY and must
                            // have a known description, or no step is written.
                            if (item.Value.MappedKey.IsGamepadOrGyroTilt)
                            {
                                Enums.GamepadButton gamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(keyScanCodeV2);
                                GamepadButtonDescription? gamepadButtonDescription =
                                    GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton);

                                if (gamepadButton != Enums.GamepadButton.BTN_EMPTY && gamepadButtonDescription != null)
                                {
                                    var macro = new reWASDConfigJSON_3_0.RewasdJso();

                                    if (macro.Gamepad == null)
                                    {
                                        macro.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
                                    }

                                    // In a hold-until-release mapping the first step is a Down. A
                                    // Onetime mapping writes a single step with no Action.
                                    if (macroSequenceType != Enums.MacroSequenceType.Onetime)
                                    {
                                        macro.Gamepad.Action = Action.Down;
                                    }

                                    macro.Gamepad.Id = 1;
                                    macro.Gamepad.ButtonId = (int)gamepadButton;

                                    // A stick direction is written at full deflection, 32767, as
                                    // an absolute value. A touchpad swipe or zoom gets the value
                                    // 25.
                                    if (gamepadButton.IsAnyStickDirection())
                                    {
                                        macro.Gamepad.Value = 32767;
                                        macro.Gamepad.Absolute = true;
                                    }

                                    if (gamepadButton.IsTouchpadSwipeOrZoom())
                                    {
                                        macro.Gamepad.Value = 25;
                                    }

                                    var descriptionV4 = XBUtils.GetGamepadButtonDescription(gamepadButton);

                                    if (string.IsNullOrEmpty(descriptionV4) == false)
                                    {
                                        macro.Gamepad.Description = descriptionV4;
                                    }

                                    mapping.Macros.Add(macro);

                                    // A hold-until-release mapping adds a second step for the same
                                    // button with Action Up, so the press lasts until the
                                    // condition ends.
                                    if (macroSequenceType != Enums.MacroSequenceType.Onetime)
                                    {
                                        macro = new reWASDConfigJSON_3_0.RewasdJso();

                                        if (macro.Gamepad == null)
                                        {
                                            macro.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
                                        }

                                        macro.Gamepad.Id = 1;
                                        macro.Gamepad.ButtonId = (int)gamepadButton;
                                        macro.Gamepad.Action = Action.Up;

                                        if (string.IsNullOrEmpty(descriptionV4) == false)
                                        {
                                            macro.Gamepad.Description = descriptionV4;
                                        }

                                        mapping.Macros.Add(macro);
                                    }
                                }
                            }

                            // The keyboard and mouse parts of the key are both written into this
                            // one step object, and then into its Up twin when there is one.
                            if (item.Value.MappedKey.IsKeyboard || item.Value.MappedKey.IsMouse)
                            {
                                var macro = new reWASDConfigJSON_3_0.RewasdJso();

                                if (item.Value.MappedKey.IsKeyboard)
                                {
                                    if (macro.Keyboard == null)
                                    {
                                        macro.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
                                    }

                                    if (macroSequenceType != Enums.MacroSequenceType.Onetime)
                                    {
                                        macro.Keyboard.Action = Action.Down;
                                    }

                                    macro.Keyboard.ButtonId = indexV2;
                                    macro.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[indexV2].Description;
                                }

                                if (item.Value.MappedKey.IsMouse)
                                {
                                    if (macro.Mouse == null)
                                    {
                                        macro.Mouse = new reWASDConfigJSON_3_0.MacroMouse();
                                    }

                                    if (item.Value.MappedKey.IsMouseDigital)
                                    {
                                        if (macroSequenceType != Enums.MacroSequenceType.Onetime)
                                        {
                                            macro.Mouse.Action = Action.Down;
                                        }

                                        // The mouse ButtonId is the scan code index minus 0xF7.
                                        // For example, index 0xF8 gives 1.
                                        macro.Mouse.ButtonId = indexV2 - 0xF7;
                                    }

                                    // The mouse direction and wheel direction are parsed from the
                                    // key's Description text. If parsing fails, the field is left
                                    // unset.
                                    if (item.Value.MappedKey.IsMouseDirection
                                        && GetMouseDirection(item.Value.MappedKey.Description, out reWASDConfigJSON_3_0.Direction directionV4))
                                    {
                                        macro.Mouse.Direction = directionV4;
                                    }

                                    if (item.Value.MappedKey.IsMouseWheel
                                        && GetMouseWheelDirection(item.Value.MappedKey.Description, out reWASDConfigJSON_3_0.Direction wheelDirectionV4))
                                    {
                                        macro.Mouse.Wheel = wheelDirectionV4;
                                    }
                                }

                                mapping.Macros.Add(macro);

                                // The Up step repeats the keyboard and mouse fields of the Down
                                // step. Only the digital mouse button and the keyboard get Action
                                // Up; the direction and wheel fields are copied without an Action.
                                if (macroSequenceType != Enums.MacroSequenceType.Onetime)
                                {
                                    macro = new reWASDConfigJSON_3_0.RewasdJso();

                                    if (item.Value.MappedKey.IsKeyboard)
                                    {
                                        if (macro.Keyboard == null)
                                        {
                                            macro.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
                                        }

                                        macro.Keyboard.Action = Action.Up;
                                        macro.Keyboard.ButtonId = indexV2;
                                        macro.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[indexV2].Description;
                                    }

                                    if (item.Value.MappedKey.IsMouse)
                                    {
                                        if (macro.Mouse == null)
                                        {
                                            macro.Mouse = new reWASDConfigJSON_3_0.MacroMouse();
                                        }

                                        if (item.Value.MappedKey.IsMouseDigital)
                                        {
                                            macro.Mouse.Action = Action.Up;
                                            macro.Mouse.ButtonId = indexV2 - 0xF7;
                                        }

                                        if (item.Value.MappedKey.IsMouseDirection
                                            && GetMouseDirection(item.Value.MappedKey.Description, out reWASDConfigJSON_3_0.Direction directionV4))
                                        {
                                            macro.Mouse.Direction = directionV4;
                                        }

                                        if (item.Value.MappedKey.IsMouseWheel
                                            && GetMouseWheelDirection(item.Value.MappedKey.Description, out reWASDConfigJSON_3_0.Direction wheelDirectionV4))
                                        {
                                            macro.Mouse.Wheel = wheelDirectionV4;
                                        }
                                    }

                                    mapping.Macros.Add(macro);
                                }
                            }
                        }
                        else
                        {
                            // A key that is not a valid scan code is written only if it is a user
                            // command and the command list exists. GetUserCommandId resolves the
                            // command's id against the root, and a result of 0 writes no step.
                            BaseRewasdUserCommand? userCommand = item.Value.MappedKey as BaseRewasdUserCommand;
                            if (userCommand != null && userCommandsList != null)
                            {
                                long userCommandId = GetUserCommandId(ref rewadoJson, userCommand, true);
                                if (userCommandId != 0)
                                {
                                    var macro = new reWASDConfigJSON_3_0.RewasdJso();
                                    if (macro.UserCommand == null)
                                    {
                                        macro.UserCommand = new reWASDConfigJSON_3_0.UserCommand();
                                    }
                                    macro.UserCommand.Id = userCommandId;
                                    mapping.Macros.Add(macro);
                                }
                            }
                        }
                    }
                }

                // macro sequence
                bool stickCompensationExist = false;

                // Steps are converted in sequence order and appended after any steps already in
                // Macros. Each step is checked against every step kind in turn.
                for (int indexMacro = 0; indexMacro < item.Value.MacroSequence.Count; indexMacro++)
                {
                    if (item.Value.MacroSequence[indexMacro].IsTouchSwipe)
                    {
                        MacroTouchSwipe macroTS = (MacroTouchSwipe)(item.Value.MacroSequence[indexMacro]);

                        // Only touchpad swipe buttons with a positive duration are written. The
                        // value is the duration divided by 10 in integer arithmetic, so 250
                        // becomes 25 and 5 becomes 0.
                        if (macroTS.GamepadButton.IsTouchpadSwipe() && macroTS.Duration > 0)
                        {
                            reWASDConfigJSON_3_0.RewasdJso macro = new reWASDConfigJSON_3_0.RewasdJso();

                            if (macro.Gamepad == null)
                            {
                                macro.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
                            }

                            var btn1 = macroTS.GamepadButton;

                            // The 0-based gamepad index becomes a 1-based id, as with the binding
                            // steps further below.
                            macro.Gamepad.Id = macroTS.GamepadIndex + 1;
                            macro.Gamepad.ButtonId = (int)btn1;
                            uint value1 = macroTS.Duration / 10;
                            macro.Gamepad.Value = value1;
                            string des1 = XBUtils.GetGamepadButtonDescription(btn1);
                            if (des1 != "")
                            {
                                macro.Gamepad.Description = des1;
                            }

                            mapping.Macros.Add(macro);
                        }
                    }

                    if (item.Value.MacroSequence[indexMacro].IsTouchZoom)
                    {
                        MacroTouchZoom macroTZ = (MacroTouchZoom)(item.Value.MacroSequence[indexMacro]);

                        // A touch zoom follows the same rules as a swipe: a zoom button, a
                        // positive duration, and a value equal to duration / 10.
                        if (macroTZ.GamepadButton.IsTouchpadZoom() && macroTZ.Duration > 0)
                        {
                            reWASDConfigJSON_3_0.RewasdJso macro = new reWASDConfigJSON_3_0.RewasdJso();

                            if (macro.Gamepad == null)
                            {
                                macro.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
                            }

                            var btn1 = macroTZ.GamepadButton;

                            macro.Gamepad.Id = macroTZ.GamepadIndex + 1;
                            macro.Gamepad.ButtonId = (int)btn1;
                            uint value1 = macroTZ.Duration / 10;
                            macro.Gamepad.Value = value1;
                            string des1 = XBUtils.GetGamepadButtonDescription(btn1);
                            if (des1 != "")
                            {
                                macro.Gamepad.Description = des1;
                            }

                            mapping.Macros.Add(macro);
                        }
                    }

                    if (item.Value.MacroSequence[indexMacro].IsGamepadStick)
                    {
                        MacroGamepadStick macroGS = (MacroGamepadStick)(item.Value.MacroSequence[indexMacro]);

                        // Only stick-direction buttons are written. The value is 32767 times the
                        // deflection percent, divided by 100 in long arithmetic.
                        if (macroGS.GamepadButtonDescription.Button.IsAnyStickDirection())
                        {
                            reWASDConfigJSON_3_0.RewasdJso macro = new reWASDConfigJSON_3_0.RewasdJso();

                            if (macro.Gamepad == null)
                            {
                                macro.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
                            }

                            var deflection = macroGS.DeflectionPercentage;
                            var buttonDir = macroGS.GamepadButtonDescription.Button;

                            // A negative deflection writes its absolute value on the opposite
                            // direction of the same axis. For example, -50 on stick left becomes
                            // stick right with value 32767 * 50 / 100 = 16383.
                            if (deflection < 0)
                            {
                                deflection = (short)Math.Abs(deflection);

                                // reverse axis direction
                                buttonDir = buttonDir.RevertStickAxis();
                            }

                            macro.Gamepad.Id = macroGS.GamepadIndex + 1;
                            macro.Gamepad.ButtonId = (int)buttonDir;
                            macro.Gamepad.Value = 32767L * deflection / 100;
                            macro.Gamepad.Absolute = true;

                            // A Relative step clears the Absolute flag that was set just above it.
                            if (macroGS.Relative == true)
                            {
                                macro.Gamepad.Absolute = false;
                            }

                            string des1 = XBUtils.GetGamepadButtonDescription(buttonDir);
                            if (des1 != "")
                            {
                                macro.Gamepad.Description = des1;
                            }

                            mapping.Macros.Add(macro);
                        }
                    }

                    // add only one stick compensation group
                    if (item.Value.MacroSequence[indexMacro].IsGamepadStickCompensation
                        && item.Value.MacroSequence.MacroSequenceType == Enums.MacroSequenceType.Onetime
                        && stickCompensationExist == false)
                    {
                        // The compensation is honoured only in one-time sequences. Each non-zero
                        // axis adds one step, keyed by the right or up button of that stick, and
                        // zero axes add nothing.
                        MacroGamepadStickCompensation macroGSC = (MacroGamepadStickCompensation)(item.Value.MacroSequence[indexMacro]);

                        if (macroGSC.LeftStickX != 0)
                        {
                            mapping.Macros.Add(CreateVirtualStickCompensation(
                                macroGSC.GamepadIndex,
                                Enums.GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT,
                                macroGSC.LeftStickX));
                        }
                        if (macroGSC.LeftStickY != 0)
                        {
                            mapping.Macros.Add(CreateVirtualStickCompensation(
                                macroGSC.GamepadIndex,
                                Enums.GamepadButton.BTN_LEFT_THUMBSTICK_UP,
                                macroGSC.LeftStickY));
                        }
                        if (macroGSC.RightStickX != 0)
                        {
                            mapping.Macros.Add(CreateVirtualStickCompensation(
                                macroGSC.GamepadIndex,
                                Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT,
                                macroGSC.RightStickX));
                        }
                        if (macroGSC.RightStickY != 0)
                        {
                            mapping.Macros.Add(CreateVirtualStickCompensation(
                                macroGSC.GamepadIndex,
                                Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_UP,
                                macroGSC.RightStickY));
                        }

                        // The flag is set even when all four axes are zero, so any later
                        // compensation step in the same sequence is ignored.
                        stickCompensationExist = true;
                    }

                    if (item.Value.MacroSequence[indexMacro].IsGamepadBinding)
                    {
                        MacroGamepadBinding macroGB = (MacroGamepadBinding)(item.Value.MacroSequence[indexMacro]);
                        reWASDConfigJSON_3_0.RewasdJso macro = new reWASDConfigJSON_3_0.RewasdJso();

                        if (macro.Gamepad == null)
                        {
                            macro.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
                        }

                        // The binding step carries the step's own gamepad id, unlike the
                        // single-key path above, which always uses id 1.
                        macro.Gamepad.Id = macroGB.GamepadIndex + 1; // in JSON it's perceive as PLAEYR_ID, form 1 to 4
                        macro.Gamepad.ButtonId = (int)(macroGB.GamepadButtonDescription.Button);

                        string des1 = XBUtils.GetGamepadButtonDescription(macroGB.GamepadButtonDescription.Button);
                        if (des1 != "")
                        {
                            macro.Gamepad.Description = des1;
                        }

                        // Actions are written only for non-Onetime sequences. Any other
                        // MacroKeyType value leaves Action unset.
                        if (macroSequenceType != Enums.MacroSequenceType.Onetime)
                        {
                            if (macroGB.MacroKeyType == Enums.MacroKeyType.Down)
                            {
                                macro.Gamepad.Action = Action.Down;
                            }
                            else if (macroGB.MacroKeyType == Enums.MacroKeyType.SingleDown)
                            {
                                macro.Gamepad.Action = Action.SingleDown;
                            }
                            else if (macroGB.MacroKeyType == Enums.MacroKeyType.Up)
                            {
                                macro.Gamepad.Action = Action.Up;
                            }
                        }

                        // For a trigger press with a deflection of 0 or more, any value other than
                        // 100 writes 32768 times the percent divided by 100 as an absolute value.
                        // For example, 50 gives 16384, while 100 writes no value.
                        if (macroGB.GamepadButtonDescription.Button.IsAnyTriggerPress() &&
                            macroGB.DeflectionPercentage >= 0)
                        {
                            short tmp = macroGB.DeflectionPercentage;
                            if (tmp != 100)
                            {
                                macro.Gamepad.Value = 32768L * tmp / 100;
                                macro.Gamepad.Absolute = true;
                            }
                        }

                        // A DS3 analog button scales its percent to 0 to 255 in integer
                        // arithmetic. For example, 50 gives 255 * 50 / 100 = 127, while 100 writes
                        // no value.
                        if (macroGB.GamepadButtonDescription.Button.IsDS3AnalogButton() &&
                            macroGB.DeflectionPercentage != 100)
                        {
                            short tmp = macroGB.DeflectionPercentage;
                            macro.Gamepad.Value = 255 * tmp / 100;
                        }

                        mapping.Macros.Add(macro);
                    }

                    if (item.Value.MacroSequence[indexMacro].IsKeyBinding)
                    {
                        MacroKeyBinding macroKB = (MacroKeyBinding)(item.Value.MacroSequence[indexMacro]);

                        // A key step is written only for a valid scan code other than
                        // NoInheritance. It uses the same gamepad, keyboard and mouse conversion
                        // as the virtual key above, but takes its Action from the step's own
                        // MacroKeyType.
                        if (KeyScanCodeV2.IsValid(macroKB.KeyScanCode))
                        {
                            byte indexV2 = (byte)KeyScanCodeV2.GetIndex(macroKB.KeyScanCode);

                            if (macroKB.KeyScanCode != KeyScanCodeV2.NoInheritance)
                            {
                                if (macroKB.KeyScanCode.IsGamepadOrGyroTilt)
                                {
                                    Enums.GamepadButton gamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(macroKB.KeyScanCode);
                                    GamepadButtonDescription? gamepadButtonDescription =
                                        GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton);

                                    if (gamepadButton != Enums.GamepadButton.BTN_EMPTY && gamepadButtonDescription != null)
                                    {
                                        var macro = new reWASDConfigJSON_3_0.RewasdJso();

                                        if (macro.Gamepad == null)
                                        {
                                            macro.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
                                        }

                                        // A gamepad key reached through a scan code uses player id
                                        // 1, with the same stick value of 32767 and touchpad value
                                        // of 25 as the virtual-key path.
                                        macro.Gamepad.Id = 1;
                                        macro.Gamepad.ButtonId = (int)gamepadButton;

                                        if (gamepadButton.IsAnyStickDirection())
                                        {
                                            macro.Gamepad.Value = 32767;
                                            macro.Gamepad.Absolute = true;
                                        }

                                        if (gamepadButton.IsTouchpadSwipeOrZoom())
                                        {
                                            macro.Gamepad.Value = 25;
                                        }

                                        var descriptionV4 = XBUtils.GetGamepadButtonDescription(gamepadButton);

                                        if (string.IsNullOrEmpty(descriptionV4) == false)
                                        {
                                            macro.Gamepad.Description = descriptionV4;
                                        }

                                        if (macroSequenceType != Enums.MacroSequenceType.Onetime)
                                        {
                                            if (macroKB.MacroKeyType == Enums.MacroKeyType.Down)
                                            {
                                                macro.Gamepad.Action = Action.Down;
                                            }
                                            else if (macroKB.MacroKeyType == Enums.MacroKeyType.SingleDown)
                                            {
                                                macro.Gamepad.Action = Action.SingleDown;
                                            }
                                            else if (macroKB.MacroKeyType == Enums.MacroKeyType.Up)
                                            {
                                                macro.Gamepad.Action = Action.Up;
                                            }
                                        }

                                        mapping.Macros.Add(macro);
                                    }
                                }

                                // Keyboard and mouse parts again share one step. Each part gets
                                // its Action only when the sequence is not Onetime.
                                if (macroKB.KeyScanCode.IsKeyboard || macroKB.KeyScanCode.IsMouse)
                                {
                                    var macro = new reWASDConfigJSON_3_0.RewasdJso();
                                    if (macroKB.KeyScanCode.IsKeyboard)
                                    {
                                        if (macro.Keyboard == null)
                                        {
                                            macro.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
                                        }

                                        macro.Keyboard.ButtonId = indexV2;
                                        macro.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[indexV2].Description;

                                        if (macroSequenceType != Enums.MacroSequenceType.Onetime)
                                        {
                                            if (macroKB.MacroKeyType == Enums.MacroKeyType.Down)
                                            {
                                                macro.Keyboard.Action = Action.Down;
                                            }
                                            else if (macroKB.MacroKeyType == Enums.MacroKeyType.SingleDown)
                                            {
                                                macro.Keyboard.Action = Action.SingleDown;
                                            }
                                            else if (macroKB.MacroKeyType == Enums.MacroKeyType.Up)
                                            {
                                                macro.Keyboard.Action = Action.Up;
                                            }
                                        }
                                    }

                                    if (macroKB.KeyScanCode.IsMouse)
                                    {
                                        if (macro.Mouse == null)
                                        {
                                            macro.Mouse = new reWASDConfigJSON_3_0.MacroMouse();
                                        }

                                        if (macroKB.KeyScanCode.IsMouseDigital)
                                        {
                                            // The same 0xF7 offset as in the virtual-key path
                                            // turns the scan code index into a mouse button id.
                                            macro.Mouse.ButtonId = indexV2 - 0xF7;

                                            if (macroSequenceType != Enums.MacroSequenceType.Onetime)
                                            {
                                                if (macroKB.MacroKeyType == Enums.MacroKeyType.Down)
                                                {
                                                    macro.Mouse.Action = Action.Down;
                                                }
                                                else if (macroKB.MacroKeyType == Enums.MacroKeyType.SingleDown)
                                                {
                                                    macro.Mouse.Action = Action.SingleDown;
                                                }
                                                else if (macroKB.MacroKeyType == Enums.MacroKeyType.Up)
                                                {
                                                    macro.Mouse.Action = Action.Up;
                                                }
                                            }
                                        }

                                        if (macroKB.KeyScanCode.IsMouseDirection
                                            && GetMouseDirection(macroKB.KeyScanCode.Description, out reWASDConfigJSON_3_0.Direction directionV4))
                                        {
                                            macro.Mouse.Direction = directionV4;
                                        }

                                        if (macroKB.KeyScanCode.IsMouseWheel
                                            && GetMouseWheelDirection(macroKB.KeyScanCode.Description, out reWASDConfigJSON_3_0.Direction wheelDirectionV4))
                                        {
                                            macro.Mouse.Wheel = wheelDirectionV4;
                                        }
                                    }

                                    mapping.Macros.Add(macro);
                                }
                            }
                        }
                    }

                    if (item.Value.MacroSequence[indexMacro].IsPause)
                    {
                        var macro = new reWASDConfigJSON_3_0.RewasdJso();

                        if (macro.Pause == null)
                        {
                            macro.Pause = new reWASDConfigJSON_3_0.Pause();
                        }

                        MacroPause macroPause = (MacroPause)(item.Value.MacroSequence[indexMacro]);

                        // A pause of zero duration writes nothing, which is why the merge below
                        // also checks that the last written step is actually a pause.
                        if (macroPause.Duration > 0)
                        {
                            uint tmp = macroPause.Duration;
                            macro.Pause.Value = tmp;

                            // Consecutive pauses are merged into the step already written. For
                            // example, 100 followed by 200 becomes one pause of 300. If the
                            // previous pause had zero duration and was never written, the new
                            // pause is added as its own step.
                            if (indexMacro > 0 && item.Value.MacroSequence[indexMacro - 1].IsPause && mapping.Macros.Count > 0 && mapping.Macros[^1].Pause != null)
                            {
                                var prevPause1 = mapping.Macros[^1].Pause;
                                if (prevPause1 != null)
                                {
                                    // The merged total is kept as a uint on the step that was
                                    // already written, so the new pause object is discarded.
                                    uint tmp1 = Convert.ToUInt32(prevPause1.Value);
                                    tmp1 += tmp;
                                    prevPause1.Value = tmp1;
                                }
                            }
                            else
                            {
                                mapping.Macros.Add(macro);
                            }
                        }
                    }

                    if (item.Value.MacroSequence[indexMacro].IsBreak)
                    {
                        // In a sequence that is not one-time, a break stops reading steps, and
                        // every step after it is dropped. In a one-time sequence the break is
                        // written as a step of its own.
                        if (item.Value.MacroSequence.MacroSequenceType != Enums.MacroSequenceType.Onetime)
                        {
                            break;
                        }

                        var macro = new reWASDConfigJSON_3_0.RewasdJso();

                        if (macro.Break == null)
                        {
                            macro.Break = new reWASDConfigJSON_3_0.Break();
                        }

                        mapping.Macros.Add(macro);
                    }

                    // This is true for any step that is a rumble, whatever its index. Only a
                    // rumble in the first position gets Rumble.Macro set to true.
                    if (indexMacro == 0 && item.Value.MacroSequence[0].IsRumble
                        || (indexMacro > 0 && item.Value.MacroSequence[indexMacro].IsRumble))
                    {
                        reWASDConfigJSON_3_0.RewasdJso macro = new reWASDConfigJSON_3_0.RewasdJso();

                        if (macro.Rumble == null)
                        {
                            macro.Rumble = new reWASDConfigJSON_3_0.Rumble();
                        }

                        if (indexMacro == 0)
                        {
                            macro.Rumble.Macro = true;
                        }

                        MacroRumble macroRumble = (MacroRumble)(item.Value.MacroSequence[indexMacro]);

                        // A rumble with zero duration writes nothing. The duration is capped at
                        // 2550, so 4000 becomes 2550.
                        if (macroRumble.Duration > 0)
                        {
                            uint dur = macroRumble.Duration;
                            if (dur > 2550) { dur = 2550; }
                            if (dur > 0) { macro.Rumble.Duration = dur; }

                            // Each trigger and motor amplitude is written only when it lies
                            // between 1 and 100. Amplitude, Trigger and Motor are created only
                            // once a value needs them, so a rumble with no amplitudes has no
                            // Amplitude object.
                            if (macroRumble.TriggerLeft > 0 && macroRumble.TriggerLeft <= 100)
                            {
                                if (macro.Rumble.Amplitude == null) { macro.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                                if (macro.Rumble.Amplitude.Trigger == null) { macro.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger(); }
                                macro.Rumble.Amplitude.Trigger.Left = macroRumble.TriggerLeft;
                            }

                            if (macroRumble.TriggerRight > 0 && macroRumble.TriggerRight <= 100)
                            {
                                if (macro.Rumble.Amplitude == null) { macro.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                                if (macro.Rumble.Amplitude.Trigger == null) { macro.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger(); }
                                macro.Rumble.Amplitude.Trigger.Right = macroRumble.TriggerRight;
                            }

                            if (macroRumble.MotorLeft > 0 && macroRumble.MotorLeft <= 100)
                            {
                                if (macro.Rumble.Amplitude == null) { macro.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                                if (macro.Rumble.Amplitude.Motor == null) { macro.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor(); }
                                macro.Rumble.Amplitude.Motor.Left = macroRumble.MotorLeft;
                            }

                            if (macroRumble.MotorRight > 0 && macroRumble.MotorRight <= 100)
                            {
                                if (macro.Rumble.Amplitude == null) { macro.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude(); }
                                if (macro.Rumble.Amplitude.Motor == null) { macro.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor(); }
                                macro.Rumble.Amplitude.Motor.Right = macroRumble.MotorRight;
                            }

                            mapping.Macros.Add(macro);
                        }
                    }
                }

                // An empty list is replaced by null. This happens, for example, for a
                // NoInheritance entry or for a mapped key that failed validation.
                if (mapping.Macros != null && mapping.Macros.Count == 0)
                {
                    mapping.Macros = null;
                }

                // Every entry that reaches this point is appended, including description-only
                // entries whose Macros is null.
                targetList.Add(mapping);
            }
        }
        #endregion
    }
}
