/*
 * Pairs a gamepad button description with a key scan code as one macro step. It reports
 * MacroItemType.InvalidType and matches none of the BaseMacro Is flags. Clone builds a new
 * instance from the same two values.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

[JsonObject(MemberSerialization.OptIn)]
public class MacroCrutchHoldUntillRelease : BaseMacro
{
    public MacroCrutchHoldUntillRelease() { }
    public MacroCrutchHoldUntillRelease(GamepadButtonDescription gbd,  KeyScanCodeV2 ksc)
    {
        GamepadButtonDescription = gbd;
        KeyScanCode = ksc;
    }

    [JsonProperty("GamepadButtonDescription")]
    public GamepadButtonDescription GamepadButtonDescription { get; set; }

    [JsonProperty("KeyScanCode")]
    public KeyScanCodeV2 KeyScanCode { get; set; }

    public override MacroItemType MacroItemType => MacroItemType.InvalidType;

    public override BaseMacro Clone() =>
        new MacroCrutchHoldUntillRelease(GamepadButtonDescription, KeyScanCode);
}
