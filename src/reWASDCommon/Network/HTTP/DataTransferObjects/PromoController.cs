/*
 * Pairs a controller type, held as a raw uint, with a name.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class PromoController
    {
        public uint ControllerType { get; set; }
        public string Name { get; set; }
    }
}
