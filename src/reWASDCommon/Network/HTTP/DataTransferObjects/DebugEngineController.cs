/*
 * Describes an engine controller for debugging by its name and the list of engine controller types
 * it reports.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class DebugEngineController
{
    #region Properties

    public List<EngineControllerType> ControllerTypes { get; set; }
    public string Name { get; set; }

    #endregion
}
