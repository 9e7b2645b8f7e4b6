using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Emulator;

[JsonObject(MemberSerialization.OptOut)]
public class EmulatorEvent
{
    /// <summary>
    /// With no converter, this is written as a number, unlike BaseEvent.Type.
    /// </summary>
    public EmulatorEventType Type { get; set; }

    public EmulatorEvent(EmulatorEventType type)
    {
        Type = type;
    }
}
