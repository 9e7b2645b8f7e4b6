/*
 * Names the client, the game and the config to delete, sent together as one JSON body.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class DeleteConfigParams
{
    public string ClientID { get; set; }
    public string GameName { get; set; }
    public string ConfigName { get; set; }
}
