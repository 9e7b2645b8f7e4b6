/*
 * Builds, in a static constructor that runs once before the type is first used, the array of all
 * predefined user commands. It also defines the protected constructor through which every command
 * gets its numeric id, name and command type. Plain commands come from a local factory. Service
 * commands are SimpleServiceUserCommand instances carrying a RewasdUserServiceCommand. Hidden ones
 * are BaseServiceHiddenCommand instances whose ids are offset by HiddenCommandIdBase.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands
{
    public partial class BaseRewasdUserCommand
    {
        /// <summary>
        /// Fills REWASD_USER_COMMAND_TABLE: the user commands in RewasdUserCommand order from id 1
        /// (so SwitchGyroAxis and ResetTilt are ids 4 and 5), the radial menu commands 130 to 137,
        /// then one hidden command for each RewasdHiddenServiceCommand value 0 to 50, since layer
        /// N and its toggle are looked up as values N and 30 + N - 1.
        /// </summary>
        static BaseRewasdUserCommand()
        {
            // The id is the enum value cast to int and the name is its ToString. A plain command's
            // id therefore comes from the enum, not from its position in the list.
            BaseRewasdUserCommand Command(RewasdUserCommand command, RewasdUserCommandType type) => new BaseRewasdUserCommand((int)command, command.ToString(), type);

            // Entries built with Command get the command type passed alongside them.
            // SimpleServiceUserCommand entries are typed SimpleServiceUserCommand and keep their
            // service enum value.
            var table = new List<BaseRewasdUserCommand>
            {
                Command(RewasdUserCommand.TurnRemapOff, RewasdUserCommandType.RemapOffCommand),
                new SimpleServiceUserCommand(RewasdUserCommand.TurnWirelessGamepadOff, RewasdUserServiceCommand.TurnWirelessGamepadOff),
                Command(RewasdUserCommand.CloseRewasdGui, RewasdUserCommandType.Common),
                new SimpleServiceUserCommand(RewasdUserCommand.GyroSwitch, RewasdUserServiceCommand.GyroSwitch),
                new SimpleServiceUserCommand(RewasdUserCommand.TiltReset, RewasdUserServiceCommand.TiltReset),
                new SimpleServiceUserCommand(RewasdUserCommand.GyroTiltToggleOnOff, RewasdUserServiceCommand.GyroTiltToggleOnOff),
                Command(RewasdUserCommand.Logout, RewasdUserCommandType.Common),
                Command(RewasdUserCommand.Shutdown, RewasdUserCommandType.Common),
                Command(RewasdUserCommand.Sleep, RewasdUserCommandType.SendComputerToSleepCommand),
                Command(RewasdUserCommand.AntibossMode, RewasdUserCommandType.Common),
                Command(RewasdUserCommand.Screenshot, RewasdUserCommandType.TakeScreenshotCommand),
                Command(RewasdUserCommand.CloseActiveTask, RewasdUserCommandType.KillActiveTaskCommand),
                Command(RewasdUserCommand.Hibernate, RewasdUserCommandType.SendComputerToHibernationCommand),
                new SimpleServiceUserCommand(RewasdUserCommand.ReconnectToExternalTarget, RewasdUserServiceCommand.ReconnectToExternalTarget),
                new SimpleServiceUserCommand(RewasdUserCommand.GyroTiltTurnOn, RewasdUserServiceCommand.GyroTiltTurnOn),
                new SimpleServiceUserCommand(RewasdUserCommand.GyroTiltTurnOff, RewasdUserServiceCommand.GyroTiltTurnOff),
                Command(RewasdUserCommand.RestartPC, RewasdUserCommandType.Common),
                new SimpleServiceUserCommand(RewasdUserCommand.VirtualGyroReset, RewasdUserServiceCommand.VirtualGyroReset)
            };

            // Incrementing the enum walks every integer between the two ends, both included. Each
            // value in that range gets a RadialMenuCommand entry, named by its ToString.
            for (var command = RewasdUserCommand.RadialMenuCommandPreviousSector; command <= RewasdUserCommand.RadialMenuCommandLeft; command++)
                table.Add(Command(command, RewasdUserCommandType.RadialMenuCommand));

            // The <= includes ShiftLastActivatedToggle itself. Each integer from 0 up is cast to
            // the enum, so value 2, for example, yields id HiddenCommandIdBase + 2.
            for (int i = 0; i <= (int)RewasdHiddenServiceCommand.ShiftLastActivatedToggle; i++)
                table.Add(new BaseServiceHiddenCommand((RewasdHiddenServiceCommand)i));

            // The field is assigned only after every entry is added, so it never holds a partial
            // table.
            REWASD_USER_COMMAND_TABLE = table.ToArray();
        }

        /// <summary>
        /// The description becomes the base's name, and the key category is always
        /// RewasdUserCommand for every command built here or in a subclass.
        /// </summary>
        protected BaseRewasdUserCommand(int commandId, string desc, RewasdUserCommandType rewasdUserCommandType)
            : base(desc, keyCategory: PCKeyCategory.RewasdUserCommand, rewasdUserCommandType: rewasdUserCommandType)
        {
            // Set after the base constructor has run. Subclasses pass their id through this
            // constructor instead of setting CommandId themselves.
            CommandId = commandId;
        }
    }
}
