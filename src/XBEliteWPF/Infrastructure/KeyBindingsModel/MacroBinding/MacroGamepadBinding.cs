/*
 * A macro step that acts on a gamepad button, identified by its description, with a gamepad index
 * and a deflection percentage. Its matching key scan code is looked up from the button rather than
 * stored.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
[JsonObject(MemberSerialization.OptIn)]
public class MacroGamepadBinding : BaseMacroBinding
{
    public MacroGamepadBinding() { }

    /// <summary>
    /// Sets index 0 and a full 100 percent deflection; the parameterless constructor leaves both at
    /// 0 until JSON fills them.
    /// </summary>
    public MacroGamepadBinding(GamepadButtonDescription gamepadButtonDescription, MacroKeyType macroType) : base(macroType)
    {
        GamepadIndex = 0;
        GamepadButtonDescription = gamepadButtonDescription;
        DeflectionPercentage = 100;
    }

    [JsonProperty("GamepadIndex")]
    public byte GamepadIndex { get; set; }

    [JsonProperty("DeflectionPercentage")]
    public short DeflectionPercentage { get; set; }

    public override MacroItemType MacroItemType => MacroItemType.Gamepad;

    [JsonProperty("GamepadButtonDescription")]
    public GamepadButtonDescription GamepadButtonDescription { get; set; }
    
    /// <summary>
    /// Not marked for JSON, so it is recomputed on each read and throws if GamepadButtonDescription
    /// is null.
    /// </summary>
    public KeyScanCodeV2 KeyScanCode => KeyScanCodeV2.FindKeyScanCodeByGamepadButton(GamepadButtonDescription.Button);

    /// <summary>
    /// The copy keeps GamepadIndex and DeflectionPercentage.
    /// </summary>
    public override BaseMacro Clone() =>
        new MacroGamepadBinding(GamepadButtonDescription, MacroKeyType) {GamepadIndex = GamepadIndex, DeflectionPercentage = DeflectionPercentage};
}
