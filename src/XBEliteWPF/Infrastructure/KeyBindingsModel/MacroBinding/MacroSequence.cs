using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding
{
    /// <summary>
    /// The steps one activator plays, with how it plays them: once or held until release, how
    /// often, and the pauses between repeats and between keys.
    /// </summary>
    public class MacroSequence : List<BaseMacro>, IDisposable
    {
        public MacroSequence(AssociatedControllerButton controllerButton, MacroSequenceType macroSequenceType, ActivatorType activatorType)
        {
            ControllerButton = controllerButton;
            MacroSequenceType = macroSequenceType;
            ActivatorType = activatorType;
        }

        public MacroSequence(GamepadButton gamepadButton, MacroSequenceType macroSequenceType, ActivatorType activatorType)
            : this(new AssociatedControllerButton { GamepadButton = gamepadButton }, macroSequenceType, activatorType)
        {
        }

        public AssociatedControllerButton ControllerButton { get; set; }

        public MacroSequenceType MacroSequenceType { get; set; }

        public ActivatorType ActivatorType { get; set; }

        public bool IsSingleActivator => ActivatorType == ActivatorType.Single;

        public bool IsOnetime => MacroSequenceType == MacroSequenceType.Onetime;

        public bool IsHoldUntilRelease => MacroSequenceType == MacroSequenceType.HoldUntilRelease;

        public int RepeatCount { get; set; } = 1;

        /// <summary>
        /// Pause between two repeats, in ms.
        /// </summary>
        public int RepeatInterval { get; set; }

        public int TurboDelay { get; set; }

        /// <summary>
        /// Pause between two key steps, in ms; 10 is the default that config files leave out.
        /// </summary>
        public int KeyDelay { get; set; } = 10;

        /// <summary>
        /// KeyDelay as the config readers set it.
        /// </summary>
        public int KeyDelaySilentChange
        {
            get => KeyDelay;
            set => KeyDelay = value;
        }

        public bool IsParentBindingToggle { get; set; }

        public bool IsParentBindingTurbo { get; set; }

        #region Step presence

        private bool IsGamepadButtonPresent(Func<GamepadButton, bool> predicate) =>
            this.Any(macro => macro is MacroGamepadBinding gamepadBinding && gamepadBinding.GamepadButtonDescription != null && predicate(gamepadBinding.GamepadButtonDescription.Button));

        public bool HasRumble => this.Any(macro => macro.IsRumble);

        public bool IsGamepadBindingPresent => this.Any(macro => macro.IsGamepadBinding);

        public bool IsGamepadStickBindingPresent => this.Any(macro => macro.IsGamepadStick || macro.IsGamepadStickCompensation);

        public bool IsVirtualTouchpadBindingPresent => this.Any(macro => macro.IsTouchSwipe || macro.IsTouchZoom) ||
                                                       IsGamepadButtonPresent(button => button.IsAnyVirtualTouchpad() || button.IsVirtualTouchpadDirection());

        public bool IsGamepadLeftTriggerBindingPresent => IsGamepadButtonPresent(button => button.IsLeftTriggerPress());

        public bool IsGamepadRightTriggerBindingPresent => IsGamepadButtonPresent(button => button.IsRightTriggerPress());

        public bool IsGamepadDS3AnalogButtonBindingNodePresent => IsGamepadButtonPresent(button => button.IsDS3AnalogButton());

        public bool IsGamepadButton1BindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BUTTON_1);
        public bool IsGamepadButton2BindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BUTTON_2);
        public bool IsGamepadButton3BindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BUTTON_3);
        public bool IsGamepadButton4BindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BUTTON_4);
        public bool IsGamepadButton5BindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BUTTON_5);
        public bool IsGamepadButton6BindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BUTTON_6);

        public bool IsGamepadDpadUpBindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BTN_DPAD_UP);
        public bool IsGamepadDpadDownBindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BTN_DPAD_DOWN);
        public bool IsGamepadDpadLeftBindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BTN_DPAD_LEFT);
        public bool IsGamepadDpadRightBindingNodePresent => IsGamepadButtonPresent(button => button == GamepadButton.BTN_DPAD_RIGHT);

        #endregion

        /// <summary>
        /// Pairs the key steps. A hold-until-release sequence holds every key for as long as the
        /// button is held, so its Up steps are dropped. In a one-time sequence an Up with no
        /// earlier Down of that key is dropped, and a key that is pressed and never released gets
        /// its Up at the end, in reverse order of pressing; a break keeps such keys held on
        /// purpose, so then nothing is added.
        /// </summary>
        public void FixMacroSequenceKeys()
        {
            if (IsHoldUntilRelease)
            {
                RemoveAll(macro => macro is BaseMacroBinding binding && binding.MacroKeyType == MacroKeyType.Up);
                return;
            }

            var pressed = new List<BaseMacroBinding>();
            for (var i = 0; i < Count; i++)
            {
                if (this[i] is not BaseMacroBinding binding)
                    continue;

                if (binding.MacroKeyType == MacroKeyType.Down)
                {
                    pressed.Add(binding);
                }
                else if (binding.MacroKeyType == MacroKeyType.Up)
                {
                    var down = pressed.FirstOrDefault(item => IsSameControl(item, binding));
                    if (down != null)
                    {
                        pressed.Remove(down);
                    }
                    else
                    {
                        RemoveAt(i);
                        i--;
                    }
                }
            }

            if (this.Any(macro => macro.IsBreak))
                return;

            for (var i = pressed.Count - 1; i >= 0; i--)
            {
                var release = (BaseMacroBinding)pressed[i].Clone();
                release.MacroKeyType = MacroKeyType.Up;
                Add(release);
            }
        }

        private static bool IsSameControl(BaseMacroBinding first, BaseMacroBinding second)
        {
            if (first is MacroKeyBinding firstKey && second is MacroKeyBinding secondKey)
                return firstKey.KeyScanCode == secondKey.KeyScanCode;
            if (first is MacroGamepadBinding firstGamepad && second is MacroGamepadBinding secondGamepad)
                return Equals(firstGamepad.GamepadButtonDescription, secondGamepad.GamepadButtonDescription);
            return false;
        }

        /// <summary>
        /// A sequence is worth a binding only when a step produces output: a key, a gamepad
        /// button, a stick, a touchpad gesture or a rumble. Pauses and breaks alone do nothing.
        /// </summary>
        public bool IsMacroSequenceValid(bool isTraceEnabled = true)
        {
            var isValid = this.Any(macro => macro.IsBinding || macro.IsGamepadStick || macro.IsGamepadStickCompensation ||
                                            macro.IsTouchSwipe || macro.IsTouchZoom || macro.IsRumble);
            if (!isValid && isTraceEnabled)
            {
                Tracer.TraceWrite($"MacroSequence.IsMacroSequenceValid: {ActivatorType} sequence of {Count} steps has no output step");
            }
            return isValid;
        }

        /// <summary>
        /// Copies the settings and every step. The copy belongs to controllerButton, or to this
        /// sequence's button when it is null.
        /// </summary>
        public MacroSequence Clone(AssociatedControllerButton controllerButton)
        {
            var clone = new MacroSequence(controllerButton ?? ControllerButton, MacroSequenceType, ActivatorType)
            {
                RepeatCount = RepeatCount,
                RepeatInterval = RepeatInterval,
                TurboDelay = TurboDelay,
                KeyDelay = KeyDelay,
                IsParentBindingToggle = IsParentBindingToggle,
                IsParentBindingTurbo = IsParentBindingTurbo
            };
            clone.AddRange(this.Select(macro => macro.Clone()));
            return clone;
        }

        public void Dispose()
        {
            Clear();
            ControllerButton = null;
        }
    }
}
