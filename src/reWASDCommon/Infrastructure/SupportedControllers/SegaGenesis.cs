/*
 * Describes the Sega-style gamepad with constant type, icon and image names, and a fixed button
 * table of letter or localized labels with icon keys. No stick or sensor groups are merged in, so
 * the table is just the literal entries copied into a fresh dictionary.
 */
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using System.Collections.Generic;
using System.Linq;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    class SegaGenesis : SupportedGamepad
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.SegaNso;
        public override uint ServiceControllerType => 57;
        public override string Icon => "MiniGamepadSegaGenesis";
        /// <summary>
        /// The name is derived from Icon by adding a suffix, so MiniGamepadSegaGenesis becomes
        /// MiniGamepadSegaGenesisBluetooth. Renaming Icon therefore renames this value too.
        /// </summary>
        public override string IconBT => Icon + "Bluetooth";
        public override bool IsBackVisible => false;
        public override string Image => "GamepadSegaGenesis";
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons
        {
            get
            {
                // The letter buttons take slots out of order. A, B, X and Y use BUTTON_1 to
                // BUTTON_4, while C sits on BUTTON_6 and Z on BUTTON_5. The mode key is stored
                // under BTN_RIGHT_TRIGGER, so code reading that key for this model gets the mode
                // key's label and icon. ToDictionary here only copies the literal; a duplicate key
                // would already throw in the initializer's Add.
                return new Dictionary<GamepadButton, SupportedGamepadButton>
                {
                    { GamepadButton.BUTTON_1, new SupportedGamepadButton("A", "IcoNSBtnA") },
                    { GamepadButton.BUTTON_2, new SupportedGamepadButton("B", "IcoNSBtnB") },
                    { GamepadButton.BUTTON_6, new SupportedGamepadButton("C", "IcoFA2BtnC") },

                    { GamepadButton.BUTTON_3, new SupportedGamepadButton("X", "IcoNSBtnX") },
                    { GamepadButton.BUTTON_4, new SupportedGamepadButton("Y", "IcoNSBtnY") },
                    { GamepadButton.BUTTON_5, new SupportedGamepadButton("Z", "IcoFA2BtnZ") },

                    { GamepadButton.BUTTON_8, new SupportedGamepadButton(DTLocalization.GetString(11681), "IcoSNESBtnStart") },

                    { GamepadButton.BUTTON_11, new SupportedGamepadButton(DTLocalization.GetString(11684), "IcoNSBtnHome") },
                    { GamepadButton.BUTTON_12, new SupportedGamepadButton(DTLocalization.GetString(11687), "IcoNSBtnCapture") },

                    { GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(12437), "IcoGSGBtnMode") },

                    { GamepadButton.BTN_DPAD_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoXBDPADUp") },
                    { GamepadButton.BTN_DPAD_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoXBDPADDown") },
                    { GamepadButton.BTN_DPAD_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoXBDPADLeft") },
                    { GamepadButton.BTN_DPAD_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoXBDPADRight") },
                }
                .ToDictionary(k => k.Key, v => v.Value);
            }
        }
    }
}
