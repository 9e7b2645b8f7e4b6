/*
 * A macro step that plays one of eight touchpad swipes for a set number of milliseconds. The
 * duration limits go to the base class through the parameterless-free constructor, and
 * GamepadIndex is stored next to the button and carried over by Clone.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

/// <summary>
/// A touchpad swipe of one or two fingers lasting Duration ms.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class MacroTouchSwipe : BaseDurationMultiGamepadButtonMacro
{
    public override MacroItemType MacroItemType => MacroItemType.GamepadTouchSwipe;

    /// <summary>
    /// Four directions for one finger and four for two fingers: eight swipes, all of them touchpad
    /// swipe buttons.
    /// </summary>
    public override List<GamepadButton> PossibleButtons { get; } = new List<GamepadButton>
    {
        GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP,
        GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN,
        GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT,
        GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT,
        GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP,
        GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN,
        GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT,
        GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT
    };

    /// <summary>
    /// The class is opt-in for Json.NET, so only members marked like this one are written by this
    /// class.
    /// </summary>
    [JsonProperty("GamepadIndex")]
    public byte GamepadIndex { get; set; }

    /// <summary>
    /// Passes no duration limits of its own, unlike the constructor below.
    /// </summary>
    public MacroTouchSwipe() { }

    /// <summary>
    /// Same limits as MacroTouchZoom: step and minimum 10, maximum 10000.
    /// </summary>
    public MacroTouchSwipe(uint duration, GamepadButton gamepadButton)
        : base(duration, gamepadButton, 10, 10, 10000)
    {
        GamepadIndex = 0;
    }

    /// <summary>
    /// The limits constructor resets GamepadIndex to 0, so the index is copied again in the
    /// initializer.
    /// </summary>
    public override BaseMacro Clone() => new MacroTouchSwipe(Duration, GamepadButton) { GamepadIndex = GamepadIndex };
}
