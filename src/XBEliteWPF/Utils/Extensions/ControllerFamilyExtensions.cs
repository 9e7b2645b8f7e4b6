/*
 * Extension predicates that test a ControllerFamily value against one family each, plus a combined
 * keyboard-or-mouse check.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions;

public static class ControllerFamilyExtensions
{
    public static bool IsGamepad(this ControllerFamily cf) => cf == ControllerFamily.Gamepad;

    public static bool IsKeyboard(this ControllerFamily cf) => cf == ControllerFamily.Keyboard;

    public static bool IsMouse(this ControllerFamily cf) => cf == ControllerFamily.Mouse;

    /// <summary>
    /// Gamepad and every other family value give false.
    /// </summary>
    public static bool IsKeyboardOrMouse(this ControllerFamily cf) => cf.IsKeyboard() || cf.IsMouse();
}
