/*
 * Gamepad button names and drawings are found through KeyScanCodeV2, where NoMap marks a button
 * without a scan code. The paddle helpers return false for a null description instead of throwing.
 * Binding comparison descends four levels: dictionaries per activator type, then single activator
 * bindings, then macro sequences, then single macros. Each level returns false at the first
 * difference. No state is kept between calls.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Utils.XBUtilModel
{
    /// <summary>
    /// The binding model's part of XBUtils: gamepad button names and paddle rules, and the
    /// comparison of activator mappings.
    /// </summary>
    public static partial class XBUtils
    {
        #region Gamepad buttons

        /// <summary>
        /// The name a config file stores next to a button id: the scan code table's name of the
        /// button (e.g. "BTN_A" for BUTTON_1), else the enum name. Empty for a button that cannot
        /// be bound.
        /// </summary>
        public static string GetGamepadButtonDescription(GamepadButton gamepadButton)
        {
            // The description table is checked first, so a button that has a scan code but no
            // GamepadButtonDescription still yields the empty string.
            if (GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton) == null)
                return "";

            var keyScanCode = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadButton);
            // The enum name is the fallback both when the scan code is NoMap and when its
            // Description is empty.
            return keyScanCode != KeyScanCodeV2.NoMap && !string.IsNullOrEmpty(keyScanCode.Description)
                ? keyScanCode.Description
                : gamepadButton.ToString();
        }

        /// <summary>
        /// The null-conditional call with == true turns a null description into false instead of a
        /// nullable bool.
        /// </summary>
        public static bool IsPaddle(GamepadButtonDescription gamepadButtonDescription)
        {
            return gamepadButtonDescription?.IsPaddle() == true;
        }

        public static bool IsPaddleRemaped(GamepadButtonDescription paddle, GamepadButtonDescription remapedTo)
        {
            // Only a null paddle is short-circuited to false. remapedTo is passed on as given,
            // even when null.
            return paddle?.IsPaddleRemaped(remapedTo) == true;
        }

        public static bool IsPaddleRemaped(GamepadButton paddle, GamepadButton remapedTo)
        {
            // Wraps both buttons in new descriptions and applies the same check as the overload
            // above.
            return new GamepadButtonDescription(paddle).IsPaddleRemaped(new GamepadButtonDescription(remapedTo));
        }

        /// <summary>
        /// The host application's drawing of a gamepad button as the given controller shows it,
        /// keyed like the key drawings ("Uri" + the button's scan code name) with the controller
        /// type appended, e.g. "UriBTN_ASonyDualshock4USB"; without one the plain drawing
        /// ("UriBTN_A") is used. Null when there is neither.
        /// </summary>
        public static Drawing GetAnnotationDrawingForGamepadButton(GamepadButton gamepadButton, ControllerTypeEnum? controllerType, bool isAnnotation)
        {
            // The scan code's Description forms the middle of the resource key, so a missing scan
            // code leaves nothing to look up.
            var keyScanCode = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadButton);
            if (keyScanCode == KeyScanCodeV2.NoMap)
                return null;

            // With no current Application, or no resource under the key, or a resource that is not
            // a Drawing, this yields null and falls through to the plain drawing. The nullable
            // controller type is appended through its ToString.
            var drawing = controllerType.HasValue
                ? Application.Current?.TryFindResource("Uri" + keyScanCode.Description + controllerType.Value) as Drawing
                : null;
            // isAnnotation is used only for the fallback drawing, not for the controller-specific
            // lookup.
            return drawing ?? GetAnnotationDrawingForBaseRewasdMapping(keyScanCode, isAnnotation);
        }

        #endregion

        #region Activators

        /// <summary>
        /// True when both dictionaries map every activator type the same way: the same mapped key,
        /// layer jump, turbo, toggle, rumble and macro steps. An activator without any mapping
        /// equals a missing one.
        /// </summary>
        public static bool IsActivatorDictionaryMappingsEqual(ActivatorXBBindingDictionary first, ActivatorXBBindingDictionary second)
        {
            // Two null dictionaries count as equal, and exactly one null counts as different. This
            // is settled before either dictionary is read.
            if (first == null || second == null)
                return first == second;

            // Enum.GetValues lists every ActivatorType value, so types absent from both
            // dictionaries are compared too. The loop returns false at the first activator type
            // that differs.
            foreach (ActivatorType activatorType in Enum.GetValues(typeof(ActivatorType)))
            {
                if (!IsActivatorMappingEqual(first.TryGetValue(activatorType), second.TryGetValue(activatorType)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// An unmapped binding, whether null or without IsVirtualMappingPresent, equals only
        /// another unmapped one. Two unmapped bindings with different settings therefore still
        /// compare as equal. Fields are compared only when both sides are mapped.
        /// </summary>
        private static bool IsActivatorMappingEqual(ActivatorXBBinding first, ActivatorXBBinding second)
        {
            var isFirstMapped = first?.IsVirtualMappingPresent == true;
            var isSecondMapped = second?.IsVirtualMappingPresent == true;
            if (!isFirstMapped || !isSecondMapped)
                return isFirstMapped == isSecondMapped;

            // Macro sequences are compared only when the first side is a macro mapping. The
            // IsMacroMapping equality just before it guarantees the second side is one too.
            return first.MappedKey == second.MappedKey &&
                   first.JumpToShift == second.JumpToShift &&
                   first.turboFlagForCompiler == second.turboFlagForCompiler &&
                   first.toggleFlagForCompiler == second.toggleFlagForCompiler &&
                   first.IsRumbleLeftMotor == second.IsRumbleLeftMotor &&
                   first.IsRumbleRightMotor == second.IsRumbleRightMotor &&
                   first.IsRumbleLeftTrigger == second.IsRumbleLeftTrigger &&
                   first.IsRumbleRightTrigger == second.IsRumbleRightTrigger &&
                   first.IsMacroMapping == second.IsMacroMapping &&
                   (!first.IsMacroMapping || IsMacroSequenceEqual(first.MacroSequence, second.MacroSequence));
        }

        private static bool IsMacroSequenceEqual(MacroSequence first, MacroSequence second)
        {
            // The Count test is needed because Zip stops at the shorter sequence. Without it, a
            // 3-step macro that is the prefix of a 4-step one would compare as equal. All is true
            // only when every paired step matches.
            return first.MacroSequenceType == second.MacroSequenceType &&
                   first.RepeatCount == second.RepeatCount &&
                   first.Count == second.Count &&
                   first.Zip(second, IsMacroEqual).All(isEqual => isEqual);
        }

        private static bool IsMacroEqual(BaseMacro first, BaseMacro second)
        {
            // The exact-type check first separates subclasses and makes each cast of second in the
            // arms below valid.
            if (first.GetType() != second.GetType())
                return false;

            // Arms are tried from top to bottom, so a macro matching several patterns is compared
            // by the first one. A macro type with no arm of its own counts as equal once the types
            // match.
            return first switch
            {
                MacroKeyBinding key => key.KeyScanCode == ((MacroKeyBinding)second).KeyScanCode && key.MacroKeyType == ((MacroKeyBinding)second).MacroKeyType,
                MacroGamepadBinding gamepad => Equals(gamepad.GamepadButtonDescription, ((MacroGamepadBinding)second).GamepadButtonDescription) &&
                                               gamepad.MacroKeyType == ((MacroGamepadBinding)second).MacroKeyType &&
                                               gamepad.DeflectionPercentage == ((MacroGamepadBinding)second).DeflectionPercentage,
                MacroGamepadStick stick => Equals(stick.GamepadButtonDescription, ((MacroGamepadStick)second).GamepadButtonDescription) &&
                                           stick.DeflectionPercentage == ((MacroGamepadStick)second).DeflectionPercentage &&
                                           stick.Relative == ((MacroGamepadStick)second).Relative,
                MacroGamepadStickCompensation compensation => compensation.LeftStickX == ((MacroGamepadStickCompensation)second).LeftStickX &&
                                                              compensation.LeftStickY == ((MacroGamepadStickCompensation)second).LeftStickY &&
                                                              compensation.RightStickX == ((MacroGamepadStickCompensation)second).RightStickX &&
                                                              compensation.RightStickY == ((MacroGamepadStickCompensation)second).RightStickY,
                MacroRumble rumble => rumble.Duration == ((MacroRumble)second).Duration &&
                                      rumble.MotorLeft == ((MacroRumble)second).MotorLeft && rumble.MotorRight == ((MacroRumble)second).MotorRight &&
                                      rumble.TriggerLeft == ((MacroRumble)second).TriggerLeft && rumble.TriggerRight == ((MacroRumble)second).TriggerRight,
                BaseDurationGamepadButtonMacro touch => touch.Duration == ((BaseDurationGamepadButtonMacro)second).Duration &&
                                                        touch.GamepadButton == ((BaseDurationGamepadButtonMacro)second).GamepadButton,
                BaseDurationMacro duration => duration.Duration == ((BaseDurationMacro)second).Duration,
                _ => true
            };
        }

        #endregion
    }
}
