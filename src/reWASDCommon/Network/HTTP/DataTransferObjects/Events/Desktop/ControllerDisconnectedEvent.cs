/*
 * A controller event tagged EventType.ControllerRemoved. Besides the controller id and display
 * name held by BaseControllerEvent, it carries a container id string as a settable property.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class ControllerDisconnectedEvent : BaseControllerEvent
    {
        /// <summary>
        /// Kept separate from ControllerId. The test instance uses 12345 as the controller id and
        /// containerId here.
        /// </summary>
        public string ContainerIdString { get; set; }
        public ControllerDisconnectedEvent(
                                                string controllerID,
                                                string controllerDisplayName,
                                                string containerIdString) :
            base(controllerID, controllerDisplayName, EventType.ControllerRemoved)
        {
            ContainerIdString = containerIdString;
        }

        internal static BaseEvent GetTestInstance()
        {
            return new ControllerDisconnectedEvent("12345", "displayName", "containerId");
        }
    }
}
