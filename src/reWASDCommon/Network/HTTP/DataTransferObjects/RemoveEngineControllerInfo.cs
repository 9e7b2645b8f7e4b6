/*
 * Carries one ulong Id; JsonProperty pins its JSON name to Id.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class RemoveEngineControllerInfo
    {
        [JsonProperty(nameof(Id))]
        public ulong Id;
    }
}
