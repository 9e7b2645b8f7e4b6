/*
 * Names three kinds of shift and writes them to JSON by member name. Overlay is the member
 * described as the radial menu shift.
 */
using System.ComponentModel;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace reWASDCommon.Infrastructure.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ShiftType
    {
        [Description("Shift Common")] Common = 0,
        [Description("Shift Unlock")] Unlock = 1,
        [Description("Shift Radial Menu")] Overlay = 2
    }
}
