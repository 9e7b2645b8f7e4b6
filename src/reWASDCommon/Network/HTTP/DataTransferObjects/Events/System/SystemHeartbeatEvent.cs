/*
 * A system event with no payload, tagged SystemEventType.Heartbeat, so only its type is sent.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.System
{
    [JsonObject]
    public class SystemHeartbeatEvent : SystemEvent
    {
        public SystemHeartbeatEvent() :
            base(SystemEventType.Heartbeat)
        {
        }
    }
}
