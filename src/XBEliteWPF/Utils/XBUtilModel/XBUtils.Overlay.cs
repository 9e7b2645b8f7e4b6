using System.Windows;
using System.Windows.Media;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.interfaces;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Utils.XBUtilModel
{
    /// <summary>
    /// This piece holds the drawing helpers of the overlay binding view. Drawings are the host
    /// application's resources; buttons are drawn by GetAnnotationDrawingForGamepadButton, the
    /// activator badges are "Activator" + the activator type.
    /// </summary>
    public static partial class XBUtils
    {
        /// <summary>
        /// The button of the virtual gamepad that a button of the physical controller type stands
        /// for, drawn for the virtual gamepad's controller type. A button with a RealButton goes to
        /// its digital-mode button when the touchpad is in digital mode, else to its button; it
        /// gives null when it has none there, or when NullIfUnmapped is set and the tap is
        /// unmapped. A button without a RealButton stands for itself.
        /// </summary>
        public static Drawing GetAnnotationDrawingForVirtualGamepadButton(GamepadButton gamepadButton, bool? touchpadDigitalMode, bool? tapIsUnmapped,
            ControllerTypeEnum? virtualGamepadControllerType, ControllerTypeEnum controllerType)
        {
            GamepadButton? virtualButton = gamepadButton;
            var realButton = FindSupportedGamepadButton(gamepadButton, controllerType)?.RealButton;
            if (realButton != null)
            {
                if (realButton.NullIfUnmapped && tapIsUnmapped == true)
                    return null;
                virtualButton = touchpadDigitalMode == true ? realButton.DigitalModeButton : realButton.Button;
            }
            return virtualButton.HasValue ? GetAnnotationDrawingForGamepadButton(virtualButton.Value, virtualGamepadControllerType, false) : null;
        }

        /// <summary>
        /// The badge that tells the activators of a button apart: resource "Activator" + type.
        /// </summary>
        public static Drawing GetDrawingForActivatorType(ActivatorType activatorType)
        {
            return Application.Current?.TryFindResource("Activator" + activatorType) as Drawing;
        }

        /// <summary>
        /// The button a hardware remap goes to.
        /// </summary>
        public static void ExtractGamepadButton(GamepadButtonDescription remapedTo, ref GamepadButton? gamepadButton)
        {
            if (remapedTo != null)
                gamepadButton = remapedTo.Button;
        }

        /// <summary>
        /// The key-table entry of the button a hardware remap goes to, when the table has one.
        /// </summary>
        public static void ExtractGamepadButtonAndKeyScanCode(GamepadButtonDescription remapedTo, ref GamepadButton? gamepadButton, ref KeyScanCodeV2 key)
        {
            if (remapedTo == null)
                return;
            KeyScanCodeV2 keyScanCode = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(remapedTo.Button);
            if (!ReferenceEquals(keyScanCode, KeyScanCodeV2.NoMap))
                key = keyScanCode;
        }

        /// <summary>
        /// Keeps the button only when the controller type declares it; the others are drawn by
        /// their key.
        /// </summary>
        public static void ExtractGamepadButton(ControllerTypeEnum controllerType, ref GamepadButton? gamepadButton)
        {
            if (gamepadButton.HasValue && FindSupportedGamepadButton(gamepadButton.Value, controllerType) == null)
                gamepadButton = null;
        }

        /// <summary>
        /// A button the controller type declares is drawn for that type and needs no key.
        /// </summary>
        public static void ExtractGamepadButtonAndKeyScanCode(ControllerTypeEnum controllerType, ref GamepadButton? gamepadButton, ref KeyScanCodeV2 key)
        {
            if (gamepadButton.HasValue && FindSupportedGamepadButton(gamepadButton.Value, controllerType) != null)
                key = null;
        }

        private static SupportedGamepadButton FindSupportedGamepadButton(GamepadButton gamepadButton, ControllerTypeEnum controllerType)
        {
            if (ControllersHelper.SupportedControllersDictionary.TryGetValue(controllerType, out var supportedControllerInfo) &&
                supportedControllerInfo is ISupportedGamepad supportedGamepad &&
                supportedGamepad.Buttons.TryGetValue(gamepadButton, out var supportedGamepadButton))
                return supportedGamepadButton;
            return null;
        }
    }
}
