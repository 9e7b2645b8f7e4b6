using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

/// <summary>
/// Moves a virtual stick along one direction. A negative deflection moves the opposite way;
/// a relative move adds to the current position instead of setting it.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class MacroGamepadStick : BaseMacro
{
    public MacroGamepadStick() { }

    public MacroGamepadStick(GamepadButtonDescription gamepadButtonDescription, MacroKeyType macroKeyType)
    {
        GamepadButtonDescription = gamepadButtonDescription;
        MacroKeyType = macroKeyType;
        DeflectionPercentage = 100;
    }

    public override MacroItemType MacroItemType => MacroItemType.GamepadStickAxis;

    [JsonProperty("GamepadButtonDescription")]
    public GamepadButtonDescription GamepadButtonDescription { get; set; }

    [JsonProperty("MacroKeyType")]
    public MacroKeyType MacroKeyType { get; set; }

    [JsonProperty("GamepadIndex")]
    public byte GamepadIndex { get; set; }

    [JsonProperty("DeflectionPercentage")]
    public short DeflectionPercentage { get; set; }

    [JsonProperty("Relative")]
    public bool Relative { get; set; }

    public override BaseMacro Clone() =>
        new MacroGamepadStick(GamepadButtonDescription, MacroKeyType)
        {
            GamepadIndex = GamepadIndex,
            DeflectionPercentage = DeflectionPercentage,
            Relative = Relative
        };
}
