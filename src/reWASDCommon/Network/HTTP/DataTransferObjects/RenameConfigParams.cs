/*
 * A rename request for a config: client id, game, current name, new name and new path.
 * ConfigRenamedEvent carries it as its payload.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class RenameConfigParams
    {
        public string ClientID { get; set; }
        public string GameName { get; set; }
        public string Name { get; set; }
        public string NewName { get; set; }
        public string NewPath { get; set; }
    }
}
