/*
 * Describes the XboxElite gamepad for the shared SupportedGamepad model. It supplies an enum
 * identity, a numeric service code, resource keys for its mini icons and full picture, and a map
 * that gives each GamepadButton a label and icon. The map combines face, shoulder, menu, thumb and
 * Xbox buttons, four paddles, the d-pad, and both triggers with their low, medium and high zones.
 * It then merges in the LeftStick and RightStick group entries. XboxElite2 derives from this class
 * and reuses the map as is.
 */
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;


namespace reWASDCommon.Infrastructure.SupportedControllers
{
    /// <summary>
    /// Every member is a fixed override of SupportedGamepad and the class declares no fields, so
    /// instances carry no state of their own.
    /// </summary>
    internal class XboxElite : SupportedGamepad
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.XboxElite;

        /// <summary>
        /// Numeric controller code that differs across the shown classes: XboxOne returns 2, this
        /// class 3 and XboxElite2 4.
        /// </summary>
        public override uint ServiceControllerType => 3;

        public override string Icon => "MiniGamepadXBElite";
        /// <summary>
        /// Same key as Icon with a Bluetooth suffix; XboxElite2 inherits both keys unchanged.
        /// </summary>
        public override string IconBT => "MiniGamepadXBEliteBluetooth";
        public override string Image => "GamepadXBElite";
        /// <summary>
        /// Built anew on every read: each get creates new button objects and new LeftStick and
        /// RightStick groups, and calls DTLocalization.GetString again for every localized label.
        /// Union drops only pairs that are equal as whole key-value pairs, and ToDictionary throws
        /// ArgumentException on a repeated key, so neither stick group may reuse a key listed here.
        /// Each trigger zone entry passes a zone key shared by both triggers, such as UriZoneLow,
        /// plus a side-specific key, such as UriZoneLowLT.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons =>
            new Dictionary<GamepadButton, SupportedGamepadButton>
            {
                {GamepadButton.BUTTON_1, new SupportedGamepadButton("A", "IcoXbBtnA")},
                {GamepadButton.BUTTON_2, new SupportedGamepadButton("B", "IcoXbBtnB")},
                {GamepadButton.BUTTON_3, new SupportedGamepadButton("X", "IcoXbBtnX")},
                {GamepadButton.BUTTON_4, new SupportedGamepadButton("Y", "IcoXbBtnY")},
                {GamepadButton.BUTTON_5, new SupportedGamepadButton($"{DTLocalization.GetString(11816)}", "IcoXbBtnLB")},
                {GamepadButton.BUTTON_6, new SupportedGamepadButton($"{DTLocalization.GetString(11818)}", "IcoXbBtnRB")},
                {GamepadButton.BUTTON_7, new SupportedGamepadButton($"{DTLocalization.GetString(11046)}", "IcoXbBtnView")},
                {GamepadButton.BUTTON_8, new SupportedGamepadButton($"{DTLocalization.GetString(11680)}", "IcoXbBtnMenu")},
                {GamepadButton.BUTTON_9, new SupportedGamepadButton($"{DTLocalization.GetString(11683)}", "IcoXBLThumb")},
                {GamepadButton.BUTTON_10, new SupportedGamepadButton($"{DTLocalization.GetString(11683)}", "IcoXBRThumb")},
                {GamepadButton.BUTTON_11, new SupportedGamepadButton("Xbox", "IcoXbButton")},
                
                {GamepadButton.BTN_LEFT_UPPER_PADDLE, new SupportedGamepadButton($"{DTLocalization.GetString(11690)}", "IcoXBRTPaddle")},
                {GamepadButton.BTN_RIGHT_UPPER_PADDLE, new SupportedGamepadButton($"{DTLocalization.GetString(11692)}", "IcoXBLTPaddle")},
                {GamepadButton.BTN_LEFT_LOWER_PADDLE, new SupportedGamepadButton($"{DTLocalization.GetString(11694)}", "IcoXBRBPaddle")},
                {GamepadButton.BTN_RIGHT_LOWER_PADDLE, new SupportedGamepadButton($"{DTLocalization.GetString(11696)}", "IcoXBLBPaddle")},
                {GamepadButton.BTN_DPAD_UP, new SupportedGamepadButton($"{DTLocalization.GetString(11047)}", "IcoXBDPADUp")},
                {GamepadButton.BTN_DPAD_DOWN, new SupportedGamepadButton($"{DTLocalization.GetString(11048)}", "IcoXBDPADDown")},
                {GamepadButton.BTN_DPAD_LEFT, new SupportedGamepadButton($"{DTLocalization.GetString(11049)}", "IcoXBDPADLeft")},
                {GamepadButton.BTN_DPAD_RIGHT, new SupportedGamepadButton($"{DTLocalization.GetString(11050)}", "IcoXBDPADRight")},

                {GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton($"{DTLocalization.GetString(11817)}", "IcoXbBtnLT")},
                {GamepadButton.BTN_LEFT_TRIGGER_LOW, new SupportedGamepadButton($"{DTLocalization.GetString(11697)}", "UriZoneLow", "UriZoneLowLT")},
                {GamepadButton.BTN_LEFT_TRIGGER_MED, new SupportedGamepadButton($"{DTLocalization.GetString(11704)}", "UriZoneMed", "UriZoneMedLT")},
                {GamepadButton.BTN_LEFT_TRIGGER_HIGH, new SupportedGamepadButton($"{DTLocalization.GetString(11711)}", "UriZoneHigh", "UriZoneHighLT")},
                {GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton($"{DTLocalization.GetString(11819)}", "IcoXbBtnRT")},
                {GamepadButton.BTN_RIGHT_TRIGGER_LOW, new SupportedGamepadButton($"{DTLocalization.GetString(11699)}", "UriZoneLow", "UriZoneLowRT")},
                {GamepadButton.BTN_RIGHT_TRIGGER_MED, new SupportedGamepadButton($"{DTLocalization.GetString(11706)}", "UriZoneMed", "UriZoneMedRT")},
                {GamepadButton.BTN_RIGHT_TRIGGER_HIGH, new SupportedGamepadButton($"{DTLocalization.GetString(11713)}", "UriZoneHigh", "UriZoneHighRT")}
            }.Union(new LeftStick().Buttons).Union(new RightStick().Buttons).ToDictionary(k => k.Key, v => v.Value);
    }
}
