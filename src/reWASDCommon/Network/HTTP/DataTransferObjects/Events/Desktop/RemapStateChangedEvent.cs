/*
 * Controller event tagged RemapStateChanged that adds the new RemapState to the controller id and
 * display name held by BaseControllerEvent.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class RemapStateChangedEvent : BaseControllerEvent
{
    /// <summary>
    /// This is a public field, which OptOut serializes; with no StringEnumConverter on it,
    /// Newtonsoft writes it as the enum's numeric value.
    /// </summary>
    public Infrastructure.Enums.RemapState RemapState;

    public RemapStateChangedEvent(string controllerID, string controllerDisplayName, Infrastructure.Enums.RemapState remapState) :
        base(controllerID, controllerDisplayName, EventType.RemapStateChanged)
    {
        RemapState = remapState;
    }

    #region TEST_INSTANCE

    internal static BaseEvent GetTestInstance()
    {
        return new RemapStateChangedEvent("12345", "displayName", Infrastructure.Enums.RemapState.NothingApplied);
    }

    #endregion
}
