/*
 * A UI event with no payload beyond its UIAllControllersDisconnected type. GetTestInstance returns
 * a new instance from the parameterless constructor.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class AllControllersDisconnectedUIEvent : BaseEvent
    {
        public AllControllersDisconnectedUIEvent() :
            base(EventType.UIAllControllersDisconnected)
        {
        }

        internal static BaseEvent GetTestInstance()
        {
            return new AllControllersDisconnectedUIEvent();
        }
    }
}
