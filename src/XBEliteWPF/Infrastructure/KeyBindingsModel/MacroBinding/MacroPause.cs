/*
 * A timed wait, 500 by default, with step and minimum 10. Clone copies only Duration, so bounds
 * changed after construction reset to the constructor's fixed values.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

[JsonObject(MemberSerialization.OptIn)]
public class MacroPause : BaseDurationMacro
{
    public override MacroItemType MacroItemType => MacroItemType.Pause;

    public MacroPause() { }

    public MacroPause(uint duration = 500) : base(duration, 10, 10, 2147483000) {}

    public override BaseMacro Clone() => new MacroPause(Duration);
}
