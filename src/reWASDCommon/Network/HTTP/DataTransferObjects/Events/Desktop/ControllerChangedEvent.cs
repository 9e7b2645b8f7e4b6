/*
 * An event tagged EventType.ControllerChanged that carries a whole IBaseController object. The
 * test instance uses Test.IBaseControllerTestImpl as the controller.
 */
using Newtonsoft.Json;

using reWASDCommon.Network.HTTP.Interfaces.Controllers;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class ControllerChangedEvent : BaseEvent
    {
        /// <summary>
        /// Typed as the interface, so whatever concrete controller is assigned is what gets stored.
        /// </summary>
        public IBaseController Controller;

        public ControllerChangedEvent(IBaseController controller) :
            base(EventType.ControllerChanged)
        {
            Controller = controller;
        }

        internal static BaseEvent GetTestInstance()
        {
            return new ControllerChangedEvent(new Test.IBaseControllerTestImpl());
        }
    }
}
