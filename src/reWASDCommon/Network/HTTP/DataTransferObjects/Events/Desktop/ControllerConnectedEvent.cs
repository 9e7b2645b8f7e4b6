/*
 * An event that reports a newly added controller. It carries the IBaseController object and is
 * tagged EventType.ControllerAdded.
 */
using Newtonsoft.Json;

using reWASDCommon.Network.HTTP.Interfaces.Controllers;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class ControllerConnectedEvent : BaseEvent
    {
        /// <summary>
        /// Holds the full controller object, not just its id.
        /// </summary>
        public IBaseController Controller;

        public ControllerConnectedEvent(IBaseController controller) :
            base(EventType.ControllerAdded)
        {
            Controller = controller;
        }

        internal static BaseEvent GetTestInstance()
        {
            return new ControllerConnectedEvent(new Test.IBaseControllerTestImpl());
        }
    }
}
