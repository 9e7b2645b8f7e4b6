/*
 * Root of all macro steps. Each subclass reports its MacroItemType and copies itself through
 * Clone. The Is flags test the runtime type with 'is', so subclasses of a tested type also match.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(BaseMacroJsonConverter))]
public abstract class BaseMacro
{
    public BaseMacro() { }

    [JsonProperty("MacroItemType")]
    public abstract MacroItemType MacroItemType { get; }

    public abstract BaseMacro Clone();

    /// <summary>
    /// False for pauses, sticks, swipes and all other non-binding steps.
    /// </summary>
    public bool IsBinding => IsKeyBinding || IsGamepadBinding;

    public bool IsKeyBinding => this is MacroKeyBinding;

    public bool IsGamepadBinding => this is MacroGamepadBinding;

    public bool IsGamepadStick => this is MacroGamepadStick;

    public bool IsGamepadStickCompensation => this is MacroGamepadStickCompensation;

    public bool IsTouchSwipe => this is MacroTouchSwipe;

    public bool IsTouchZoom => this is MacroTouchZoom;

    public bool IsPause => this is MacroPause;

    public bool IsBreak => this is MacroBreak;

    public bool IsRumble => this is MacroRumble;

    /// <summary>
    /// Private yet marked for JSON, so the concrete class name is written out; having no setter, it
    /// is never read back through this property.
    /// </summary>
    [JsonProperty("DataType")]
    private string DataType => GetType().Name;
}
