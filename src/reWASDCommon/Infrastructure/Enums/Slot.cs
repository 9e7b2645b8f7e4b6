/*
 * Enumerates four slots numbered 0–3, each with a fixed English Description and a
 * LocalizedDescription key. JSON stores the member name, so Slot3 is written as "Slot3" and not as
 * 2.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Slot
    {
        [Description("Slot 1"), LocalizedDescription(Strings.Slot1_String)] Slot1 = 0,
        [Description("Slot 2"), LocalizedDescription(Strings.Slot2_String)] Slot2 = 1,
        [Description("Slot 3"), LocalizedDescription(Strings.Slot3_String)] Slot3 = 2,
        [Description("Slot 4"), LocalizedDescription(Strings.Slot4_String)] Slot4 = 3
    }
}
