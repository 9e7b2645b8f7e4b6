/*
 * Selects a game config by game name and config name, together with a list of controller types, as
 * a JSON body.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Infrastructure.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[JsonObject(MemberSerialization.OptOut)]
public class ConfigParams
{
    /// <summary>
    /// Each list item is written as the enum member's name instead of its number, and is read back
    /// from that name.
    /// </summary>
    [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
    public List<ControllerTypeEnum> ControllerTypes { get; set; }
    public string GameName { get; set; }
    public string ConfigName { get; set; }
}
