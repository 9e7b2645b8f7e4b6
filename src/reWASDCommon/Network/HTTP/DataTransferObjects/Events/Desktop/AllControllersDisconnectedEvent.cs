/*
 * An event with no payload beyond its AllControllersDisconnected type. GetTestInstance returns a
 * new instance built by the parameterless constructor.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class AllControllersDisconnectedEvent : BaseEvent
    {
        public AllControllersDisconnectedEvent() :
            base(EventType.AllControllersDisconnected)
        {
        }
        internal static BaseEvent GetTestInstance()
        {
            return new AllControllersDisconnectedEvent();
        }
    }
}
