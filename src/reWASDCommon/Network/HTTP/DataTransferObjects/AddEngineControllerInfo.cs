/*
 * Carries an engine controller's numeric id, its engine controller types, its name and its battery
 * data, each serialized as a JSON property under its own name.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Infrastructure.Enums;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class AddEngineControllerInfo
{
    [JsonProperty("Id")]
    public ulong Id;
    [JsonProperty("EngineControllerTypes")]
    public List<EngineControllerType> EngineControllerTypes;
    [JsonProperty("Name")]
    public string Name;
    [JsonProperty("BatteryInfo")]
    public EngineBatteryInfo BatteryInfo;
}
