using System;
using System.Linq;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure
{
    /// <summary>
    /// One gamepad button as a binding source or remap target. Two descriptions are equal when
    /// they name the same button, so copies read from a file compare equal to the static entries.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GamepadButtonDescription
    {
        /// <summary>
        /// Every bindable button, in enum order (BTN_CONNECT and the sentinels after BTN_LAST_ITEM
        /// are left out). The compiler visits buttons in this order.
        /// </summary>
        public static readonly GamepadButtonDescription[] GAMEPAD_BUTTON_DESCRIPTIONS = Enum.GetValues(typeof(GamepadButton))
            .Cast<GamepadButton>()
            .Where(button => button > GamepadButton.BTN_CONNECT && button < GamepadButton.BTN_LAST_ITEM)
            .Select(button => new GamepadButtonDescription(button))
            .ToArray();

        /// <summary>
        /// Remap target of an unmapped button: BTN_EMPTY, the "None" entry of the mapping menu.
        /// </summary>
        public static readonly GamepadButtonDescription Unmapped = new GamepadButtonDescription(GamepadButton.BTN_EMPTY);

        public static readonly GamepadButtonDescription NotSelected = new GamepadButtonDescription(GamepadButton.BTN_NOT_SELECTED);

        public static readonly GamepadButtonDescription LeftStickUp = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
        public static readonly GamepadButtonDescription LeftStickDown = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN);
        public static readonly GamepadButtonDescription LeftStickLeft = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_LEFT);
        public static readonly GamepadButtonDescription LeftStickRight = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT);
        public static readonly GamepadButtonDescription LeftStickClick = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_9);
        public static readonly GamepadButtonDescription RightStickUp = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
        public static readonly GamepadButtonDescription RightStickDown = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN);
        public static readonly GamepadButtonDescription RightStickLeft = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT);
        public static readonly GamepadButtonDescription RightStickRight = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);
        public static readonly GamepadButtonDescription RightStickClick = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BUTTON_10);
        public static readonly GamepadButtonDescription AdditionalStickUp = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_THUMBSTICK_3_UP);
        public static readonly GamepadButtonDescription AdditionalStickDown = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_THUMBSTICK_3_DOWN);
        public static readonly GamepadButtonDescription AdditionalStickLeft = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_THUMBSTICK_3_LEFT);
        public static readonly GamepadButtonDescription AdditionalStickRight = FindGamepadButtonDescriptionByGamepadButton(GamepadButton.BTN_THUMBSTICK_3_RIGHT);

        [JsonProperty("Button")]
        public GamepadButton Button { get; set; }

        /// <summary>
        /// The id a config file stores for the button.
        /// </summary>
        public int ButtonId => (int)Button;

        public GamepadButtonDescription()
        {
        }

        public GamepadButtonDescription(GamepadButton button)
        {
            Button = button;
        }

        /// <summary>
        /// Returns the table entry, or null for a button that is not in the table.
        /// </summary>
        public static GamepadButtonDescription FindGamepadButtonDescriptionByGamepadButton(GamepadButton button)
        {
            return Array.Find(GAMEPAD_BUTTON_DESCRIPTIONS, item => item.Button == button);
        }

        public bool IsPaddle() => Button.IsAnyPaddle();

        /// <summary>
        /// A paddle counts as remapped only onto a real button that is not another paddle.
        /// </summary>
        public bool IsPaddleRemaped(GamepadButtonDescription remapedTo)
        {
            return IsPaddle() && remapedTo != null && !remapedTo.IsPaddle() &&
                   remapedTo.Button != GamepadButton.BTN_EMPTY && remapedTo.Button != GamepadButton.BTN_NOT_SELECTED;
        }

        public GamepadButtonDescription Clone() => new GamepadButtonDescription(Button);

        public override bool Equals(object obj) => obj is GamepadButtonDescription other && other.Button == Button;

        public override int GetHashCode() => Button.GetHashCode();
    }
}
