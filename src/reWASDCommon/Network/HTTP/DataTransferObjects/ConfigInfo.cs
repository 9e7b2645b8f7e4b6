/*
 * Describes one config of a game as read-only JSON data: the game name, the config name, the path,
 * and whether autodetect is on for any slot.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class ConfigInfo
{
    public string GameName { get; private set; }
    public string Name { get; private set; }
    public string Path { get; private set; }
    public bool IsAutodetectEnabledForAnySlot { get; private set; }

    /// <summary>
    /// Json.NET calls this constructor on deserialization and fills each parameter from the JSON
    /// property with the matching name.
    /// </summary>
    [JsonConstructor]
    public ConfigInfo(string gameName, string name, string path, bool isAutodetectEnabledForAnySlot)
    {
        this.GameName = gameName;
        this.Name = name;
        this.Path = path;
        this.IsAutodetectEnabledForAnySlot = isAutodetectEnabledForAnySlot;
    }

    /// <summary>
    /// Placeholder instance: both names show as "-", the path is empty and autodetect is off.
    /// </summary>
    public ConfigInfo()
    {
        this.GameName = "-";
        this.Name = "-";
        this.Path = "";
        this.IsAutodetectEnabledForAnySlot = false;
    }
}
