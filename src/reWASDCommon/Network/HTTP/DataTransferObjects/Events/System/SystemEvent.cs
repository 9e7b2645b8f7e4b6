using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.System;

[JsonObject(MemberSerialization.OptOut)]
public abstract class SystemEvent
{
    /// <summary>
    /// Written as the member's name, by the StringEnumConverter on SystemEventType.
    /// </summary>
    public SystemEventType Type { get; set; }

    public SystemEvent(SystemEventType type)
    {
        Type = type;
    }
}
