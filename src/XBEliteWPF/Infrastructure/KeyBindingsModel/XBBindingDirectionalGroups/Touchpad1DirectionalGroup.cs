/*
 * Binds touchpad 1's direction, diagonal, click and tap buttons to a touchpad directional group
 * and restricts the group through IsAllowed to certain controller types. The click and tap slots
 * have no counterpart in the stick groups.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Touchpad1DirectionalGroup : BaseTouchpadDirectionalGroup
    {
        public Touchpad1DirectionalGroup(BaseXBBindingCollection baseHostCollection)
            : base(baseHostCollection)
        {
        }

        public override string GroupLabel => "Touchpad 1";

        public override GamepadButton LeftDirection => GamepadButton.BTN_TRACKPAD_1_LEFT;
        public override GamepadButton UpDirection => GamepadButton.BTN_TRACKPAD_1_UP;
        public override GamepadButton RightDirection => GamepadButton.BTN_TRACKPAD_1_RIGHT;
        public override GamepadButton DownDirection => GamepadButton.BTN_TRACKPAD_1_DOWN;
        public override GamepadButton UpLeft => GamepadButton.BTN_TRACKPAD_1_UP_LEFT;
        public override GamepadButton UpRight => GamepadButton.BTN_TRACKPAD_1_UP_RIGHT;
        public override GamepadButton DownLeft => GamepadButton.BTN_TRACKPAD_1_DOWN_LEFT;
        public override GamepadButton DownRight => GamepadButton.BTN_TRACKPAD_1_DOWN_RIGHT;
        public override GamepadButton Click => GamepadButton.BTN_TRACKPAD_1_CLICK;
        public override GamepadButton Tap => GamepadButton.BTN_TRACKPAD_1_TAP;

        /// <summary>
        /// A controller type is accepted if any of five extension checks holds, from IsAnySteam
        /// through IsEngineControllerWithTouchpad. The || operator stops at the first check that
        /// returns true, so later checks are skipped once one matches.
        /// </summary>
        public override bool IsAllowed(ControllerTypeEnum controllerType) => controllerType.IsAnySteam() || controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsHoriMiniDualshock4()
                                                                           || controllerType.IsNVidiaShield2015() || controllerType.IsEngineControllerWithTouchpad();
    }
}
