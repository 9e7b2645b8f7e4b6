/*
 * Device families that LED settings can target. Each member pairs an English Description with a
 * LocalizedDescription. StringEnumConverter writes the member name to JSON, so renaming a member
 * changes the stored text, while reordering changes only the numeric values.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum LEDSupportedDevice
{
    /// <summary>
    /// This is the only member with neither Description nor LocalizedDescription. As the first
    /// implicit member it is 0, so an unset field reads as this value.
    /// </summary>
    DeviceIndependant,
    [Description("reWASD Mobile Controller")]
    [LocalizedDescription(12630)] EngineController,
    [Description("DualShock 4")]
    [LocalizedDescription(11903)] DualShock4,
    [Description("DualShock 3")]
    [LocalizedDescription(11904)] DualShock3,
    [Description("PS3 Navigation")]
    [LocalizedDescription(11963)] PS3Navigation,
    [Description("Nintendo controllers")]
    [LocalizedDescription(11905)] Nintendo,
    [Description("Nintendo Switch Online")]
    [LocalizedDescription(12446)] NintendoOnline,
    [Description("Steam controller")]
    [LocalizedDescription(11906)] Steam,
    [Description("Razer Keyboards")]
    [LocalizedDescription(11907)] Keyboards,
    [Description("Razer Mice")]
    [LocalizedDescription(11908)] Mice,
    [Description("DualSense")]
    [LocalizedDescription(12077)] DualSense,
    [Description("XBoxElite2")]
    [LocalizedDescription(12383)] XBoxElite2,
    [Description("XBoxOneSX")]
    [LocalizedDescription(12384)] XBoxOneSX,
    [Description("Flydigi controllers")]
    [LocalizedDescription(12406)] Flydigi
}
