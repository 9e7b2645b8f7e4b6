/*
 * Controller event tagged ControllerStateChanged that adds an IsOnline flag to the controller id
 * and display name passed up to BaseControllerEvent.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class GamepadStateChangedEvent : BaseControllerEvent
{
    public bool IsOnline { get; set; }

    public GamepadStateChangedEvent(string controllerID, string controllerDisplayName, bool isOnline) :
        base(controllerID, controllerDisplayName, EventType.ControllerStateChanged)
    {
        IsOnline = isOnline;
    }

    #region TEST_INSTANCE

    /// <summary>
    /// Sample reports controller "12345" as online.
    /// </summary>
    internal static BaseEvent GetTestInstance()
    {
        return new GamepadStateChangedEvent("12345", "displayName", true);
    }

    #endregion
}
