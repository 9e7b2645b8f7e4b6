/*
 * Ways a held key can repeat. Each member has English display text, and StringEnumConverter writes
 * the member name to JSON instead of its number.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum KeyboardRepeatType
{
    [Description("Keyboard native")]
    [LocalizedDescription(11649)] Native,
    [Description("Fast")]
    [LocalizedDescription(11648)] Fast,
    [Description("Slow")]
    [LocalizedDescription(11650)] Slow,
    [Description("Do not repeat")]
    [LocalizedDescription(11651)] Disabled,
    /// <summary>
    /// Unlike the four members above, RandomV2 has a Description but no LocalizedDescription.
    /// </summary>
    [Description("Random")] RandomV2
}
