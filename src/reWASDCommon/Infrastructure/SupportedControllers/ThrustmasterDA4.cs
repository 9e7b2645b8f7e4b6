/*
 * Describes one dual-stick gamepad model: its controller type, numeric service code, icon and
 * image names, and a slot-to-label table. Buttons builds a literal dictionary of ten numbered
 * slots, the D-pad and both triggers. It then appends the LeftStick and RightStick group entries
 * and rebuilds a dictionary from the combined sequence. No Bluetooth icon is defined.
 */
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    internal class ThrustmasterDA4 : SupportedGamepad
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.ThrustmasterDA4;
        public override uint ServiceControllerType => 0xC9; // WAIR_CONTROLLER_THRUSTMASTERDA4

        public override string Icon => "MiniGamepadThrustmasterDualAnalog4";
        /// <summary>
        /// Null here, unlike pads that derive a Bluetooth name from Icon.
        /// </summary>
        public override string IconBT => null;
        public override string Image => "GamepadThrustmasterDualAnalog4";

        /// <summary>
        /// Built anew on each read, with GetString called each time. BUTTON_2 carries label and
        /// icon "3" while BUTTON_3 carries "2", so slot index and printed number differ for those
        /// two, while slots 1 and 4 match. BUTTON_9 and BUTTON_10 share string 11683 and differ
        /// only by icon. Both stick groups are merged, and ToDictionary throws if either group
        /// yields a slot listed here or in the other group, since Union removes only pairs equal in
        /// both key and value.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons =>
            new Dictionary<GamepadButton, SupportedGamepadButton>
                {
                    {GamepadButton.BUTTON_1, new SupportedGamepadButton("1", "IcoTDA4Btn1")},
                    {GamepadButton.BUTTON_2, new SupportedGamepadButton("3", "IcoTDA4Btn3")},
                    {GamepadButton.BUTTON_3, new SupportedGamepadButton("2", "IcoTDA4Btn2")},
                    {GamepadButton.BUTTON_4, new SupportedGamepadButton("4", "IcoTDA4Btn4")},
                    {GamepadButton.BUTTON_5, new SupportedGamepadButton(DTLocalization.GetString(11816), "IcoTDA4LB")},
                    {GamepadButton.BUTTON_6, new SupportedGamepadButton(DTLocalization.GetString(11818), "IcoTDA4RB")},
                    {GamepadButton.BUTTON_7, new SupportedGamepadButton(DTLocalization.GetString(11675), "IcoXb360BtnBack")},
                    {GamepadButton.BUTTON_8, new SupportedGamepadButton(DTLocalization.GetString(11681), "IcoXb360BtnStart")},
                    {GamepadButton.BUTTON_9, new SupportedGamepadButton(DTLocalization.GetString(11683), "IcoXBLThumb")},
                    {GamepadButton.BUTTON_10, new SupportedGamepadButton(DTLocalization.GetString(11683), "IcoXBRThumb")},
                    {GamepadButton.BTN_DPAD_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoXBDPADUp")},
                    {GamepadButton.BTN_DPAD_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoXBDPADDown")},
                    {GamepadButton.BTN_DPAD_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoXBDPADLeft")},
                    {GamepadButton.BTN_DPAD_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoXBDPADRight")},
                    {GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11817), "IcoTDA4LT")},
                    {GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11819), "IcoTDA4RT")}
                }
                .Union(new LeftStick().Buttons)
                .Union(new RightStick().Buttons)
                .ToDictionary(k => k.Key, v => v.Value);
    }
}
