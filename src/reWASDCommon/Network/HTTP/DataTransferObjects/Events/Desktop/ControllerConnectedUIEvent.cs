/*
 * The UI counterpart of the connected event, tagged EventType.UIControllerAdded, which carries the
 * whole IBaseController. GetTestInstance wraps an IBaseControllerTestImpl instance.
 */
using Newtonsoft.Json;

using reWASDCommon.Network.HTTP.Interfaces.Controllers;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class ControllerConnectedUIEvent : BaseEvent
    {
        /// <summary>
        /// Stored as the interface type; the constructor assigns it unchanged.
        /// </summary>
        public IBaseController Controller;

        public ControllerConnectedUIEvent(IBaseController controller) :
            base(EventType.UIControllerAdded)
        {
            Controller = controller;
        }

        internal static BaseEvent GetTestInstance()
        {
            return new ControllerConnectedUIEvent(new Test.IBaseControllerTestImpl());
        }
    }
}
