/*
 * Carries a config to import: the game, the name, the content text, and flags for cloning and for
 * rewriting an existing config.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class ImportConfigInfo
{
    public string GameName { get; set; }
    public string Name { get; set; }
    public string Content { get; set; }
    public bool IsCloning { get; set; }
    public bool RewriteExisting { get; set; }
}
