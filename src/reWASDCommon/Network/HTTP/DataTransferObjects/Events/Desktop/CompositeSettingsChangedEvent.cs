/*
 * An event with no payload beyond its CompositeSettingsChanged type. GetTestInstance returns a new
 * instance built by the parameterless constructor.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class CompositeSettingsChangedEvent : BaseEvent
    {
        public CompositeSettingsChangedEvent() :
            base(EventType.CompositeSettingsChanged)
        {
        }
        internal static BaseEvent GetTestInstance()
        {
            return new CompositeSettingsChangedEvent();
        }
    }
}
