using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    /// <summary>
    /// Wired DualSense Edge: the DualSense table plus the two Fn buttons (BUTTON_14, BUTTON_15) and
    /// the two back buttons (BUTTON_16, BUTTON_17). It reports the plain wired model's code, 25.
    /// </summary>
    internal class SonyDualSenseEdgeUSB : SonyDualSenseUSB
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.SonyDualSenseEdgeUSB;

        public override string Icon => "MiniGamepadDualSenseEdge";
        public override string IconBT => "MiniGamepadDualSenseEdgeBluetooth";
        public override string Image => "GamepadDualSenseEdge";

        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons =>
            base.Buttons.Union(new Dictionary<GamepadButton, SupportedGamepadButton>
            {
                {GamepadButton.BUTTON_14, new SupportedGamepadButton("Left Fn", "IcoDSEBtnFnL")},
                {GamepadButton.BUTTON_15, new SupportedGamepadButton("Right Fn", "IcoDSEBtnFnR")},
                {GamepadButton.BUTTON_16, new SupportedGamepadButton("Left back button", "IcoDSEBtnBackL")},
                {GamepadButton.BUTTON_17, new SupportedGamepadButton("Right back button", "IcoDSEBtnBackR")}
            }).ToDictionary(k => k.Key, v => v.Value);
    }
}
