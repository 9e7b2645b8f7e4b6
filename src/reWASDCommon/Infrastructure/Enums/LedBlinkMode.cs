/*
 * How LEDs blink. JSON holds the member name exactly as it is spelled here.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum LEDBlinkMode
{
    Сonsistently = 0,
    Together
}
