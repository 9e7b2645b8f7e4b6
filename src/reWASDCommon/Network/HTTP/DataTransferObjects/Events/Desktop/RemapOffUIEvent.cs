/*
 * Controller event tagged UIRemapOff; the id and device name go straight to BaseControllerEvent,
 * and the class stores nothing else.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class RemapOffUIEvent : BaseControllerEvent
{
    public RemapOffUIEvent(string id, string deviceName)
        : base(id, deviceName, EventType.UIRemapOff)
    {
        
    }

    #region TEST_INSTANCE

    internal static BaseEvent GetTestInstance()
    {
        return new RemapOffUIEvent("12345", "deviceName");
    }

    #endregion
}
