/*
 * How a macro sequence runs: held until release or executed once. JSON stores the member name.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum MacroSequenceType
{
    [Description("Hold until release")]
    HoldUntilRelease,
    [Description("Execute at once")]
    Onetime
}
