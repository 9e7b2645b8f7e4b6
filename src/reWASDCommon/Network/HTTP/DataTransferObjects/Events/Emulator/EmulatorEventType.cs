/*
 * Kinds of emulator event, written to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Emulator;

[JsonConverter(typeof(StringEnumConverter))]
public enum EmulatorEventType
{
    Heartbeat,
    LED,
    Vibrate,
    VirtualGamepad,
}
