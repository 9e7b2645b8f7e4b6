using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

/// <summary>
/// A user command that plays a macro sequence of its own when mapped.
/// </summary>
public class MacroUserCommand : BaseRewasdUserCommand
{
    public MacroUserCommand(MacroSequence macroSequence)
    {
        RewasdUserCommandType = RewasdUserCommandType.MacroUserCommand;
        MacroSequence = macroSequence;
    }

    public MacroSequence MacroSequence { get; set; }
}
