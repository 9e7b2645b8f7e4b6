/*
 * Reports an engine controller's battery as an id, a level byte and a charging state, with the
 * state written as its enum name.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[JsonObject(MemberSerialization.OptOut)]
public class EngineBatteryInfo
{
    /// <summary>
    /// Builds a new object on every read, so changes made by a caller never reach the next caller;
    /// level 100, charging inactive.
    /// </summary>
    public static EngineBatteryInfo Default => new()
    {
        Id = "",
        BatteryLevel = 100,
        ChargingState = BatteryChargingState.Inactive
    };

    public string Id;
    public byte BatteryLevel;
    [JsonConverter(typeof(StringEnumConverter))]
    public BatteryChargingState ChargingState;
}
