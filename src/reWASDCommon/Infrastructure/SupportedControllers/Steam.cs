/*
 * Describes the Steam controller to the rest of the program as a SupportedGamepad subclass: its
 * controller kind, a numeric service type, icon and image resource keys, and a table of every
 * input it exposes. The table joins this controller's own face, shoulder, trigger, paddle,
 * touch-gesture and dual-trackpad entries with the entries of a LeftStick and a Gyro group. Each
 * read of Buttons rebuilds the whole table and asks DTLocalization for its labels again. Most
 * trackpad directions and clicks also carry a RealButton that ties them to a standard D-pad,
 * right-thumbstick or button input.
 */
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons.VirtualToReal;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;
using System.Collections.Generic;
using System.Linq;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    /// <summary>
    /// Has no access modifier, so it is internal to this assembly. It holds no fields or state,
    /// only overridden properties, so any instance yields the same values.
    /// </summary>
    class Steam : SupportedGamepad
    {
        /// <summary>
        /// Fixed enum value that identifies this class among the supported controller kinds.
        /// </summary>
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.Steam;
        /// <summary>
        /// Constant 140 as an unsigned int. The other properties here do not use it.
        /// </summary>
        public override uint ServiceControllerType => 140u;
        /// <summary>
        /// Resource key for the small icon. It is a plain string, returned unchanged on each
        /// access.
        /// </summary>
        public override string Icon => "MiniGamepadSteam";
        /// <summary>
        /// Second small-icon key, kept apart from Icon. It differs only by the Bluetooth suffix.
        /// </summary>
        public override string IconBT => "MiniGamepadSteamBluetooth";
        /// <summary>
        /// Resource key for the full controller picture, also constant.
        /// </summary>
        public override string Image => "GamepadSteam";

        /// <summary>
        /// Runs on each get: it builds a new dictionary, new LeftStick and Gyro objects, and calls
        /// GetString for every localized label, so callers should cache the result rather than read
        /// it in a loop. Union drops a pair only if it equals an earlier one as a whole key/value
        /// pair. A key present in two sources with different value objects therefore reaches
        /// ToDictionary twice and throws ArgumentException, so keys must stay distinct across all
        /// three tables. Up-left and other diagonal entries reuse one label id for both trackpads
        /// and differ only by their icon's L or R suffix.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons => new Dictionary<GamepadButton, SupportedGamepadButton>()
        {
            {GamepadButton.BUTTON_1, new SupportedGamepadButton("A", "IcoXbBtnA") },
            {GamepadButton.BUTTON_2, new SupportedGamepadButton("B", "IcoXbBtnB") },
            {GamepadButton.BUTTON_3, new SupportedGamepadButton("X", "IcoXbBtnX") },
            {GamepadButton.BUTTON_4, new SupportedGamepadButton("Y", "IcoXbBtnY") },
            {GamepadButton.BUTTON_5, new SupportedGamepadButton(DTLocalization.GetString(11816), "IcoSBtnLB") },
            {GamepadButton.BUTTON_6, new SupportedGamepadButton(DTLocalization.GetString(11818), "IcoSBtnRB") },
            {GamepadButton.BUTTON_7, new SupportedGamepadButton(DTLocalization.GetString(11675), "IcoSBtnBack") },
            {GamepadButton.BUTTON_8, new SupportedGamepadButton(DTLocalization.GetString(11681), "IcoSBtnStart") },
            {GamepadButton.BUTTON_9, new SupportedGamepadButton(DTLocalization.GetString(11683), "IcoXBLThumb") },
            {GamepadButton.BUTTON_11, new SupportedGamepadButton("Steam", "IcoSBtnSteam") },
            {GamepadButton.BTN_LEFT_LOWER_PADDLE, new SupportedGamepadButton(DTLocalization.GetString(11939), "IcoSRPaddle") },
            {GamepadButton.BTN_RIGHT_LOWER_PADDLE, new SupportedGamepadButton(DTLocalization.GetString(11940), "IcoSLPaddle") },
            {GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11817), "IcoSBtnLT") },
            {GamepadButton.BTN_LEFT_TRIGGER_LOW, new SupportedGamepadButton(DTLocalization.GetString(11697), "UriZoneLow", "UriZoneLowLT") },
            {GamepadButton.BTN_LEFT_TRIGGER_MED, new SupportedGamepadButton(DTLocalization.GetString(11704), "UriZoneMed", "UriZoneMedLT") },
            {GamepadButton.BTN_LEFT_TRIGGER_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11711), "UriZoneHigh", "UriZoneHighLT") },
            {GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11819), "IcoSBtnRT") },
            {GamepadButton.BTN_RIGHT_TRIGGER_LOW, new SupportedGamepadButton(DTLocalization.GetString(11699), "UriZoneLow", "UriZoneLowRT") },
            {GamepadButton.BTN_RIGHT_TRIGGER_MED, new SupportedGamepadButton(DTLocalization.GetString(11706), "UriZoneMed", "UriZoneMedRT") },
            {GamepadButton.BTN_RIGHT_TRIGGER_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11713), "UriZoneHigh", "UriZoneHighRT") },
            {GamepadButton.BTN_TOUCHPAD_TAP_LEFT, new SupportedGamepadButton("Button 77", "IcoTapLeft", null, true) },
            {GamepadButton.BTN_TOUCHPAD_TAP_RIGHT, new SupportedGamepadButton("Button 78", "IcoTapRight", null, true) },
            {GamepadButton.BTN_TOUCHPAD_TAP_CENTER, new SupportedGamepadButton("Button 79", "IcoTapCenter", null, true) },
            {GamepadButton.BTN_TOUCHPAD_MULTI_TAP, new SupportedGamepadButton("Button 80", "IcoTapDouble", null, true) },
            {GamepadButton.BTN_TOUCHPAD_ZOOM_IN, new SupportedGamepadButton("Button 81", "IcoZoomIn", null, true) },
            {GamepadButton.BTN_TOUCHPAD_ZOOM_OUT, new SupportedGamepadButton("Button 82", "IcoZoomOut", null, true) },
            {GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP, new SupportedGamepadButton("Button 83", "IcoSwipeUp", null, true) },
            {GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN, new SupportedGamepadButton("Button 84", "IcoSwipeDown", null, true) },
            {GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT, new SupportedGamepadButton("Button 85", "IcoSwipeLeft", null, true) },
            {GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT, new SupportedGamepadButton("Button 86", "IcoSwipeRight", null, true) },
            {GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP, new SupportedGamepadButton("Button 87", "IcoTwoSwipeUp", null, true) },
            {GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN, new SupportedGamepadButton("Button 88", "IcoTwoSwipeDown", null, true) },
            {GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT, new SupportedGamepadButton("Button 89", "IcoTwoSwipeLeft", null, true) },
            {GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT, new SupportedGamepadButton("Button 90", "IcoTwoSwipeRight", null, true) },
            {GamepadButton.BTN_TRACKPAD_1_UP, new SupportedGamepadButton(DTLocalization.GetString(11927), "IcoSTrackPadUpL", null, false, new RealButton(null, GamepadButton.BTN_DPAD_UP, false)) },
            {GamepadButton.BTN_TRACKPAD_1_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11928), "IcoSTrackPadDownL", null, false, new RealButton(null, GamepadButton.BTN_DPAD_DOWN, false)) },
            {GamepadButton.BTN_TRACKPAD_1_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11929), "IcoSTrackPadLeftL", null, false, new RealButton(null, GamepadButton.BTN_DPAD_LEFT, false)) },
            {GamepadButton.BTN_TRACKPAD_1_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11930), "IcoSTrackPadRightL", null, false, new RealButton(null, GamepadButton.BTN_DPAD_RIGHT, false)) },
            {GamepadButton.BTN_TRACKPAD_1_UP_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11890), "IcoSTrackPadUp-LeftL") },
            {GamepadButton.BTN_TRACKPAD_1_UP_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11889), "IcoSTrackPadUp-RightL") },
            {GamepadButton.BTN_TRACKPAD_1_DOWN_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11892), "IcoSTrackPadDown-LeftL") },
            {GamepadButton.BTN_TRACKPAD_1_DOWN_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11891), "IcoSTrackPadDown-RightL") },
            {GamepadButton.BTN_TRACKPAD_1_CLICK, new SupportedGamepadButton(DTLocalization.GetString(11931), "IcoSTrackPadClickL", null, false, new RealButton(null)) },
            {GamepadButton.BTN_TRACKPAD_1_TAP, new SupportedGamepadButton(DTLocalization.GetString(11932), "IcoSTrackPadTapL", null, false, new RealButton(null)) },
            {GamepadButton.BTN_TRACKPAD_2_UP, new SupportedGamepadButton(DTLocalization.GetString(11933), "IcoSTrackPadUpR", null, false, new RealButton(GamepadButton.BTN_RIGHT_THUMBSTICK_UP, null)) },
            {GamepadButton.BTN_TRACKPAD_2_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11934), "IcoSTrackPadDownR", null, false, new RealButton(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN, null)) },
            {GamepadButton.BTN_TRACKPAD_2_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11935), "IcoSTrackPadLeftR", null, false, new RealButton(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT, null)) },
            {GamepadButton.BTN_TRACKPAD_2_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11936), "IcoSTrackPadRightR", null, false, new RealButton(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, null)) },
            {GamepadButton.BTN_TRACKPAD_2_UP_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11890), "IcoSTrackPadUp-LeftR") },
            {GamepadButton.BTN_TRACKPAD_2_UP_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11889), "IcoSTrackPadUp-RightR") },
            {GamepadButton.BTN_TRACKPAD_2_DOWN_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11892), "IcoSTrackPadDown-LeftR") },
            {GamepadButton.BTN_TRACKPAD_2_DOWN_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11891), "IcoSTrackPadDown-RightR") },
            {GamepadButton.BTN_TRACKPAD_2_CLICK, new SupportedGamepadButton(DTLocalization.GetString(11937), "IcoSTrackPadClickR", null, false, new RealButton(GamepadButton.BUTTON_10)) },
            {GamepadButton.BTN_TRACKPAD_2_TAP, new SupportedGamepadButton(DTLocalization.GetString(11938), "IcoSTrackPadTapR", null, false, new RealButton(null)) },
            {GamepadButton.BTN_VIRTUAL_TOUCHPAD_UP, new SupportedGamepadButton(null, "DS4TouchPadUp",null,true) },
            {GamepadButton.BTN_VIRTUAL_TOUCHPAD_DOWN, new SupportedGamepadButton(null, "DS4TouchPadDown", null, true) },
            {GamepadButton.BTN_VIRTUAL_TOUCHPAD_LEFT, new SupportedGamepadButton(null, "DS4TouchPadLeft", null, true) },
            {GamepadButton.BTN_VIRTUAL_TOUCHPAD_RIGHT, new SupportedGamepadButton(null, "DS4TouchPadRight", null, true) },
            {GamepadButton.BTN_LEFT_TRIGGER_FULL_PULL, new SupportedGamepadButton(DTLocalization.GetString(11957), "UriTriggerFullL") },
            {GamepadButton.BTN_RIGHT_TRIGGER_FULL_PULL, new SupportedGamepadButton(DTLocalization.GetString(11958), "UriTriggerFullR") },
        }.Union(new LeftStick().Buttons).Union(new Gyro().Buttons).ToDictionary(k => k.Key, v => v.Value);
    }


}
