/*
 * A save request that names the client, game and config, with the config data typed by the generic
 * parameter T.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class SaveConfigParams<T>
    {
        public string ClientID { get; set; }
        public string GameName { get; set; }
        public string ConfigName { get; set; }
        public T ConfigData { get; set; }
    }
}
