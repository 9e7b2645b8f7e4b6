/*
 * A macro step with no data that marks a break; Clone just makes a new empty instance.
 */
using Newtonsoft.Json;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using reWASDCommon.Infrastructure.Enums;
public class MacroBreak : BaseMacro
{
    public override MacroItemType MacroItemType => MacroItemType.Break;

    public MacroBreak() { }

    public override BaseMacro Clone() => new MacroBreak();
}
