/*
 * An event tagged EventType.ConfigRenamed that wraps a RenameConfigParams object instead of
 * flattening it. The client id, game, old and new names and new path therefore serialize nested
 * under Parameters.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class ConfigRenamedEvent : BaseEvent
    {
        public RenameConfigParams Parameters { get; set; }

        public ConfigRenamedEvent(RenameConfigParams parameters) :
            base(EventType.ConfigRenamed)
        {
            Parameters = parameters;
        }
        internal static BaseEvent GetTestInstance()
        {
            return new ConfigRenamedEvent(new RenameConfigParams()
            {
                ClientID = "clientId",
                GameName = "gameName",
                Name = "name",
                NewName = "newName",
                NewPath = "newPath"
            });
        }
    }
}
