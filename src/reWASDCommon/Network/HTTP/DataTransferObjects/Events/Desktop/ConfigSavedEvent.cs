/*
 * An event tagged EventType.ConfigSaved with the same three string properties as the delete event:
 * client id, game name and config name. GetTestInstance fills each of them with a placeholder
 * string.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class ConfigSavedEvent : BaseEvent
    {
        public string ClientID { get; set; }
        public string GameName { get; set; }
        public string ConfigName { get; set; }

        public ConfigSavedEvent(string clientID, string gameName, string configName) :
            base(EventType.ConfigSaved)
        {
            ClientID = clientID;
            GameName = gameName;
            ConfigName = configName;
        }

        internal static BaseEvent GetTestInstance()
        {
            return new ConfigSavedEvent("clientId", "gameName", "configName");
        }
    }
}
