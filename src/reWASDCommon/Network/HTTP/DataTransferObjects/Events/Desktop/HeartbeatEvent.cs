/*
 * Event tagged Heartbeat with no fields of its own; it serializes only the BaseEvent members, and
 * GetTestInstance returns a new instance each call.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject(MemberSerialization.OptOut)]
    public class HeartbeatEvent : BaseEvent
    {
        public HeartbeatEvent()
            : base(EventType.Heartbeat)
        {
        }

        #region TEST_INSTANCE

        internal static BaseEvent GetTestInstance()
        {
            return new HeartbeatEvent();
        }

        #endregion
    }
}
