/*
 * A UI removal event, tagged EventType.UIControllerRemoved, with only the controller id and
 * display name from BaseControllerEvent. Unlike the non-UI removal event, it carries no container
 * id.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class ControllerDisconnectedUIEvent : BaseControllerEvent
    {
        public ControllerDisconnectedUIEvent(
                                            string controllerId,
                                            string controllerDisplayName) :
            base(controllerId, controllerDisplayName, EventType.UIControllerRemoved)
        {
        }
        internal static BaseEvent GetTestInstance()
        {
            return new ControllerDisconnectedUIEvent("12345", "displayName");
        }
    }
}
