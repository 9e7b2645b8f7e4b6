/*
 * Event tagged ServiceProfilesChanged with no data beyond BaseEvent; GetTestInstance returns a
 * fresh instance for sample serialization.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class ServiceProfilesChangedEvent : BaseEvent
{
    public ServiceProfilesChangedEvent() : base(EventType.ServiceProfilesChanged)
    {
    }

    #region TEST_INSTANCE

    internal static BaseEvent GetTestInstance()
    {
        return new ServiceProfilesChangedEvent();
    }

    #endregion
}
