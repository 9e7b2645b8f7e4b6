/*
 * Two performance levels, Normal at 0 and High at 1, each with display text. Both numbers are
 * explicit, and JSON carries the name.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum Performance
{
    [Description("Normal")]
    [LocalizedDescription(12691)] Normal = 0,
    [Description("High")]
    [LocalizedDescription(12692)] High = 1
}
