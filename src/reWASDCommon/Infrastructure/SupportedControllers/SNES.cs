/*
 * Describes a SNES gamepad for the common controller layer by overriding the base gamepad's
 * properties. These give its controller type, a numeric service type, icon and image names, and a
 * table that gives each generic button a display label and icon. Face-button labels are fixed
 * letters. Shoulder, start-row and direction labels come from the localization lookup by numeric
 * ID. Directions are keyed on the left thumbstick's four directions, not on d-pad buttons.
 */
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using System.Collections.Generic;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    internal class SNES : SupportedGamepad
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.SNES;

        public override uint ServiceControllerType => 40u;
        public override string Icon => "MiniGamepadSNES";
        /// <summary>
        /// No Bluetooth icon name is given, unlike SNESNso, which appends a suffix to Icon.
        /// </summary>
        public override string IconBT => null;
        public override bool IsBackVisible => false;
        public override string Image => "GamepadSNES";
        /// <summary>
        /// Expression-bodied, so each read builds a new dictionary and repeats the localization
        /// lookups; edits to a returned instance are not kept.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons => new()
        {
            { GamepadButton.BUTTON_1, new SupportedGamepadButton("B", "IcoNSBtnB") },
            { GamepadButton.BUTTON_2, new SupportedGamepadButton("A", "IcoNSBtnA") },
            { GamepadButton.BUTTON_3, new SupportedGamepadButton("Y", "IcoNSBtnY") },
            { GamepadButton.BUTTON_4, new SupportedGamepadButton("X", "IcoNSBtnX") },
            { GamepadButton.BUTTON_5, new SupportedGamepadButton(DTLocalization.GetString(11816), "IcoSNESBtnLB") },
            { GamepadButton.BUTTON_6, new SupportedGamepadButton(DTLocalization.GetString(11818), "IcoSNESBtnRB") },
            { GamepadButton.BUTTON_7, new SupportedGamepadButton(DTLocalization.GetString(11676), "IcoSNESBtnStart") },
            { GamepadButton.BUTTON_8, new SupportedGamepadButton(DTLocalization.GetString(11681), "IcoSNESBtnStart") },
            { GamepadButton.BTN_LEFT_THUMBSTICK_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoXBDPADUp") },
            { GamepadButton.BTN_LEFT_THUMBSTICK_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoXBDPADDown") },
            { GamepadButton.BTN_LEFT_THUMBSTICK_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoXBDPADLeft") },
            { GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoXBDPADRight") },
        };
    }
}
