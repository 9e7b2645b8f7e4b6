using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

/// <summary>
/// A key or gamepad button step that is pressed, released or pressed once.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public abstract class BaseMacroBinding : BaseMacro
{
    protected BaseMacroBinding() { }

    protected BaseMacroBinding(MacroKeyType macroKeyType)
    {
        MacroKeyType = macroKeyType;
    }

    [JsonProperty("MacroKeyType")]
    public MacroKeyType MacroKeyType { get; set; }

    public MacroGamepadBinding GamepadBinding => this as MacroGamepadBinding;

    /// <summary>
    /// The key of a key step, or the table entry of a gamepad step's button. Both subclasses
    /// declare their own KeyScanCode, so this reads the one of the actual step.
    /// </summary>
    public KeyScanCodeV2 KeyScanCode => this is MacroKeyBinding keyBinding ? keyBinding.KeyScanCode : GamepadBinding?.KeyScanCode;
}
