/*
 * Binds touchpad 2's direction, diagonal, click and tap buttons to a touchpad directional group.
 * IsAllowed accepts a narrower set of controller types than touchpad 1 does. Apart from its
 * buttons and label, the group matches Touchpad1DirectionalGroup.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Touchpad2DirectionalGroup : BaseTouchpadDirectionalGroup
    {
        public Touchpad2DirectionalGroup(BaseXBBindingCollection baseHostCollection)
            : base(baseHostCollection)
        {
        }

        public override string GroupLabel => "Touchpad 2";

        public override GamepadButton LeftDirection => GamepadButton.BTN_TRACKPAD_2_LEFT;
        public override GamepadButton UpDirection => GamepadButton.BTN_TRACKPAD_2_UP;
        public override GamepadButton RightDirection => GamepadButton.BTN_TRACKPAD_2_RIGHT;
        public override GamepadButton DownDirection => GamepadButton.BTN_TRACKPAD_2_DOWN;
        public override GamepadButton UpLeft => GamepadButton.BTN_TRACKPAD_2_UP_LEFT;
        public override GamepadButton UpRight => GamepadButton.BTN_TRACKPAD_2_UP_RIGHT;
        public override GamepadButton DownLeft => GamepadButton.BTN_TRACKPAD_2_DOWN_LEFT;
        public override GamepadButton DownRight => GamepadButton.BTN_TRACKPAD_2_DOWN_RIGHT;
        public override GamepadButton Click => GamepadButton.BTN_TRACKPAD_2_CLICK;
        public override GamepadButton Tap => GamepadButton.BTN_TRACKPAD_2_TAP;

        /// <summary>
        /// Only types for which IsAnySteam holds are accepted. Every such type also passes
        /// Touchpad1DirectionalGroup.IsAllowed, which includes the same check among its five.
        /// </summary>
        public override bool IsAllowed(ControllerTypeEnum controllerType) => controllerType.IsAnySteam();
    }
}
