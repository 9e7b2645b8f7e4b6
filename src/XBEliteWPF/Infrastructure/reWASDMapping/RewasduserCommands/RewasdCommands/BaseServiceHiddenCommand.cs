using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    /// <summary>
    /// A command the compiled profile sends to the service on a layer, slot or overlay change; the
    /// user does not map it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseServiceHiddenCommand : BaseRewasdUserCommand
    {
        /// <summary>
        /// Hidden command ids are this base plus the RewasdHiddenServiceCommand value, above every
        /// RewasdUserCommand id.
        /// </summary>
        public const int HiddenCommandIdBase = 300;

        public RewasdHiddenServiceCommand RewasdHiddenServiceCommand { get; }

        public BaseServiceHiddenCommand(RewasdHiddenServiceCommand rewasdHiddenServiceCommand)
            : base(HiddenCommandIdBase + (int)rewasdHiddenServiceCommand, rewasdHiddenServiceCommand.ToString(), RewasdUserCommandType.ServiceHiddenCommand)
        {
            RewasdHiddenServiceCommand = rewasdHiddenServiceCommand;
        }
    }
}
