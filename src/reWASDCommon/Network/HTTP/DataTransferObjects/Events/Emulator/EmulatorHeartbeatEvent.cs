/*
 * An emulator event with no payload, tagged EmulatorEventType.Heartbeat, so its type alone is its
 * content.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Emulator
{
    [JsonObject]
    public class EmulatorHeartbeatEvent : EmulatorEvent
    {
        public EmulatorHeartbeatEvent() :
            base(EmulatorEventType.Heartbeat)
        {
        }
    }
}
