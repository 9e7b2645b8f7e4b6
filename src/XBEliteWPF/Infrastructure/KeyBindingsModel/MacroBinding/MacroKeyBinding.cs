/*
 * A macro step that acts on a keyboard key given as a KeyScanCodeV2, with the press type held by
 * the base binding. Clone rebuilds it from the key and MacroKeyType.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

[JsonObject(MemberSerialization.OptIn)]
public class MacroKeyBinding : BaseMacroBinding
{
    public MacroKeyBinding() { }

    public MacroKeyBinding( KeyScanCodeV2 keyScanCode, MacroKeyType macroType) : base(macroType)
    {
        KeyScanCode = keyScanCode;
    }

    /// <summary>
    /// Looks the raw byte up in KeyScanCodeV2.SCAN_CODE_TABLE and passes the result to the main
    /// constructor.
    /// </summary>
    public MacroKeyBinding(byte keyScanCode, MacroKeyType macroType) : this(KeyScanCodeV2.SCAN_CODE_TABLE[keyScanCode], macroType)
    {
        
    }

    [JsonProperty("KeyScanCode")]
    public KeyScanCodeV2 KeyScanCode { get; set; }

    public override MacroItemType MacroItemType => MacroItemType.Key;

    public override BaseMacro Clone() => new MacroKeyBinding(KeyScanCode, MacroKeyType);
}
