/*
 * An event tagged EventType.ConfigDeleted that carries the client id, game name and config name as
 * settable properties. It derives from BaseEvent directly, so it has no controller id or display
 * name.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class ConfigDeletedEvent : BaseEvent
    {
        public string ClientID { get; set; }
        public string GameName { get; set; }
        public string ConfigName { get; set; }

        public ConfigDeletedEvent(string clientID, string gameName, string configName) :
            base(EventType.ConfigDeleted)
        {
            ClientID = clientID;
            GameName = gameName;
            ConfigName = configName;
        }
        internal static BaseEvent GetTestInstance()
        {
            return new ConfigDeletedEvent("clientId", "gameName", "configName");
        }

    }
}
