/*
 * A rename request for a game, holding the current and the new game name.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class RenameGameParams
    {
        public string GameName { get; set; }
        public string NewGameName { get; set; }
    }
}
