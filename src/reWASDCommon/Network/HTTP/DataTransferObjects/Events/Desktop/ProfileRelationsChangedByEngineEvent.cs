/*
 * Event tagged ProfileRelationsChangedByEngine with no fields beyond BaseEvent; a receiver learns
 * only that it fired. GetTestInstance returns a new instance.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class ProfileRelationsChangedByEngineEvent : BaseEvent
{
    public ProfileRelationsChangedByEngineEvent() 
        : base(EventType.ProfileRelationsChangedByEngine)
    {
    }

    #region TEST_INSTANCE

    internal static BaseEvent GetTestInstance()
    {
        return new ProfileRelationsChangedByEngineEvent();
    }

    #endregion
}
