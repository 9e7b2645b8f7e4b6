/*
 * Turns the single activator of one peripheral-device button binding into a Mapping entry of the
 * 3.0 JSON config and appends it to the config's mapping list. It first finds the JSON root and,
 * for a shift binding, the target layer. It then resolves a mask id, either reusing the one
 * GetSingleButtonMaskCounter reports, creating a new single-button mask, or taking the caller's
 * complex mask id. Activator mode and parameters come from the macro sequence and the turbo and
 * toggle flags. A direct mapped key or each macro item then becomes a RewasdJso entry, in sequence
 * order. The mapping is appended only if it ends with macros, hardware, a layer jump or a
 * description.
 */
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// Writes one mapping for the binding's single activator. isShift with shiftNum ties it to
        /// an existing shift layer, and complexMask with complexMaskCounter supplies a mask id
        /// instead of resolving a single-button mask. The three save flags turn the macro entries,
        /// the description and the layer jump on or off. Every failed precondition returns quietly
        /// without throwing, and the mapping is then not written.
        /// </summary>
        private void WritePeripheralMappedButton(ControllerFamily controllerFamily,
            byte deviceIndex, ControllerBinding binding,
            bool isShift, int shiftNum = 1, bool complexMask = false, uint complexMaskCounter = 0,
            bool saveMacros = true,
            bool saveDescription = true,
            bool saveJumpToShift = true)
        {
            // Only the single activator is converted. A binding without one writes nothing.
            ActivatorXBBinding activator = binding.XBBinding.SingleActivator;
            if (activator == null) return;

            // A null config root stops the whole write before any mask or mapping is touched.
            var jsonConfig = JsonGet(false);
            if (jsonConfig == null) return;

            reWASDConfigJSON_3_0.ShiftShift jsonShift = null;
            if (isShift)
            {
                // A shift binding needs the shift list. Without it nothing is written, not even a
                // base-layer mapping.
                var shifts = JsonGetShiftList(ref jsonConfig, true);
                if (shifts == null) return;
                // A layer with no entry for this Id gives null, and nothing is written.
                jsonShift = shifts.Find(x => x.ShiftShift.Id == shiftNum)?.ShiftShift;
                if (jsonShift == null) return;
            }

            // mappingList may be null; the final Add uses ?. so the built mapping is then silently
            // dropped. A null userCommandsList only disables user-command entries further down.
            var mappingList = JsonGetMappingList(ref jsonConfig, true);
            var userCommandsList = JsonGetUserCommandsList(ref jsonConfig, true);

            uint maskCounter;
            if (!complexMask)
            {
                // GetSingleButtonMaskCounter returns 0 when it has no id for this device and key,
                // and 0 is what triggers creation of a new mask.
                maskCounter = GetSingleButtonMaskCounter(deviceIndex, binding.XBBinding.KeyScanCode);
                if (maskCounter == 0)
                {
                    // The new id is the condition dictionary's count plus one, so with four
                    // recorded conditions the new mask gets id 5. If adding the mask to the mask
                    // list fails, the method exits before any mapping is built.
                    maskCounter = (uint)_maskItemConditionDictionary.Count + 1;

                    var maskList = JsonGetMaskList(ref jsonConfig, true);
                    if (!JsonAddPeripheralSingleButtonMask(controllerFamily, deviceIndex, ref maskList,
                            maskCounter,
                            binding.XBBinding.KeyScanCode))
                        return;
                }
            }
            else maskCounter = complexMaskCounter;

            // This also catches a complex caller that left complexMaskCounter at its default 0, so
            // complex callers must pass a nonzero id.
            if (maskCounter == 0) return;
            //if mapping is absent and macros are absent, exit
            if (activator.MacroSequence.Count == 0 && !activator.IsVirtualMappingPresent && !activator.IsDescriptionPresent && activator.JumpToShift == -1)
                return;

            // Condition and Mask are created on demand, so the code works whether or not the
            // Mapping constructor fills them.
            var jsonMapping = new reWASDConfigJSON_3_0.Mapping();
            if (jsonMapping.Condition == null)
                jsonMapping.Condition = new reWASDConfigJSON_3_0.Condition();

            // Base-layer mappings leave ShiftId unset; only shift mappings carry the layer id.
            if (isShift) jsonMapping.Condition.ShiftId = shiftNum;
            if (jsonMapping.Condition.Mask == null)
                jsonMapping.Condition.Mask = new reWASDConfigJSON_3_0.ConditionMask();
            jsonMapping.Condition.Mask.Id = maskCounter;
            // This runs before any macro item is read, so every conversion below sees whatever
            // FixMacroSequenceKeys changes in the sequence.
            if (activator.MacroSequence.Count > 0)
                activator.MacroSequence.FixMacroSequenceKeys();
            
            // A direct mapping or a description gives a baseline Single activator in Onetime mode.
            // The macro branch below, or the direct-mapping branch under saveMacros, may replace
            // the mode.
            if (activator.IsVirtualMappingPresent || !string.IsNullOrEmpty(activator.Description))
            {
                if (jsonMapping.Condition.Mask.Activator == null)
                    jsonMapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator {Type = reWASDConfigJSON_3_0.ActivatorType.Single};

                jsonMapping.Condition.Mask.Activator.Type = reWASDConfigJSON_3_0.ActivatorType.Single;
                jsonMapping.Condition.Mask.Activator.Mode = reWASDConfigJSON_3_0.Mode.Onetime;
            }

            if (activator.MacroSequence.Count > 0)
            {
                if (jsonMapping.Condition.Mask.Activator == null)
                    jsonMapping.Condition.Mask.Activator = new reWASDConfigJSON_3_0.Activator {Type = reWASDConfigJSON_3_0.ActivatorType.Single};

                // ConvertMacroSequenceType combines the sequence type, turbo and toggle flags and
                // repeat count into a JSON mode. When it returns false, the mode stays as set
                // above, or null if that branch did not run.
                if (ConvertMacroSequenceType(ActivatorType.Single,
                    activator.MacroSequence.MacroSequenceType, out var jsonMode,
                    activator.turboFlagForCompiler, activator.toggleFlagForCompiler,
                    activator.MacroSequence.RepeatCount))
                {
                    jsonMapping.Condition.Mask.Activator.Mode = jsonMode;
                    // A Onetime mode coming from the macro conversion also sets params.expert.
                    if (jsonMode == reWASDConfigJSON_3_0.Mode.Onetime)
                    {
                        if (jsonMapping.Condition.Mask.Activator.Params == null)
                            jsonMapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                        jsonMapping.Condition.Mask.Activator.Params.expert = true;
                    }
                }

                // Short sequences of one or two items, with at least one binding or stick item,
                // are flagged with params.macro. Three or more items never get this flag.
                if (activator.MacroSequence is {Count: > 0 and <= 2} &&
                    activator.MacroSequence.Any(x => x.IsBinding || x.IsGamepadStick))
                {
                    if (jsonMapping.Condition.Mask.Activator.Params == null)
                        jsonMapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                    jsonMapping.Condition.Mask.Activator.Params.macro = true;
                }

                // Repeat count and repeat pause are written only when neither turbo nor toggle is
                // set. In turbo mode the turbo delay fills the same pause field instead, and
                // toggle alone writes neither.
                if (!activator.turboFlagForCompiler && !activator.toggleFlagForCompiler)
                {
                    if (activator.MacroSequence.IsOnetime && activator.MacroSequence.RepeatCount > 1)
                    {
                        if (jsonMapping.Condition.Mask.Activator.Params == null)
                            jsonMapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                        // times is written only for counts above 1 and is clamped, so a count of
                        // 12000 is stored as 9999.
                        jsonMapping.Condition.Mask.Activator.Params.times = activator.MacroSequence.RepeatCount <= 9999
                            ? activator.MacroSequence.RepeatCount
                            : 9999;
                    }

                    if (activator.MacroSequence.IsOnetime && activator.MacroSequence.RepeatInterval > 0)
                    {
                        if (jsonMapping.Condition.Mask.Activator.Params == null)
                            jsonMapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                        // The pause is clamped to 2550, so an interval of 3000 is stored as 2550
                        // and one of 400 stays 400.
                        if (activator.MacroSequence.RepeatInterval <= 2550)
                        {
                            var val = activator.MacroSequence.RepeatInterval;
                            jsonMapping.Condition.Mask.Activator.Params.pause = val;
                        }
                        else jsonMapping.Condition.Mask.Activator.Params.pause = 2550;
                    }
                }
                else if (activator.turboFlagForCompiler &&
                         activator.TurboDelay > 0 &&
                         activator.TurboDelay <= 60000)
                {
                    if (jsonMapping.Condition.Mask.Activator.Params == null)
                        jsonMapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                    // A turbo delay is written only in the range 1 to 60000. A value outside it
                    // leaves pause unset rather than clamping it.
                    var val = activator.TurboDelay;
                    jsonMapping.Condition.Mask.Activator.Params.pause = val;
                }

                if (activator.MacroSequence.Count > 0 ||
                    !activator.IsVirtualMappingPresent ||
                    activator.MappedKey == KeyScanCodeV2.NoInheritance)
                {
                    if (!activator.MacroSequence.IsHoldUntilRelease)
                    {
                        // The key delay is written only when it lies in 0 to 500 and is not 10,
                        // and never for hold-until-release sequences. A delay of 10 or 600
                        // therefore leaves delay absent from the JSON.
                        if (activator.MacroSequence.KeyDelay >= 0 && activator.MacroSequence.KeyDelay <= 500 &&
                            activator.MacroSequence.KeyDelay != 10)
                        {
                            if (jsonMapping.Condition.Mask.Activator.Params == null)
                                jsonMapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                            var val = activator.MacroSequence.KeyDelay;
                            jsonMapping.Condition.Mask.Activator.Params.delay = val;
                        }
                    }
                }
            }

            if (saveDescription && !string.IsNullOrEmpty(activator.Description))
            {
                jsonMapping.Description = activator.Description;
                if (jsonMapping.Condition.Mask.Activator.Mode == null)
                    jsonMapping.Condition.Mask.Activator.Mode = reWASDConfigJSON_3_0.Mode.Onetime;
            }
            
            // Only layers 0 to 19 are written; -1, which the early exit treats as no jump, or
            // anything above 19 writes no jump.
            if (saveJumpToShift && activator.JumpToShift >= 0 && activator.JumpToShift <= 19)
            {
                jsonMapping.JumpToLayer = new reWASDConfigJSON_3_0.JumpToLayer {Layer = activator.JumpToShift};

                // The delay needs both the checkbox and a positive value. Postpone is written only
                // when true, so false stays absent rather than serialised.
                if (activator.IsDelayBerforeJumpChecked && activator.DelayBerforeJump > 0)
                {
                    jsonMapping.JumpToLayer.Delay = activator.DelayBerforeJump;
                    if (activator.IsPostponeMapping) jsonMapping.JumpToLayer.Postpone = activator.IsPostponeMapping;
                }
            }

            // With saveMacros off, no macro list is built, and the mapping survives only through a
            // layer jump or description.
            if (saveMacros)
            {
                // The macro list is created only when there are macro items or a direct mapped
                // key. Other cases keep Macros null, so the later Macros! uses sit only on paths
                // where one of these holds.
                if (activator.MacroSequence.Count > 0 ||
                    (activator.MacroSequence.Count == 0 && activator.IsVirtualMappingPresent))
                    if (jsonMapping.Macros == null) jsonMapping.Macros = new List<reWASDConfigJSON_3_0.RewasdJso>();

                // A direct mapping with no macro items is converted as a hold-until-release
                // sequence repeated once. Its mode overrides the Onetime baseline set earlier when
                // the conversion succeeds.
                if (activator.MacroSequence.Count == 0 && activator.IsVirtualMappingPresent)
                {
                    if (ConvertMacroSequenceType(ActivatorType.Single,
                        MacroSequenceType.HoldUntilRelease,
                        out var jsonMode,
                        activator.turboFlagForCompiler, activator.toggleFlagForCompiler, 1))
                    {
                        jsonMapping.Condition.Mask.Activator.Mode = jsonMode;
                    }

                    // Turbo on a direct mapping writes the delay as pause under the same 1 to
                    // 60000 range check as the macro path.
                    if (activator.turboFlagForCompiler && activator.TurboDelay > 0 && activator.TurboDelay <= 60000)
                    {
                        if (jsonMapping.Condition.Mask.Activator.Params == null)
                            jsonMapping.Condition.Mask.Activator.Params = new reWASDConfigJSON_3_0.ActivatorParams();
                        var val = activator.TurboDelay;
                        jsonMapping.Condition.Mask.Activator.Params.pause = val;
                    }

                    // A NoInheritance key adds this mask id to the layer's UnheritableMasks. In
                    // the base layer jsonShift is null, so the method returns and no mapping is
                    // written at all.
                    if (activator.MappedKey == KeyScanCodeV2.NoInheritance)
                    {
                        if (jsonShift == null) return;
                        if (jsonShift.UnheritableMasks == null) jsonShift.UnheritableMasks = new List<long>();
                        jsonShift.UnheritableMasks.Add(maskCounter);
                    }
                    else if (activator.MappedKey is KeyScanCodeV2 key && KeyScanCodeV2.IsValid(key))
                    {
                        // The key's table index, cast to byte, is used below as the keyboard
                        // button id and as the base for mouse button ids.
                        var scanCode = (byte) KeyScanCodeV2.GetIndex(key);

                        if (activator.MappedKey.IsGamepadOrGyroTilt)
                        {
                            // Gamepad and gyro-tilt keys are written only if they resolve to a
                            // real button that has a description. A direct mapping always targets
                            // gamepad Id 1, whereas macro items use their own GamepadIndex plus
                            // one.
                            var gamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(key);
                            if (gamepadButton != GamepadButton.BTN_EMPTY &&
                                GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton) !=
                                null)
                            {
                                var jso = new reWASDConfigJSON_3_0.RewasdJso();
                                if (jso.Gamepad == null) jso.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
                                jso.Gamepad.Id = 1;
                                jso.Gamepad.ButtonId = (int) gamepadButton;
                                if (gamepadButton.IsAnyStickDirection())
                                {
                                    // Stick directions get full deflection, 32767, as an absolute
                                    // value. Touchpad swipe or zoom buttons get value 25, set
                                    // after the stick value.
                                    jso.Gamepad.Value = 32767;
                                    jso.Gamepad.Absolute = true;
                                }

                                if (gamepadButton.IsTouchpadSwipeOrZoom()) jso.Gamepad.Value = 25;

                                var description = XBUtils.GetGamepadButtonDescription(gamepadButton);
                                if (!string.IsNullOrEmpty(description)) jso.Gamepad.Description = description;
                                jsonMapping.Macros!.Add(jso);
                            }
                        }

                        // Keyboard and mouse data go into one shared entry, which is added once
                        // even when both parts are filled.
                        if (activator.MappedKey.IsKeyboard || activator.MappedKey.IsMouse)
                        {
                            var jso = new reWASDConfigJSON_3_0.RewasdJso();
                            if (activator.MappedKey.IsKeyboard)
                            {
                                if (jso.Keyboard == null) jso.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
                                jso.Keyboard.ButtonId = scanCode;
                                jso.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[scanCode].Description;
                            }

                            if (activator.MappedKey.IsMouse)
                            {
                                if (jso.Mouse == null) jso.Mouse = new reWASDConfigJSON_3_0.MacroMouse();
                                if (activator.MappedKey.IsMouseDigital)
                                    jso.Mouse.ButtonId = scanCode - 248 + 1;
                                // Mouse direction and wheel are parsed from the key's description
                                // text. When parsing fails the field stays unset, but the entry is
                                // still added.
                                if (activator.MappedKey.IsMouseDirection &&
                                    GetMouseDirection(activator.MappedKey.Description, out var direction))
                                    jso.Mouse.Direction = direction;
                                if (activator.MappedKey.IsMouseWheel &&
                                    GetMouseWheelDirection(activator.MappedKey.Description, out var mdirection))
                                    jso.Mouse.Wheel = mdirection;
                            }

                            jsonMapping.Macros!.Add(jso);
                        }
                    }
                    else if (activator.MappedKey is BaseRewasdUserCommand rewasdUserCommand &&
                             userCommandsList != null)
                    {
                        // A user command id of 0 adds no entry. The id lookup is reached only when
                        // the user-command list itself is non-null.
                        var userCommandId = GetUserCommandId(ref jsonConfig, rewasdUserCommand, true);
                        if (userCommandId != 0)
                        {
                            var jso = new reWASDConfigJSON_3_0.RewasdJso();
                            if (jso.UserCommand == null) jso.UserCommand = new reWASDConfigJSON_3_0.UserCommand();
                            jso.UserCommand.Id = userCommandId;
                            jsonMapping.Macros!.Add(jso);
                        }
                    }
                }

                // This flag keeps only the first stick-compensation item of a Onetime sequence;
                // any later compensation items are skipped.
                var canBeImplementedStickCompensation = false;

                // Items are converted in sequence order, so JSON macro order matches the sequence.
                // Each item type is tested with its own if, not else-if.
                for (var i = 0; i < activator.MacroSequence.Count; i++)
                {
                    if (activator.MacroSequence[i].IsTouchSwipe)
                    {
                        var macroTouchSwipe = (MacroTouchSwipe) activator.MacroSequence[i];
                        if (macroTouchSwipe.GamepadButton.IsTouchpadSwipe() && macroTouchSwipe.Duration > 0)
                        {
                            var jso = new reWASDConfigJSON_3_0.RewasdJso();
                            if (jso.Gamepad == null) jso.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                            var button = macroTouchSwipe.GamepadButton;
                            // GamepadIndex is zero-based and the JSON Id is one-based, so index 0
                            // becomes Id 1.
                            jso.Gamepad.Id = macroTouchSwipe.GamepadIndex + 1;
                            jso.Gamepad.ButtonId = (int) button;

                            // Swipe duration is written divided by ten, so a duration of 250
                            // becomes value 25. Swipes with zero duration or a non-swipe button
                            // are skipped.
                            var value = macroTouchSwipe.Duration / 10;
                            jso.Gamepad.Value = (int) value;

                            var description = XBUtils.GetGamepadButtonDescription(button);
                            if (description != "") jso.Gamepad.Description = description;

                            jsonMapping.Macros!.Add(jso);
                        }
                    }

                    if (activator.MacroSequence[i].IsTouchZoom)
                    {
                        var macroTouchZoom = (MacroTouchZoom) activator.MacroSequence[i];
                        if (macroTouchZoom.GamepadButton.IsTouchpadZoom() && macroTouchZoom.Duration > 0)
                        {
                            var jso = new reWASDConfigJSON_3_0.RewasdJso();
                            if (jso.Gamepad == null) jso.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                            var button = macroTouchZoom.GamepadButton;
                            jso.Gamepad.Id = macroTouchZoom.GamepadIndex + 1;
                            jso.Gamepad.ButtonId = (int) button;

                            // Zoom durations scale the same way as swipes: 250 becomes 25, and
                            // zero-duration items are dropped.
                            var value = macroTouchZoom.Duration / 10;
                            jso.Gamepad.Value = (int) value;

                            var description = XBUtils.GetGamepadButtonDescription(button);
                            if (description != "") jso.Gamepad.Description = description;

                            jsonMapping.Macros!.Add(jso);
                        }
                    }

                    if (activator.MacroSequence[i].IsGamepadStick)
                    {
                        var macroGamepadStick = (MacroGamepadStick) activator.MacroSequence[i];
                        if (macroGamepadStick.GamepadButtonDescription.Button.IsAnyStickDirection())
                        {
                            var jso = new reWASDConfigJSON_3_0.RewasdJso();
                            if (jso.Gamepad == null) jso.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                            var deflection = macroGamepadStick.DeflectionPercentage;
                            var button = macroGamepadStick.GamepadButtonDescription.Button;
                            // A negative deflection is stored as positive on the reversed axis, so
                            // -50 on one direction becomes 50 on the opposite direction.
                            if (deflection < 0)
                            {
                                deflection = Math.Abs(deflection);
                                button = button.RevertStickAxis();
                            }

                            jso.Gamepad.Id = macroGamepadStick.GamepadIndex + 1;
                            jso.Gamepad.ButtonId = (int) button;
                            // Deflection percent scales to the 32767 stick range, so 50 gives
                            // 32767 * 50 / 100, about 16383. The value is absolute unless the item
                            // is Relative.
                            jso.Gamepad.Value = 32767 * deflection / 100;
                            jso.Gamepad.Absolute = true;
                            if (macroGamepadStick.Relative)
                                jso.Gamepad.Absolute = false;

                            var description = XBUtils.GetGamepadButtonDescription(button);
                            if (description != "") jso.Gamepad.Description = description;

                            jsonMapping.Macros!.Add(jso);
                        }
                    }

                    if (activator.MacroSequence[i].IsGamepadStickCompensation &&
                        activator.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime &&
                        canBeImplementedStickCompensation == false)
                    {
                        // Each nonzero compensation axis becomes its own entry: X values on the
                        // right direction and Y values on the up direction. Zero axes are skipped,
                        // and Macros is known to exist here because the sequence is non-empty and
                        // saveMacros is on.
                        var macroGamepadStickCompensation =
                            (MacroGamepadStickCompensation) activator.MacroSequence[i];
                        if (macroGamepadStickCompensation.LeftStickX != 0)
                            jsonMapping.Macros.Add(CreateVirtualStickCompensation(
                                macroGamepadStickCompensation.GamepadIndex,
                                GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT,
                                macroGamepadStickCompensation.LeftStickX));
                        if (macroGamepadStickCompensation.LeftStickY != 0)
                            jsonMapping.Macros.Add(CreateVirtualStickCompensation(
                                macroGamepadStickCompensation.GamepadIndex,
                                GamepadButton.BTN_LEFT_THUMBSTICK_UP,
                                macroGamepadStickCompensation.LeftStickY));
                        if (macroGamepadStickCompensation.RightStickX != 0)
                            jsonMapping.Macros.Add(CreateVirtualStickCompensation(
                                macroGamepadStickCompensation.GamepadIndex,
                                GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT,
                                macroGamepadStickCompensation.RightStickX));
                        if (macroGamepadStickCompensation.RightStickY != 0)
                            jsonMapping.Macros.Add(CreateVirtualStickCompensation(
                                macroGamepadStickCompensation.GamepadIndex,
                                GamepadButton.BTN_RIGHT_THUMBSTICK_UP,
                                macroGamepadStickCompensation.RightStickY));

                        canBeImplementedStickCompensation = true;
                    }

                    if (activator.MacroSequence[i].IsGamepadBinding)
                    {
                        var macroGamepadBinding = (MacroGamepadBinding) activator.MacroSequence[i];

                        var jso = new reWASDConfigJSON_3_0.RewasdJso();
                        if (jso.Gamepad == null) jso.Gamepad = new reWASDConfigJSON_3_0.Gamepad();

                        jso.Gamepad.Id = macroGamepadBinding.GamepadIndex + 1;
                        jso.Gamepad.ButtonId = (int) macroGamepadBinding.GamepadButtonDescription.Button;

                        var description =
                            XBUtils.GetGamepadButtonDescription(macroGamepadBinding.GamepadButtonDescription.Button);
                        if (description != "") jso.Gamepad.Description = description;

                        // Press actions are written only for sequences that are not
                        // hold-until-release. A key type other than Down, SingleDown or Up leaves
                        // Action unset.
                        if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
                        {
                            if (macroGamepadBinding.MacroKeyType == MacroKeyType.Down)
                            {
                                jso.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
                            }
                            else if (macroGamepadBinding.MacroKeyType == MacroKeyType.SingleDown)
                            {
                                jso.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                            }
                            else if (macroGamepadBinding.MacroKeyType == MacroKeyType.Up)
                            {
                                jso.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
                            }
                        }

                        // Trigger presses with a deflection other than 100 get an absolute value
                        // on a 32768 scale, so 50 gives 16384. At 100 or below 0, no value is
                        // written.
                        if (macroGamepadBinding.GamepadButtonDescription.Button.IsAnyTriggerPress() &&
                            macroGamepadBinding.DeflectionPercentage >= 0)
                        {
                            var deflection = macroGamepadBinding.DeflectionPercentage;
                            if (deflection != 100)
                            {
                                jso.Gamepad.Value = 32768 * deflection / 100;
                                jso.Gamepad.Absolute = true;
                            }
                        }

                        // DS3 analog buttons scale deflection to 255 instead; 100 writes no value,
                        // so the button keeps its plain press.
                        if (macroGamepadBinding.GamepadButtonDescription.Button.IsDS3AnalogButton())
                        {
                            if (macroGamepadBinding.DeflectionPercentage != 100)
                            {
                                var deflection = macroGamepadBinding.DeflectionPercentage;
                                jso.Gamepad.Value = 255 * deflection / 100;
                            }
                        }

                        jsonMapping.Macros!.Add(jso);
                    }

                    if (activator.MacroSequence[i].IsKeyBinding)
                    {
                        var macroKeyBinding = (MacroKeyBinding) activator.MacroSequence[i];
                        // Invalid scan codes produce no entry at all.
                        if (KeyScanCodeV2.IsValid(macroKeyBinding.KeyScanCode))
                        {
                            var scanCode = (byte) KeyScanCodeV2.GetIndex(macroKeyBinding.KeyScanCode);

                            // As with a direct mapping, NoInheritance inside a macro marks the
                            // mask unheritable on a layer. In the base layer it returns and
                            // discards the whole mapping, including entries already built.
                            if (macroKeyBinding.KeyScanCode == KeyScanCodeV2.NoInheritance)
                            {
                                if (jsonShift == null) return;
                                if (jsonShift.UnheritableMasks == null)
                                    jsonShift.UnheritableMasks = new List<long>();
                                jsonShift.UnheritableMasks.Add(maskCounter);
                            }
                            else
                            {
                                if (macroKeyBinding.KeyScanCode.IsGamepadOrGyroTilt)
                                {
                                    var gamepadButton =
                                        KeyScanCodeV2.FindGamepadButtonByKeyScanCode(macroKeyBinding.KeyScanCode);
                                    if (gamepadButton != GamepadButton.BTN_EMPTY &&
                                        GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(
                                            gamepadButton) != null)
                                    {
                                        var jso = new reWASDConfigJSON_3_0.RewasdJso();
                                        if (jso.Gamepad == null) jso.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
                                        // Gamepad keys inside a key-binding item always target
                                        // gamepad Id 1, unlike gamepad-binding items, which carry
                                        // their own index.
                                        jso.Gamepad.Id = 1;
                                        jso.Gamepad.ButtonId = (int) gamepadButton;
                                        if (gamepadButton.IsAnyStickDirection())
                                        {
                                            jso.Gamepad.Value = 32767;
                                            jso.Gamepad.Absolute = true;
                                        }

                                        if (gamepadButton.IsTouchpadSwipeOrZoom())
                                            jso.Gamepad.Value = 25;

                                        var description = XBUtils.GetGamepadButtonDescription(gamepadButton);
                                        if (!string.IsNullOrEmpty(description)) jso.Gamepad.Description = description;

                                        if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
                                        {
                                            if (macroKeyBinding.MacroKeyType == MacroKeyType.Down)
                                            {
                                                jso.Gamepad.Action = reWASDConfigJSON_3_0.Action.Down;
                                            }
                                            else if (macroKeyBinding.MacroKeyType == MacroKeyType.SingleDown)
                                            {
                                                jso.Gamepad.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                                            }
                                            else if (macroKeyBinding.MacroKeyType == MacroKeyType.Up)
                                            {
                                                jso.Gamepad.Action = reWASDConfigJSON_3_0.Action.Up;
                                            }
                                        }

                                        jsonMapping.Macros!.Add(jso);
                                    }
                                }

                                if (macroKeyBinding.KeyScanCode.IsKeyboard || macroKeyBinding.KeyScanCode.IsMouse)
                                {
                                    var jso = new reWASDConfigJSON_3_0.RewasdJso();
                                    if (macroKeyBinding.KeyScanCode.IsKeyboard)
                                    {
                                        if (jso.Keyboard == null) jso.Keyboard = new reWASDConfigJSON_3_0.MacroKeyboard();
                                        jso.Keyboard.ButtonId = scanCode;
                                        jso.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[scanCode].Description;

                                        if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
                                        {
                                            if (macroKeyBinding.MacroKeyType == MacroKeyType.Down)
                                            {
                                                jso.Keyboard.Action = reWASDConfigJSON_3_0.Action.Down;
                                            }
                                            else if (macroKeyBinding.MacroKeyType == MacroKeyType.SingleDown)
                                            {
                                                jso.Keyboard.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                                            }
                                            else if (macroKeyBinding.MacroKeyType == MacroKeyType.Up)
                                            {
                                                jso.Keyboard.Action = reWASDConfigJSON_3_0.Action.Up;
                                            }
                                        }
                                    }

                                    if (macroKeyBinding.KeyScanCode.IsMouse)
                                    {
                                        if (jso.Mouse == null) jso.Mouse = new reWASDConfigJSON_3_0.MacroMouse();
                                        if (macroKeyBinding.KeyScanCode.IsMouseDigital)
                                        {
                                            // Same renumbering as the direct mapping: index 248
                                            // becomes button 1. Only digital buttons get an
                                            // action; direction and wheel entries do not.
                                            jso.Mouse.ButtonId = scanCode - 248 + 1;
                                            if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
                                            {
                                                if (macroKeyBinding.MacroKeyType == MacroKeyType.Down)
                                                {
                                                    jso.Mouse.Action = reWASDConfigJSON_3_0.Action.Down;
                                                }
                                                else if (macroKeyBinding.MacroKeyType == MacroKeyType.SingleDown)
                                                {
                                                    jso.Mouse.Action = reWASDConfigJSON_3_0.Action.SingleDown;
                                                }
                                                else if (macroKeyBinding.MacroKeyType == MacroKeyType.Up)
                                                {
                                                    jso.Mouse.Action = reWASDConfigJSON_3_0.Action.Up;
                                                }
                                            }
                                        }

                                        if (macroKeyBinding.KeyScanCode.IsMouseDirection &&
                                            GetMouseDirection(macroKeyBinding.KeyScanCode.Description, out var dir))
                                            jso.Mouse.Direction = dir;

                                        if (macroKeyBinding.KeyScanCode.IsMouseWheel &&
                                            GetMouseWheelDirection(macroKeyBinding.KeyScanCode.Description, out var wdir))
                                            jso.Mouse.Wheel = wdir;
                                    }

                                    jsonMapping.Macros!.Add(jso);
                                }
                            }
                        }
                    }

                    if (activator.MacroSequence[i].IsPause)
                    {
                        var jso = new reWASDConfigJSON_3_0.RewasdJso();
                        if (jso.Pause == null) jso.Pause = new reWASDConfigJSON_3_0.Pause();

                        var duration = ((MacroPause) activator.MacroSequence[i]).Duration;
                        // Zero-length pauses are dropped entirely.
                        if (duration > 0)
                        {
                            jso.Pause.Value = duration;
                            // Back-to-back pauses are merged into the last JSON pause, so 100
                            // followed by 200 becomes one pause of 300. If the previous item was a
                            // dropped zero pause, the last entry is not a pause and a new one is
                            // added.
                            if (i > 0 && activator.MacroSequence[i - 1].IsPause == true && jsonMapping.Macros.Count > 0 && jsonMapping.Macros[jsonMapping.Macros.Count - 1].Pause != null)
                            {
                                var lastPause = jsonMapping.Macros[jsonMapping.Macros.Count - 1].Pause;
                                if (lastPause != null)
                                {
                                    var value = Convert.ToUInt32(lastPause.Value);
                                    value += duration;
                                    lastPause.Value = value;
                                }
                            }
                            else jsonMapping.Macros!.Add(jso);
                        }
                    }

                    if (activator.MacroSequence[i].IsBreak)
                    {
                        // In sequences other than Onetime and hold-until-release, a Break ends the
                        // loop, and every later item is left out. In the two listed types it
                        // becomes a Break entry.
                        if (activator.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime &&
                            activator.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
                            break;

                        var jso = new reWASDConfigJSON_3_0.RewasdJso();
                        if (jso.Break == null) jso.Break = new reWASDConfigJSON_3_0.Break();

                        jsonMapping.Macros!.Add(jso);
                    }

                    // Both halves reduce to IsRumble for any index; only a rumble in the first
                    // position gets Macro set to true.
                    if (i == 0 && activator.MacroSequence[0].IsRumble || i > 0 && activator.MacroSequence[i].IsRumble)
                    {
                        var jso = new reWASDConfigJSON_3_0.RewasdJso();
                        if (jso.Rumble == null) jso.Rumble = new reWASDConfigJSON_3_0.Rumble();
                        if (i == 0) jso.Rumble.Macro = true;
                        var macroRumble = (MacroRumble) activator.MacroSequence[i];

                        if (macroRumble.Duration > 0)
                        {
                            // Rumble is written only with a positive duration, clamped to 2550, so
                            // 4000 becomes 2550.
                            var caclDuration = macroRumble.Duration;
                            if (caclDuration > 2550) caclDuration = 2550;
                            jso.Rumble.Duration = (int) caclDuration;
                            // Each trigger and motor amplitude is written only in the range 1 to
                            // 100. Amplitude and its parts are created only for values that pass.
                            if (macroRumble.TriggerLeft > 0 && macroRumble.TriggerLeft <= 100)
                            {
                                if (jso.Rumble.Amplitude == null) jso.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
                                if (jso.Rumble.Amplitude.Trigger == null)
                                    jso.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();
                                jso.Rumble.Amplitude.Trigger.Left = macroRumble.TriggerLeft;
                            }

                            if (macroRumble.TriggerRight > 0 && macroRumble.TriggerRight <= 100)
                            {
                                if (jso.Rumble.Amplitude == null) jso.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
                                if (jso.Rumble.Amplitude.Trigger == null)
                                    jso.Rumble.Amplitude.Trigger = new reWASDConfigJSON_3_0.Trigger();
                                jso.Rumble.Amplitude.Trigger.Right = macroRumble.TriggerRight;
                            }

                            if (macroRumble.MotorLeft > 0 && macroRumble.MotorLeft <= 100)
                            {
                                if (jso.Rumble.Amplitude == null) jso.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
                                if (jso.Rumble.Amplitude.Motor == null)
                                    jso.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();
                                jso.Rumble.Amplitude.Motor.Left = macroRumble.MotorLeft;
                            }

                            if (macroRumble.MotorRight > 0 && macroRumble.MotorRight <= 100)
                            {
                                if (jso.Rumble.Amplitude == null) jso.Rumble.Amplitude = new reWASDConfigJSON_3_0.Amplitude();
                                if (jso.Rumble.Amplitude.Motor == null)
                                    jso.Rumble.Amplitude.Motor = new reWASDConfigJSON_3_0.Motor();
                                jso.Rumble.Amplitude.Motor.Right = macroRumble.MotorRight;
                            }

                            jsonMapping.Macros!.Add(jso);
                        }
                    }
                }
            }

            // An empty list is nulled so that it does not count as content in the append check
            // below.
            if (jsonMapping.Macros != null && jsonMapping.Macros.Count == 0) jsonMapping.Macros = null;

            // A mapping with only a mask and shift condition is discarded. A new single-button
            // mask added earlier in this call stays in the mask list.
            if (jsonMapping.Macros != null || jsonMapping.Hardware != null || jsonMapping.JumpToLayer != null || !string.IsNullOrEmpty(jsonMapping.Description))
                mappingList?.Add(jsonMapping);
        }
    }
}
