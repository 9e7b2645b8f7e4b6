/*
 * Describes a SNES-style gamepad variant as overrides of the base gamepad, with its own controller
 * type, service type 55 and image. Its button table labels L and R with fixed letters and adds ZL
 * and ZR on the trigger keys. Directions are keyed on the d-pad buttons instead of the left
 * thumbstick directions that the SNES class uses.
 */
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using System.Collections.Generic;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    internal class SNESNso : SupportedGamepad
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.SNESNso;

        public override uint ServiceControllerType => 55u;
        public override string Icon => "MiniGamepadSNES";
        /// <summary>
        /// Derived from Icon, so it yields "MiniGamepadSNESBluetooth" and follows any change to
        /// Icon.
        /// </summary>
        public override string IconBT => Icon + "Bluetooth";
        public override bool IsBackVisible => false;
        public override string Image => "GamepadSNES_NSO";
        /// <summary>
        /// Rebuilt on every read, so each caller gets a fresh dictionary and the localized strings
        /// are looked up again.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons => new()
        {
            { GamepadButton.BUTTON_1, new SupportedGamepadButton("B", "IcoNSBtnB") },
            { GamepadButton.BUTTON_2, new SupportedGamepadButton("A", "IcoNSBtnA") },
            { GamepadButton.BUTTON_3, new SupportedGamepadButton("Y", "IcoNSBtnY") },
            { GamepadButton.BUTTON_4, new SupportedGamepadButton("X", "IcoNSBtnX") },
            { GamepadButton.BUTTON_5, new SupportedGamepadButton("L", "IcoSNESBtnLB") },
            { GamepadButton.BUTTON_6, new SupportedGamepadButton("R", "IcoSNESBtnRB") },
            { GamepadButton.BUTTON_7, new SupportedGamepadButton(DTLocalization.GetString(11676), "IcoSNESBtnStart") },
            { GamepadButton.BUTTON_8, new SupportedGamepadButton(DTLocalization.GetString(11681), "IcoSNESBtnStart") },
            { GamepadButton.BTN_DPAD_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoXBDPADUp") },
            { GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton("ZL", "IcoNSBtnZL") },
            { GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton("ZR", "IcoNSBtnZR") },
            { GamepadButton.BTN_DPAD_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoXBDPADDown") },
            { GamepadButton.BTN_DPAD_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoXBDPADLeft") },
            { GamepadButton.BTN_DPAD_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoXBDPADRight") },
        };
    }
}
