using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// Player LED indication of a device's global LED settings; saved by name.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum CustomPlayerLEDMode
{
    DeviceIsConnected,
}
