using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel
{
    /// <summary>
    /// The physical control a binding belongs to: a gamepad button or a key scan code (keyboard
    /// key or mouse button). Same rules as the compiler's AssociatedControllerButtonCompiler.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AssociatedControllerButton
    {
        [JsonProperty("GamepadButton")]
        public GamepadButton GamepadButton { get; set; } = GamepadButton.BTN_NOT_SELECTED;

        [JsonProperty("KeyScanCode")]
        public KeyScanCodeV2 KeyScanCode { get; set; } = KeyScanCodeV2.NoMap;

        /// <summary>
        /// Reads the table entry of GamepadButton; setting it sets GamepadButton.
        /// </summary>
        public GamepadButtonDescription GamepadButtonDescription
        {
            get => GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(GamepadButton);
            set => GamepadButton = value?.Button ?? GamepadButton.BTN_NOT_SELECTED;
        }

        /// <summary>
        /// Value 0 and the two sentinel values are not gamepad buttons.
        /// </summary>
        public bool IsGamepad => GamepadButton != GamepadButton.BTN_NOT_SELECTED &&
                                 GamepadButton != GamepadButton.BTN_EMPTY && GamepadButton != 0;

        public bool IsKeyScanCode => KeyScanCode is not null && !ReferenceEquals(KeyScanCode, KeyScanCodeV2.NoMap);

        /// <summary>
        /// Mouse stick and scroll directions of the mouse collection, and mouse key scan codes.
        /// </summary>
        public bool IsMouseButton => GamepadButton.IsMouseStick() || GamepadButton.IsMouseScroll() || KeyScanCode?.IsMouse == true;

        public bool IsSet => IsGamepad || IsKeyScanCode;

        /// <summary>
        /// The id a config file stores for this control: the GamepadButton value for a gamepad
        /// button, else the scan code's table index (0 when nothing is set).
        /// </summary>
        public int GetButtonId()
        {
            if (IsGamepad)
                return (int)GamepadButton;
            if (IsKeyScanCode)
                return KeyScanCodeV2.GetIndex(KeyScanCode);
            return 0;
        }

        /// <summary>
        /// False for null or mixed kinds. Scan codes match only when they are the same instance.
        /// </summary>
        public bool IsAssociatedSetToEqualButtons(AssociatedControllerButton anotherButton)
        {
            if (anotherButton == null)
                return false;

            if (IsGamepad && anotherButton.IsGamepad)
                return GamepadButton == anotherButton.GamepadButton;

            if (IsKeyScanCode && anotherButton.IsKeyScanCode)
                return ReferenceEquals(KeyScanCode, anotherButton.KeyScanCode);

            return false;
        }

        public AssociatedControllerButton Clone()
        {
            return new AssociatedControllerButton { GamepadButton = GamepadButton, KeyScanCode = KeyScanCode };
        }
    }
}
