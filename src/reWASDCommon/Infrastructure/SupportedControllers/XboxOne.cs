/*
 * Describes the standard Xbox One gamepad for the shared SupportedGamepad model: its enum
 * identity, service code 2, mini and full image resource keys, and the map used to label and draw
 * each GamepadButton. The map holds the same face, shoulder, menu, thumb, Xbox, d-pad and
 * trigger-zone entries as XboxElite but no paddles. It then merges in the LeftStick and RightStick
 * groups and turns the combined pairs into one dictionary.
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
    /// Derives directly from SupportedGamepad rather than from XboxElite, so later changes to the
    /// XboxElite map do not reach this class.
    /// </summary>
    internal class XboxOne : SupportedGamepad
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.XboxOne;

        /// <summary>
        /// Differs from XboxElite, which returns 3, and XboxElite2, which returns 4; each shown
        /// class has its own code.
        /// </summary>
        public override uint ServiceControllerType => 2;

        public override string Icon => "MiniGamepadXBOne";
        /// <summary>
        /// Same key as Icon with a Bluetooth suffix.
        /// </summary>
        public override string IconBT => "MiniGamepadXBOneBluetooth";
        public override string Image => "GamepadXBOne";
        /// <summary>
        /// Rebuilt on every get, with fresh GetString lookups and new stick group objects; the
        /// literal labels A, B, X, Y and Xbox bypass localization. ToDictionary throws
        /// ArgumentException if either stick group repeats a key listed here, because Union removes
        /// only pairs equal as whole key-value pairs. Example: a BTN_DPAD_UP entry coming from
        /// LeftStick with a different button object would survive Union and then fail in
        /// ToDictionary.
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
