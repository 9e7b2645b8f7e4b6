/*
 * Names three zones, Low, Med and High, valued 0–2. JSON stores them by member name.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Zone
    {
        [Description("Low")] Low = 0,
        [Description("Med")] Med = 1,
        [Description("High")] High = 2
    }
}
