/*
 * When a controller's player LED lights. Each option has English and localized display text, and
 * JSON carries the name.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum PlayerLEDMode
{
    /// <summary>
    /// This member is explicitly 0 and so is the default. SlotActive, MainOrShiftActive and Never
    /// follow as 1, 2 and 3.
    /// </summary>
    [Description("Controller is connected")]
    [LocalizedDescription(12432)] ControllerConnected = 0,
    [Description("Dedicated slot is active")]
    [LocalizedDescription(12433)] SlotActive,
    [Description("Main or Shift is active ")]
    [LocalizedDescription(12448)] MainOrShiftActive,
    [Description("Never")]
    [LocalizedDescription(11965)] Never
}
