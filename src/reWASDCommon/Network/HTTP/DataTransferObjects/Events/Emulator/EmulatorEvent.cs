using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Emulator;

[JsonObject(MemberSerialization.OptOut)]
public class EmulatorEvent
{
    /// <summary>
    /// Written as the member's name, by the StringEnumConverter on EmulatorEventType.
    /// </summary>
    public EmulatorEventType Type { get; set; }

    public EmulatorEvent(EmulatorEventType type)
    {
        Type = type;
    }
}
