/*
 * Event tagged ExternalDevicesChanged with no data of its own, so only the BaseEvent members reach
 * the JSON; GetTestInstance returns a fresh one.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class ExternalDevicesChangedEvent : BaseEvent
{
    public ExternalDevicesChangedEvent() : base(EventType.ExternalDevicesChanged)
    {
    }

    internal static BaseEvent GetTestInstance()
    {
        return new ExternalDevicesChangedEvent();
    }
}
