/*
 * Splits a configuration into gamepad, keyboard and mouse parts, valued 0–2. Each part has an
 * English Description and a localized key, and JSON stores the member name.
 */
using System.ComponentModel;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Attributes;

namespace reWASDCommon.Infrastructure.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SubConfigType
    {
        [Description("Gamepad"), LocalizedDescription(Strings.Gamepad)] Gamepad = 0,
        [Description("Keyboard"), LocalizedDescription(Strings.Keyboard)] Keyboard = 1,
        [Description("Mouse"), LocalizedDescription(Strings.Mouse)] Mouse = 2,
    }
}
