/*
 * Overlay menu navigation commands numbered 1 to 8, with None as 0. JSON stores names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum RewasdOverlayMenuServiceCommand
{
    None = 0,
    PreviousSector = 1,
    NextSector = 2,
    Apply = 3,
    Back = 4,
    Up = 5,
    Down = 6,
    Right = 7,
    Left = 8
}
