/*
 * Sorts EngineControllerType values into keyboard, mouse and gamepad groups. Gamepad is defined
 * only by exclusion, so any value other than Keyboard, Mouse or MouseTouchpad counts as one.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class EngineControllerTypeExtensions
    {
        public static bool IsGamepad(this EngineControllerType ct)
        {
            // Negates the keyboard-or-mouse test, so every enum value not listed there falls to
            // gamepad.
            return !ct.IsKeyboardOrMouse();
        }

        public static bool IsKeyboardOrMouse(this EngineControllerType ct)
        {
            return ct.IsKeyboard() || ct.IsAnyMouse();
        }

        public static bool IsKeyboard(this EngineControllerType ct)
        {
            return ct == EngineControllerType.Keyboard;
        }

        public static bool IsAnyMouse(this EngineControllerType ct)
        {
            // Unlike IsMouse, this also accepts MouseTouchpad.
            return ct == EngineControllerType.Mouse || ct == EngineControllerType.MouseTouchpad;
        }

        public static bool IsMouse(this EngineControllerType ct)
        {
            return ct == EngineControllerType.Mouse;
        }

        public static bool IsMouseTouchpad(this EngineControllerType ct)
        {
            return ct == EngineControllerType.MouseTouchpad;
        }
    }
}
