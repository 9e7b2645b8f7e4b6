using Newtonsoft.Json;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    /// <summary>
    /// A user command that runs a macro; the compiler emits its sequence in place of a command id.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class MacroUserCommand : BaseRewasdUserCommand
    {
        public MacroSequence MacroSequence { get; set; }
    }
}
