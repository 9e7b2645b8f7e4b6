/*
 * A macro step that holds a touchpad zoom-in or zoom-out button for a set duration, with a gamepad
 * index that is written to JSON.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;
using Newtonsoft.Json;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MacroTouchZoom : BaseDurationMultiGamepadButtonMacro
    {
        public override MacroItemType MacroItemType
        {
            get => MacroItemType.GamepadTouchZoom;
        }

        /// <summary>
        /// Only these two buttons can be chosen for this step.
        /// </summary>
        public override List<GamepadButton> PossibleButtons { get; } = new List<GamepadButton>
        {
            GamepadButton.BTN_TOUCHPAD_ZOOM_IN,
            GamepadButton.BTN_TOUCHPAD_ZOOM_OUT
        };

        [JsonProperty("GamepadIndex")]
        public byte GamepadIndex { get; set; }

        public MacroTouchZoom()
        {

        }

        public MacroTouchZoom(uint duration = 250,
                              GamepadButton gamepadButton = GamepadButton.BTN_TOUCHPAD_ZOOM_IN)
          : base(duration, gamepadButton, 10, 10, 10000)
        {
            GamepadIndex = 0;
        }

        public override BaseMacro Clone()
        {
            // Only Duration and GamepadButton are copied, so the clone's GamepadIndex is 0, as set
            // by this constructor.
            MacroTouchZoom result = new MacroTouchZoom(Duration, GamepadButton);

            return result;
        }
    }
}
