/*
 * Names the kinds of annotation a macro item can carry. The fourteen members take implicit values
 * 0 through 13 in declaration order.
 */
namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;

public enum MacroAnnotationType
{
    Rumble,
    Pause,
    Break,
    Key,
    GamepadStick,
    GamepadSwipeOrZoom,
    Gamepad,
    Timer,
    Separator,
    Plus,
    ParenthesesOpen,
    ParenthesesClose,
    Repeat,
    Long
}
