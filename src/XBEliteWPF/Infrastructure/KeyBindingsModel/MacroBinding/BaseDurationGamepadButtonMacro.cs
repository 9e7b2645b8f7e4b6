/*
 * Adds a single gamepad button to a timed macro step, so subclasses carry a duration with its
 * bounds plus the button it acts on. The constructor first hands the timing values to
 * BaseDurationMacro.
 */
using System;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

[JsonObject(MemberSerialization.OptIn)]
public abstract class BaseDurationGamepadButtonMacro : BaseDurationMacro
{
    protected BaseDurationGamepadButtonMacro() { }

    protected BaseDurationGamepadButtonMacro(uint duration, GamepadButton gamepadButton, 
        uint step = 10, uint minDuration = 10, uint maxDuration = UInt32.MaxValue)
        : base(duration, step, minDuration, maxDuration) 
    {
        GamepadButton = gamepadButton;
    }

    [JsonProperty("GamepadButton")]
    public GamepadButton GamepadButton { get; set; }
}
