using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.System;

[JsonObject(MemberSerialization.OptOut)]
public abstract class SystemEvent
{
    /// <summary>
    /// With no converter, this kind is written as its numeric value.
    /// </summary>
    public SystemEventType Type { get; set; }

    public SystemEvent(SystemEventType type)
    {
        Type = type;
    }
}
