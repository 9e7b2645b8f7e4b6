namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// Kinds of engine controller. Stored as a number in the registry (EngineControllerType under
/// Controllers\{id}), so the order stays.
/// </summary>
public enum EngineControllerType
{
    Gamepad,
    Touchpad,
    ControlPad,
    Keyboard,
    Mouse,
    MouseTouchpad,
}
