/*
 * A controller event, tagged EventType.ConfigApplied, that names which config of which game was
 * applied to a controller and in which slot. The controller id and name go to BaseControllerEvent,
 * and the rest land in public fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class ConfigAppliedEvent : BaseControllerEvent
    {
        /// <summary>
        /// The slot is written as its enum member name via StringEnumConverter.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Slot Slot;

        public string GameName;

        public string ConfigName;

        /// <summary>
        /// The argument order is game name, config name, then slot, which differs from the order of
        /// the fields.
        /// </summary>
        public ConfigAppliedEvent(
                                                string controllerID,
                                                string controllerDisplayName,
                                                string gameName,
                                                string configName,
                                                Slot slot) :
            base(controllerID, controllerDisplayName, EventType.ConfigApplied)
        {
            Slot = slot;
            GameName = gameName;
            ConfigName = configName;
        }

        internal static BaseEvent GetTestInstance()
        {
            return new ConfigAppliedEvent("12345", "controllerName", "gameName", "configName", Slot.Slot1);
        }
    }
}
