using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands
{
    /// <summary>
    /// A user command that the compiler turns into its own service bytes (gyro, tilt, wireless
    /// off, reconnect); its CommandId is the RewasdUserCommand of the same name.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleServiceUserCommand : BaseRewasdUserCommand
    {
        public RewasdUserServiceCommand RewasdUserServiceCommand { get; }

        public SimpleServiceUserCommand(RewasdUserCommand command, RewasdUserServiceCommand rewasdUserServiceCommand)
            : base((int)command, command.ToString(), RewasdUserCommandType.SimpleServiceUserCommand)
        {
            RewasdUserServiceCommand = rewasdUserServiceCommand;
        }
    }
}
