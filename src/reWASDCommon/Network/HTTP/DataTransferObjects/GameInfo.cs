/*
 * Describes one game by its name and image source path, together with the list of its configs as
 * ConfigInfo entries.
 */
using System.Collections.Generic;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class GameInfo
{
    public string Name { get; private set; }
    public string ImageSourcePath { get; private set; }
    public List<ConfigInfo> ConfigInfoList { get; private set; }

    /// <summary>
    /// This is the only constructor, so Json.NET builds instances through it; the list reference is
    /// stored as given.
    /// </summary>
    public GameInfo(string name, string imageSourcePath, List<ConfigInfo> configInfoList)
    {
        this.Name = name;
        this.ImageSourcePath = imageSourcePath;
        this.ConfigInfoList = configInfoList;
    }
}
