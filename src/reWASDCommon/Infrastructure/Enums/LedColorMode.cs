/*
 * LED color effects with display text, serialized to JSON by name.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum LEDColorMode
{
    /// <summary>
    /// None is set to 0 explicitly, so it is the default. The later members count on from it, from
    /// Solid at 1 to Rainbow at 6.
    /// </summary>
    [Description("None")]
    [LocalizedDescription(4403)] None = 0,
    [Description("Solid Glow")]
    [LocalizedDescription(11847)] Solid,
    [Description("Shimmer")]
    [LocalizedDescription(11848)] Shimmer,
    [Description("Heartbeat")]
    [LocalizedDescription(11849)] Heartbeat,
    [Description("Stroboscope")]
    [LocalizedDescription(11850)] Stroboscope,
    [Description("Breath")]
    [LocalizedDescription(11873)] Breath,
    [Description("Rainbow")]
    [LocalizedDescription(11851)] Rainbow
}
