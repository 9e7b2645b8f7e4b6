/*
 * Holds one step that records, for one gamepad, the final per-axis stick deflections of a one-time
 * sequence.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

/// <summary>
/// The stick deflections, in percent per axis, that a one-time sequence applies once at its end.
/// An axis at 0 is not touched.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class MacroGamepadStickCompensation : BaseMacro
{
    /// <summary>
    /// Newtonsoft needs this constructor to deserialize; every value stays at its default.
    /// </summary>
    public MacroGamepadStickCompensation() { }

    public MacroGamepadStickCompensation(MacroKeyType macroKeyType)
    {
        MacroKeyType = macroKeyType;
    }

    /// <summary>
    /// MacroGamepadStick reports the same item type, so MacroItemType alone cannot tell the two
    /// apart.
    /// </summary>
    public override MacroItemType MacroItemType => MacroItemType.GamepadStickAxis;

    [JsonProperty("MacroKeyType")]
    public MacroKeyType MacroKeyType { get; set; }

    [JsonProperty("GamepadIndex")]
    public byte GamepadIndex { get; set; }

    [JsonProperty("LeftStickX")]
    public int LeftStickX { get; set; }

    [JsonProperty("LeftStickY")]
    public int LeftStickY { get; set; }

    [JsonProperty("RightStickX")]
    public int RightStickX { get; set; }

    [JsonProperty("RightStickY")]
    public int RightStickY { get; set; }

    /// <summary>
    /// Copies every serialized property, so a property added later must be added here too.
    /// </summary>
    public override BaseMacro Clone() =>
        new MacroGamepadStickCompensation(MacroKeyType)
        {
            GamepadIndex = GamepadIndex,
            LeftStickX = LeftStickX,
            LeftStickY = LeftStickY,
            RightStickX = RightStickX,
            RightStickY = RightStickY
        };
}
