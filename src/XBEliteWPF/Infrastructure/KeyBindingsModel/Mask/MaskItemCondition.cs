/*
 * Describes one button that a mask waits for. The gamepad constructors set only the button and the
 * index and leave ControllerFamily at its default value. The key constructor sets the family
 * explicitly. IsRelevant decides whether a slot counts at all, and IsSameButton is the equality
 * that the mask collection uses for duplicate checks.
 */
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.Mask
{
    /// <summary>
    /// One button of a mask: a gamepad button, or a key or mouse button, of the device with index
    /// ControllerFamilyIndex within its family.
    /// </summary>
    public class MaskItemCondition
    {
        /// <summary>
        /// Leaves the button as BTN_EMPTY and the scan code as NoMap, so IsRelevant is false
        /// whatever the family.
        /// </summary>
        public MaskItemCondition()
        {
        }

        public MaskItemCondition(GamepadButton gamepadButton)
        {
            GamepadButton = gamepadButton;
        }

        /// <summary>
        /// Sets the index after the chained constructor. ControllerFamily keeps its default value.
        /// </summary>
        public MaskItemCondition(byte controllerFamilyIndex, GamepadButton gamepadButton)
            : this(gamepadButton)
        {
            ControllerFamilyIndex = controllerFamilyIndex;
        }

        /// <summary>
        /// GamepadButton stays BTN_EMPTY, so only the scan code counts for a keyboard or mouse
        /// family.
        /// </summary>
        public MaskItemCondition(byte controllerFamilyIndex, KeyScanCodeV2 keyScanCode, ControllerFamily controllerFamily)
        {
            ControllerFamilyIndex = controllerFamilyIndex;
            KeyScanCode = keyScanCode;
            ControllerFamily = controllerFamily;
        }

        public ControllerFamily ControllerFamily { get; set; }

        public byte ControllerFamilyIndex { get; set; }

        public GamepadButton GamepadButton { get; set; } = GamepadButton.BTN_EMPTY;

        public KeyScanCodeV2 KeyScanCode { get; set; } = KeyScanCodeV2.NoMap;

        public bool IsTiltMode { get; set; }

        /// <summary>
        /// Builds a new object on each read and fills only the field of this family. Changes made
        /// to the returned object do not come back to the condition.
        /// </summary>
        public AssociatedControllerButton ControllerButton => ControllerFamily.IsGamepad()
            ? new AssociatedControllerButton { GamepadButton = GamepadButton }
            : new AssociatedControllerButton { KeyScanCode = KeyScanCode };

        /// <summary>
        /// A condition counts only when its family has a button set.
        /// </summary>
        public bool IsRelevant => ControllerFamily.IsGamepad()
            ? GamepadButton != GamepadButton.BTN_EMPTY
            : ControllerFamily.IsKeyboardOrMouse() && KeyScanCode != null && KeyScanCode != KeyScanCodeV2.NoMap;

        /// <summary>
        /// Two conditions are the same button only when the family and the index also match. For
        /// example, key A of keyboard 0 and key A of keyboard 1 are different buttons. Scan codes
        /// are compared with object.Equals, so two nulls count as equal.
        /// </summary>
        public bool IsSameButton(MaskItemCondition other)
        {
            return other != null && ControllerFamily == other.ControllerFamily && ControllerFamilyIndex == other.ControllerFamilyIndex
                   && (ControllerFamily.IsGamepad() ? GamepadButton == other.GamepadButton : Equals(KeyScanCode, other.KeyScanCode));
        }
    }
}
