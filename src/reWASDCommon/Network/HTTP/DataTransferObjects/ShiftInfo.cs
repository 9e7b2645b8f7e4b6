/*
 * Pairs an integer shift number with its name.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class ShiftInfo
    {
        public int Shift;
        public string Name;
    }
}
