/*
 * Abstract base for events about one controller: the constructor stores the controller id and
 * display name in public fields and passes the event type up to BaseEvent.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events
{
    [JsonObject]
    public abstract class BaseControllerEvent : BaseEvent
    {
        public string ControllerId;

        public string ControllerDisplayName;

        public BaseControllerEvent(
                                    string controllerId,
                                    string controllerDisplayName,
                                    EventType eventType) :
            base(eventType)
        {
            ControllerId = controllerId;
            ControllerDisplayName = controllerDisplayName;
        }
    }
}
