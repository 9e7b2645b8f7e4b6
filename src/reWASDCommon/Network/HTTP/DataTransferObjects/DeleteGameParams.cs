/*
 * Carries the name of the game to delete as a JSON body.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class DeleteGameParams
{
    public string Name { get; set; }
}
