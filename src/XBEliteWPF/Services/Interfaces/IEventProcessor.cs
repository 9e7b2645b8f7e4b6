/*
 * Receives a hidden-service command together with the 16-bit profile id it applies to.
 */
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Services.Interfaces;

public interface IEventProcessor
{
    void ProcessHiddenServiceCommand(ushort profileID, RewasdHiddenServiceCommand rewasdHiddenServiceCommand);
}
