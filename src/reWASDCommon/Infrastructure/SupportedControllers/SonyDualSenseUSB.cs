/*
 * Describes the wired DualSense as a supported gamepad: its application type, the code the service
 * reports, its icon and image names, and its table of mappable buttons. The table is rebuilt on
 * every read of Buttons, from a literal part plus the LeftStick, RightStick and Gyro groups, so
 * each caller gets its own dictionary. SonyDualSenseEdgeUSB reads base.Buttons and adds BUTTON_14
 * to BUTTON_17, so any change here reaches it too. ControllersHelper creates one instance of this
 * class and keys it by ControllerType.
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
    /// Wired DualSense: face buttons, mute, touchpad click with the touchpad gestures, both sticks
    /// and the gyro. SonyDualSenseBT and SonyDualSenseEdgeUSB build on this table.
    /// </summary>
    internal class SonyDualSenseUSB : SupportedGamepad
    {
        /// <summary>
        /// The key of this model in ControllersHelper.SupportedControllersDictionary.
        /// SonyDualSenseEdgeUSB overrides this value but not ServiceControllerType, so the two
        /// models share service code 25 while keeping distinct keys. A subclass that kept this
        /// value would make ToDictionary throw on the duplicate key.
        /// </summary>
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.SonyDualSenseUSB;

        /// <summary>
        /// The wired DualSense code; the wireless models report 26.
        /// </summary>
        public override uint ServiceControllerType => 25u;

        /// <summary>
        /// Names the small glyphs for the wired and Bluetooth connections; SonyDualSenseEdgeUSB
        /// overrides these together with Image.
        /// </summary>
        public override string Icon => "MiniGamepadDualSense";
        public override string IconBT => "MiniGamepadDualSenseBluetooth";
        /// <summary>
        /// Names the full gamepad picture, which is separate from the two small glyphs above.
        /// </summary>
        public override string Image => "GamepadDualSense";

        /// <summary>
        /// Rebuilt on every read: the literal table, then LeftStick, RightStick and Gyro through
        /// Union, then ToDictionary. Union drops only pairs that are equal as a whole, and any key
        /// still present twice makes ToDictionary throw, so the literal part must list no stick or
        /// gyro button. There is no BUTTON_12 entry. If GetString returns null, the interpolated
        /// label is an empty string. The trigger zones use the three-argument form, like the gyro
        /// zones. The touchpad gestures and the virtual touchpad directions pass null and a true
        /// flag; the click and the buttons leave that flag out.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons =>
            new Dictionary<GamepadButton, SupportedGamepadButton>
            {
                {GamepadButton.BUTTON_1, new SupportedGamepadButton("Cross", "IcoDSBtnCross")},
                {GamepadButton.BUTTON_2, new SupportedGamepadButton("Circle", "IcoDSBtnCircle")},
                {GamepadButton.BUTTON_3, new SupportedGamepadButton("Square", "IcoDSBtnSquare")},
                {GamepadButton.BUTTON_4, new SupportedGamepadButton("Triangle", "IcoDSBtnTriangle")},
                {GamepadButton.BUTTON_5, new SupportedGamepadButton("L1", "IcoDSBtnL1")},
                {GamepadButton.BUTTON_6, new SupportedGamepadButton("R1", "IcoDSBtnR1")},
                {GamepadButton.BUTTON_7, new SupportedGamepadButton($"{DTLocalization.GetString(11677)}", "IcoDSBtnCreate")},
                {GamepadButton.BUTTON_8, new SupportedGamepadButton("Options", "IcoDSBtnOptions")},
                {GamepadButton.BUTTON_9, new SupportedGamepadButton($"{DTLocalization.GetString(11683)}", "IcoDSBtnL3")},
                {GamepadButton.BUTTON_10, new SupportedGamepadButton($"{DTLocalization.GetString(11683)}", "IcoDSBtnR3")},
                {GamepadButton.BUTTON_11, new SupportedGamepadButton("PS", "IcoDSBtnPS")},
                {GamepadButton.BUTTON_13, new SupportedGamepadButton("Mute", "IcoDSBtnMute")},
                {GamepadButton.BTN_TRACKPAD_1_CLICK, new SupportedGamepadButton($"{DTLocalization.GetString(11741)}", "IcoDSTouchClick")},
                {GamepadButton.BTN_DPAD_UP, new SupportedGamepadButton($"{DTLocalization.GetString(11047)}", "IcoXBDPADUp")},
                {GamepadButton.BTN_DPAD_DOWN, new SupportedGamepadButton($"{DTLocalization.GetString(11048)}", "IcoXBDPADDown")},
                {GamepadButton.BTN_DPAD_LEFT, new SupportedGamepadButton($"{DTLocalization.GetString(11049)}", "IcoXBDPADLeft")},
                {GamepadButton.BTN_DPAD_RIGHT, new SupportedGamepadButton($"{DTLocalization.GetString(11050)}", "IcoXBDPADRight")},

                {GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton("L2", "IcoDSBtnL2")},
                {GamepadButton.BTN_LEFT_TRIGGER_LOW, new SupportedGamepadButton($"{DTLocalization.GetString(11697)}", "UriZoneLow", "UriZoneLowLT")},
                {GamepadButton.BTN_LEFT_TRIGGER_MED, new SupportedGamepadButton($"{DTLocalization.GetString(11704)}", "UriZoneMed", "UriZoneMedLT")},
                {GamepadButton.BTN_LEFT_TRIGGER_HIGH, new SupportedGamepadButton($"{DTLocalization.GetString(11711)}", "UriZoneHigh", "UriZoneHighLT")},
                {GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton("R2", "IcoDSBtnR2")},
                {GamepadButton.BTN_RIGHT_TRIGGER_LOW, new SupportedGamepadButton($"{DTLocalization.GetString(11699)}", "UriZoneLow", "UriZoneLowRT")},
                {GamepadButton.BTN_RIGHT_TRIGGER_MED, new SupportedGamepadButton($"{DTLocalization.GetString(11706)}", "UriZoneMed", "UriZoneMedRT")},
                {GamepadButton.BTN_RIGHT_TRIGGER_HIGH, new SupportedGamepadButton($"{DTLocalization.GetString(11713)}", "UriZoneHigh", "UriZoneHighRT")},

                {GamepadButton.BTN_TOUCHPAD_TAP_LEFT, new SupportedGamepadButton($"{DTLocalization.GetString(11250)}", "IcoTapLeft", null, true)},
                {GamepadButton.BTN_TOUCHPAD_TAP_RIGHT, new SupportedGamepadButton($"{DTLocalization.GetString(11251)}", "IcoTapRight", null, true)},
                {GamepadButton.BTN_TOUCHPAD_TAP_CENTER, new SupportedGamepadButton($"{DTLocalization.GetString(11252)}", "IcoTapCenter", null, true)},
                {GamepadButton.BTN_TOUCHPAD_MULTI_TAP, new SupportedGamepadButton($"{DTLocalization.GetString(11253)}", "IcoTapDouble", null, true)},
                {GamepadButton.BTN_TOUCHPAD_ZOOM_IN, new SupportedGamepadButton($"{DTLocalization.GetString(11254)}", "IcoZoomIn", null, true)},
                {GamepadButton.BTN_TOUCHPAD_ZOOM_OUT, new SupportedGamepadButton($"{DTLocalization.GetString(11255)}", "IcoZoomOut", null, true)},
                {GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP, new SupportedGamepadButton($"{DTLocalization.GetString(11256)}", "IcoSwipeUp", null, true)},
                {GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN, new SupportedGamepadButton($"{DTLocalization.GetString(11257)}", "IcoSwipeDown", null, true)},
                {GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT, new SupportedGamepadButton($"{DTLocalization.GetString(11258)}", "IcoSwipeLeft", null, true)},
                {GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT, new SupportedGamepadButton($"{DTLocalization.GetString(11259)}", "IcoSwipeRight", null, true)},
                {GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP, new SupportedGamepadButton($"{DTLocalization.GetString(11260)}", "IcoTwoSwipeUp", null, true)},
                {GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN, new SupportedGamepadButton($"{DTLocalization.GetString(11261)}", "IcoTwoSwipeDown", null, true)},
                {GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT, new SupportedGamepadButton($"{DTLocalization.GetString(11262)}", "IcoTwoSwipeLeft", null, true)},
                {GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT, new SupportedGamepadButton($"{DTLocalization.GetString(11263)}", "IcoTwoSwipeRight", null, true)},
                {GamepadButton.BTN_VIRTUAL_TOUCHPAD_UP, new SupportedGamepadButton($"{DTLocalization.GetString(11915)}", "DS4TouchPadUp", null, true)},
                {GamepadButton.BTN_VIRTUAL_TOUCHPAD_DOWN, new SupportedGamepadButton($"{DTLocalization.GetString(11917)}", "DS4TouchPadDown", null, true)},
                {GamepadButton.BTN_VIRTUAL_TOUCHPAD_LEFT, new SupportedGamepadButton($"{DTLocalization.GetString(11914)}", "DS4TouchPadLeft", null, true)},
                {GamepadButton.BTN_VIRTUAL_TOUCHPAD_RIGHT, new SupportedGamepadButton($"{DTLocalization.GetString(11916)}", "DS4TouchPadRight", null, true)}
            }.Union(new LeftStick().Buttons).Union(new RightStick().Buttons).Union(new Gyro().Buttons).ToDictionary(k => k.Key, v => v.Value);
    }
}
